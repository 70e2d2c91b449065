/*
 * Shows a still picture or an animated GIF as one item on a map canvas, lets the user resize and
 * rotate it with four corner handles, and writes itself to and reads itself from a byte record.
 * Image bytes arrive through LoadImage, BytesToImage, ResetMapImageItem, AddImage or LoadData. GIF
 * data is walked block by block to build one FrameInfo per frame, and GifBitmapDecoder then
 * supplies each frame's picture; any other format becomes a single frame. m_CurrentParseGifFrame
 * is the frame that ReDraw paints and Refresh advances, m_dMaxGifWidth/Height hold the displayed
 * size, and m_AnglePoint is the rotation centre that SetPoint, SetSize, DrawImage, SaveData and
 * SetLoadAngle all keep in step. Most drawing and sizing members expect an image to be loaded
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.IO;

namespace WelneTro.MapCtrl
{
    /// <summary>
    /// A canvas item holding a list of frames; for non-GIF images the list has one entry, and mouse
    /// and key input is passed on to a MapEditItem.
    /// </summary>
    public class MapItemImage : MapItem, IMouseAction
    {
        /// <summary>
        /// Displayed width of the item, returned by Width; DrawImage and AddImage set it to the
        /// pixel width, SetSize changes it, and LoadGif can raise it to the source width.
        /// </summary>
        internal double m_dMaxGifWidth;
        /// <summary>
        /// Displayed height, kept the same way as m_dMaxGifWidth.
        /// </summary>
        internal double m_dMaxGifHeight;
        protected bool m_IsCanEdit;
        /// <summary>
        /// Source width returned by ActualWidth: the picture's pixel width, or for a GIF the
        /// largest of the screen and frame widths; LoadData overwrites it with the stored displayed
        /// width.
        /// </summary>
        protected double m_dImageWidth = 0;
        /// <summary>
        /// Source height, kept the same way as m_dImageWidth.
        /// </summary>
        protected double m_dImageHeight = 0;
        /// <summary>
        /// Frames in play order; for GIF frames the list position equals FrameInfo.m_iIndex, which
        /// Refresh and DrawImage use to index this list.
        /// </summary>
        public List<FrameInfo> m_FrameList = new List<FrameInfo>();
        public FrameInfo m_CurrentParseGifFrame;
        /// <summary>
        /// Refresh animates only while this is above 1; non-GIF loads set it to 1 and LoadGif
        /// finally sets it to the decoder's frame count.
        /// </summary>
        public int m_iNumberOfLoops = -1;
        /// <summary>
        /// Sum of the iRate values Refresh has received since the last frame change, compared with
        /// the current frame's delay.
        /// </summary>
        protected int m_iRateTotal = 0;
        /// <summary>
        /// When true GetScale uses one factor for both axes, so the picture keeps its proportions.
        /// </summary>
        private bool m_bRScaleUp = true;
        private bool m_IsSelfDraw = false;
        private VerticalAlignment m_vAliment = VerticalAlignment.Center;
        private HorizontalAlignment m_hAliment = HorizontalAlignment.Center;
        /// <summary>
        /// The four corner handles built on each edit-mode draw, in the order 0 top-left, 1
        /// top-right, 2 bottom-right, 3 bottom-left; getAngleX/getAngleY, HitPointsGeometry and
        /// ChangeImageSize index into it.
        /// </summary>
        protected ObservableCollection<EllipseGeometry> m_PointGeometry = new ObservableCollection<EllipseGeometry>();
        protected ObservableCollection<PointInfo> m_PointList = new ObservableCollection<PointInfo>();
        /// <summary>
        /// Index into m_PointGeometry of the highlighted handle, -1 when none.
        /// </summary>
        protected int m_SelectPointIndex = -1;

        protected bool m_IsShowText = false;
        private MapItem m_Parent = null;
        /// <summary>
        /// Copy of the GIF bytes; when it is non-null SaveData writes these bytes instead of
        /// reading the bitmap's stream.
        /// </summary>
        internal byte[] m_GifSourse = null;
        private bool m_IsTreeIcon = false;
        /// <summary>
        /// Helper built in the constructor for this canvas; OnMouseDown, OnMouseUp, OnMouseMove and
        /// KeyDown forward to it.
        /// </summary>
        private MapEditItem m_MapEditem;
        public override event Action<MapItem> EventMapItemSizeChanage;

        public bool IsTreeIcon
        {
            get { return m_IsTreeIcon; }
            set { m_IsTreeIcon = value; }
        }

        /// <summary>
        /// Width and Height report the displayed size, while ActualWidth and ActualHeight report
        /// the source size.
        /// </summary>
        public override double Width
        {
            get { return m_dMaxGifWidth; }
        }
        public override double Height
        {
            get { return m_dMaxGifHeight; }
        }

        public bool IsShowText
        {
            get { return m_IsShowText; }
            set { m_IsShowText = value; }
        }

        public virtual MapItem Parent
        {
            get { return m_Parent; }
            internal set { m_Parent = value; }
        }

        public bool IsSelfDraw
        {
            get { return m_IsSelfDraw; }
            set { m_IsSelfDraw = value; }
        }

        /// <summary>
        /// 0 左上， 1 右上， 2 右下， 3 左下。
        /// </summary>
        public int SelectPointIndex
        {
            get { return m_SelectPointIndex; }
            // Setting picks a diagonal resize cursor matching the handle (0 and 2 share one
            // diagonal, 1 and 3 the other), any other value restores the arrow, and ReDraw then
            // paints the chosen handle with a thicker pen.
            set
            {
                m_SelectPointIndex = value;
                switch (m_SelectPointIndex)
                {
                    case 0: m_Canvas.Cursor = Cursors.SizeNWSE; break;
                    case 1: m_Canvas.Cursor = Cursors.SizeNESW; break;
                    case 2: m_Canvas.Cursor = Cursors.SizeNWSE; break;
                    case 3: m_Canvas.Cursor = Cursors.SizeNESW; break;
                    default: m_Canvas.Cursor = Cursors.Arrow; break;
                }
                ReDraw();
            }
        }

        /// <summary>
        /// Nothing is drawable yet: ReDraw does nothing until a load creates
        /// m_CurrentParseGifFrame.
        /// </summary>
        public MapItemImage(MapCanvas canvas)
            : base(canvas)
        {
            m_MapEditem = new MapEditItem(m_Canvas);
            m_dicValueAndImage = new Dictionary<int, byte[]>();
        }

        /// <summary>
        /// The array last passed to BytesToImage or ResetMapImageItem, returned as the same
        /// reference.
        /// </summary>
        public byte[] ImageBytes
        {
            get { return m_ImageBytes; }
        }

        /// <summary>
        /// Source width, unlike Width; ResetMapImageItem and LoadData use the gap between the two
        /// as the resize delta for SetSize.
        /// </summary>
        public override double ActualWidth
        {
            get
            {
                return m_dImageWidth;
            }
        }
        public override double ActualHeight
        {
            get { return m_dImageHeight; }
        }

        public event Action<MapItemImage> ImagePointChangeEvent;
        public event Action<MapItemImage> ImageSizeChangeEvent;
        // 以图片左上角点为旋转角
        private Nullable<Point> m_AnglePoint;
        /// <summary>
        /// Reads as the origin while unset. DrawImage fills an unset value with the frame's centre
        /// on first draw, but a SetPoint call before any draw stores the origin plus the move
        /// instead.
        /// </summary>
        public Point AnglePoint
        {
            get
            {
                if (m_AnglePoint == null)
                {
                    return new Point();
                }
                else
                {
                    return m_AnglePoint.Value;
                }
            }
            set { m_AnglePoint = value; }
        }
        /// <summary>
        /// Rotation in degrees, applied by DrawImage as a RotateTransform around AnglePoint.
        /// </summary>
        private double m_Angle = 0;

        public override double Angle
        {
            get { return m_Angle; }
            set { m_Angle = value; }
        }

        /// <summary>
        /// 设置图片
        /// </summary>
        /// <param name="imageSourse"></param>

        public void SetImageSourse(ImageSource imageSourse)
        {
            // Replaces only the current frame's picture and needs a frame to exist already.
            m_CurrentParseGifFrame.m_Source = imageSourse;
            ReDraw();
        }

        /// <summary>
        /// 根据 图标绑定的数据串修修改对应的图片
        /// </summary>
        /// <param name="key">绑定数据串的名称</param>
        /// <returns>修改成功返回true 失败返回 false</returns>
        public bool ChanageKey(string key)
        {
            // The canvas moves the binding from the old Key to the new one, so Key must still hold
            // the old name at this call; the method always returns true.
            m_Canvas.ChanageBindingLink(Key, key, this);
            this.Key = key;
            ReDraw();
            return true;
        }

        /// <summary>
        ///  以路径的方式 装在图片
        /// </summary>
        /// <param name="strImagePath">图片路径</param>
        /// <returns>加载成功返回 true 失败返回 false</returns>
        public virtual Boolean LoadImage(String strImagePath)
        {
            // A null or empty path returns false without touching the item.
            if (strImagePath == null || strImagePath == "")
                return false;
            bool bRet = false;
            Uri uri = new Uri(strImagePath, UriKind.Absolute);
            // The whole file is read into memory and handed to BytesToImage; an empty file leaves
            // bRet false.
            using (FileStream stream = new FileStream(strImagePath, FileMode.Open, FileAccess.Read))
            {
                if (stream != null && stream.Length > 0)
                {
                    byte[] fileData = new byte[stream.Length];
                    stream.Read(fileData, 0, (int)(stream.Length));
                    stream.Close();
                    bRet = this.BytesToImage(fileData);
                }
            }
            return bRet;
        }
        /// <summary>
        /// Loads new image bytes into an item that already exists, keeping its size where possible;
        /// returns false for null data or a failed GIF parse.
        /// </summary>
        public bool ResetMapImageItem(byte[] fileData)
        {
            if (fileData == null)
                return false;
            this.m_ImageBytes = fileData;
            bool bRet = false;
            // The first three bytes read as ASCII choose the path: "GIF" selects the GIF parser,
            // anything else goes to the bitmap loader; the data needs at least three bytes.
            String strHeaderString = System.Text.Encoding.ASCII.GetString(fileData, 0, 3);
            // Unlike BytesToImage, this method clears the old frames first and then resizes the
            // new image back to the item's current size with proportions kept; an item that had
            // no size yet keeps the new image's size.
            double oldWidth = m_dMaxGifWidth;
            double oldHeight = m_dMaxGifHeight;
            // Both DrawImage and LoadGif append to m_FrameList, so the old frames must go first or
            // they would stay ahead of the new ones.
            m_FrameList.Clear();
            if (strHeaderString == "GIF")
            {
                // Gif 
                m_GifSourse = (byte[])fileData.Clone();
                bRet = this.LoadGif(fileData);
                // For GIF data the resize target becomes the GIF's source size rather than the
                // item's earlier size.
                oldWidth = this.ActualWidth;
                oldHeight = this.ActualHeight;
            }
            else
            {
                MemoryStream memoryStream = new MemoryStream(fileData);
                BitmapImage bitmapImage = null;
                bitmapImage = BitmapManager.GetSingleObject().GetStreamBitmapIamge(memoryStream);
                // 非gif图片设置帧数为1
                m_iNumberOfLoops = 1;
                m_InitialSize = new Size(bitmapImage.Width, bitmapImage.Height);
                DrawImage(bitmapImage);
                bRet = true;

            }
            // In proportional mode the larger delta drives. Example: old size 200x100, new picture
            // 400x300, so both deltas are -200; the height branch wins, giving height 100 and
            // width 400 - 200 * 400/300 ≈ 133.3.
            double widthScale = oldWidth > 0 ? oldWidth - m_dMaxGifWidth : 0;
            double tightScale = oldHeight > 0 ? oldHeight - m_dMaxGifHeight : 0;
            this.SetSize(widthScale, tightScale, true, false);
            return bRet;
        }
        /// <summary>
        /// 用内存中的二进制流数据加载图片
        /// </summary>
        /// <param name="fileData">图片内存流的二进制数据</param>
        /// <returns></returns>
        public Boolean BytesToImage(byte[] fileData)
        {
            // Same format choice as ResetMapImageItem, but the frame list is not cleared and no
            // resize follows, so the item takes the picture's pixel size; returns false for null
            // data or a failed GIF parse.
            if (fileData == null)
                return false;
            this.m_ImageBytes = fileData;
            bool bRet = false;
            String strHeaderString = System.Text.Encoding.ASCII.GetString(fileData, 0, 3);
            if (strHeaderString == "GIF")
            {
                // Gif 
                m_GifSourse = (byte[])fileData.Clone();
                bRet = this.LoadGif(fileData);
            }
            else
            {
                BitmapImage bitmapImage = null;
                // BitmapManager builds the bitmap from the in-memory copy of the data.
                bitmapImage = BitmapManager.GetSingleObject().GetStreamBitmapIamge(new MemoryStream(fileData));
                // 非gif图片设置帧数为1
                m_iNumberOfLoops = 1;
                m_InitialSize = new Size(bitmapImage.Width, bitmapImage.Height);
                DrawImage(bitmapImage);

                bRet = true;

            }
            return bRet;
        }
        /// <summary>
        /// Png Jpg 格式图片
        /// </summary>
        /// <param name="bmpImage"></param>
        public void DrawImage(BitmapImage bmpImage)
        {

            // Builds the single frame used for a non-GIF picture.
            FrameInfo imageObj = new FrameInfo();

            // The chained assignments make the displayed size, m_Size, the source size and the
            // frame's original size all equal the pixel size. GetScale therefore yields 1, and a
            // 400x300 picture is shown at 400x300 at m_Pt.
            m_dMaxGifWidth = m_Size.Width = m_dImageWidth = imageObj.m_dOriginalWidth = bmpImage.Width;
            m_dMaxGifHeight = m_Size.Height = m_dImageHeight = imageObj.m_dOriginalHeight = bmpImage.Height;

            m_InitialSize = new Size(bmpImage.Width, bmpImage.Height);

            imageObj.m_Source = bmpImage;
            double xScale = 0.0;
            double yScale = 0.0;
            this.GetScale(ref xScale, ref yScale);
            imageObj.TransformationShowPotion(m_Pt.X, m_Pt.Y, xScale, yScale, this);

            m_FrameList.Add(imageObj);
            // The current frame is the list's first entry, which is the new frame only when the
            // list was empty.
            m_CurrentParseGifFrame = m_FrameList[0];
        }

        public void AddImage(BitmapSource image)
        {
            // Unlike DrawImage, the old frames are cleared first and the loop count is set to 1,
            // so Refresh will not animate.
            m_FrameList.Clear();
            m_iNumberOfLoops = 1;
            FrameInfo imageObj = new FrameInfo();

            // 获取大小
            m_dMaxGifWidth = m_Size.Width = m_dImageWidth = imageObj.m_dOriginalWidth = image.Width;
            m_dMaxGifHeight = m_Size.Height = m_dImageHeight = imageObj.m_dOriginalHeight = image.Height;
            imageObj.m_Source = image;
            double xScale = 0.0;
            double yScale = 0.0;
            this.GetScale(ref xScale, ref yScale);

            // 设置起始大小
            m_InitialSize = new Size(image.Width, image.Height);
            imageObj.TransformationShowPotion(m_Pt.X, m_Pt.Y, xScale, yScale, this);
            m_FrameList.Add(imageObj);
            m_CurrentParseGifFrame = m_FrameList[0];
            // 截取区域
            m_CurrentParseGifFrame.m_dOriginalLeft = 0;
            m_CurrentParseGifFrame.m_dOriginalTop = 0;
            this.ReDraw();
        }
        /// <summary>
        /// Moves the item's top-left to pt, carrying the rotation point along by the same vector so
        /// the rotation stays fixed relative to the image. Every frame's show position becomes pt,
        /// while GIF sub-frame offsets stay in m_dOriginalLeft/Top.
        /// </summary>
        public override void SetPoint(Point pt, bool bReDraw = false)
        {
            // 旋转点跟随鼠标点移动再移动一个 旋转点到新鼠标点的向量
            Vector offSetPoint = pt - m_Pt;
            // Example: m_Pt (10,10), rotation point (60,40), pt (30,15); the offset is (20,5), so
            // the rotation point becomes (80,45).
            AnglePoint = new Point(AnglePoint.X + offSetPoint.X, AnglePoint.Y + offSetPoint.Y);

            this.m_Pt = pt;
            int count = m_FrameList.Count;
            for (int i = 0; i < count; i++)
            {
                m_FrameList[i].m_dShowLeft = this.m_Pt.X;
                m_FrameList[i].m_dShowTop = this.m_Pt.Y;
            }
            // With no frame loaded, an empty frame is created so the position is still kept.
            if (m_CurrentParseGifFrame == null)
            {
                m_CurrentParseGifFrame = new FrameInfo();
            }
            m_CurrentParseGifFrame.m_dShowLeft = pt.X;
            m_CurrentParseGifFrame.m_dShowTop = pt.Y;
            if (bReDraw) this.ReDraw();

            // Subscribers are told after the optional redraw, so they see the new position.
            if (ImagePointChangeEvent != null)
            {
                ImagePointChangeEvent(this);
            }
        }
        /// <summary>
        /// Treats oldPoint as fractions of the background image size, the form SaveData writes, and
        /// moves the item to the product. Example: 0.5 on a background 800 wide gives X = 400.
        /// </summary>
        public override void SetScalePoint(Point oldPoint)
        {
            double cW = 0.0, cH = 0.0;
            if (m_Canvas.BackImage != null)
            {
                cW = m_Canvas.BackImage.ActualWidth;
                cH = m_Canvas.BackImage.ActualHeight;
            }
            // A missing or zero-sized background counts as 1, so the fractions then pass through
            // unchanged.
            if (cW == 0)
                cW = 1;
            if (cH == 0)
                cH = 1;
            double x, y;
            x = oldPoint.X * cW;
            y = oldPoint.Y * cH;
            SetPoint(new Point(x, y), true);

        }
        /// <summary>
        /// Turns an absolute size into deltas from the displayed size and resizes without keeping
        /// proportions. Example: displayed 200x100, target 250x120, deltas 50 and 20.
        /// </summary>
        public override void SetSize(Size size, bool bReDraw = false)
        {

            double scanWidth = (size.Width - this.m_dMaxGifWidth);
            double scanHeight = (size.Height - this.m_dMaxGifHeight);
            SetSize(scanWidth, scanHeight, false, bReDraw);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="scanWidth">宽度变化量</param>
        /// <param name="scanHeight">高度变化量</param>
        /// <param name="planningProportion">是否规划比例</param>
        public virtual Point SetSize(double scanWidth, double scanHeight, bool planningProportion = true, bool isReDraw = false)
        {
            // 修复变化尺寸时 图片位置变化  加上角度坐标
            double scanPointX = 0;
            double scanPointY = 0;
            // Returns the change actually applied, or (0,0) when the new size is refused. Before
            // resizing, the rotation point's place inside the current frame is taken as a fraction
            // of the displayed size, so it can be moved to the same fraction afterwards.
            if (m_CurrentParseGifFrame != null)
            {
                scanPointX = (AnglePoint.X - m_CurrentParseGifFrame.m_dShowLeft) / m_dMaxGifWidth;
                scanPointY = (AnglePoint.Y - m_CurrentParseGifFrame.m_dShowTop) / m_dMaxGifHeight;
            }
            double oldWidth = m_dMaxGifWidth;
            double oldHeight = m_dMaxGifHeight;
            double newWidth;
            double newHeight;
            // 设置等比
            if (planningProportion)
            {
                // Proportional mode lets the larger delta drive and derives the other from the
                // aspect ratio in m_InitialSize. Example: initial 400x300 with deltas (40,10)
                // gives width +40 and height +30.
                if (scanHeight < scanWidth)
                {
                    newHeight = oldHeight + scanWidth * (m_InitialSize.Height / m_InitialSize.Width);
                    newWidth = oldWidth + scanWidth;
                }
                else
                {
                    newHeight = oldHeight + scanHeight;
                    newWidth = oldWidth + scanHeight * (m_InitialSize.Width / m_InitialSize.Height);
                }
            }
            else
            {
                // 非等比缩放
                newHeight = oldHeight + scanHeight;
                newWidth = oldWidth + scanWidth;
            }
            // 判读图片大小不为负数
            if (m_CurrentParseGifFrame != null)
            {
                // A current frame whose show size is already negative forces the new size to 0,
                // which the positive-size check below then refuses.
                if (m_CurrentParseGifFrame.m_dShowWidth < 0)
                {
                    newWidth = 0;
                }
                if (m_CurrentParseGifFrame.m_dShowHeight < 0)
                {
                    newHeight = 0;
                }
            }

            // Each frame's show size and offset are scaled by the ratio new/old, so GIF sub-frames
            // keep their layout. Example: old width 200, new 300; a frame 100 wide at offset 50
            // becomes 150 wide at offset 75.
            foreach (FrameInfo frame in m_FrameList)
            {
                // 设置大小
                double showHeight = frame.m_dShowHeight / oldHeight * (newHeight - oldHeight);
                double showWidht = frame.m_dShowWidth / oldWidth * (newWidth - oldWidth);
                showHeight += frame.m_dShowHeight;
                showWidht += frame.m_dShowWidth;
                // 设置偏移
                double newDOriginalTop = frame.m_dOriginalTop / oldHeight * (newHeight - oldHeight) + frame.m_dOriginalTop;
                double newDOriginaLeft = frame.m_dOriginalLeft / oldWidth * (newWidth - oldWidth) + frame.m_dOriginalLeft;
                // A frame is updated only if its new offsets stay positive (or were zero) and its
                // sizes stay non-negative; otherwise it keeps its old values.
                if (newDOriginalTop > 0 || frame.m_dOriginalTop == 0)
                {
                    if (newDOriginaLeft > 0 || frame.m_dOriginalLeft == 0)
                    {
                        if (showHeight >= 0 && showWidht >= 0)
                        {
                            frame.m_dOriginalTop = newDOriginalTop;
                            frame.m_dOriginalLeft = newDOriginaLeft;
                            frame.m_dShowHeight = showHeight;
                            frame.m_dShowWidth = showWidht;
                        }
                    }
                }
            }
            // 当缩放到规定大小 不会再缩放  负数在屏幕不可见
            if (newHeight > 0 && newWidth > 0)
            {
                m_dMaxGifHeight = newHeight;
                m_dMaxGifWidth = newWidth;
                this.m_Size = new Size(newWidth, newHeight);

                // 修复变化尺寸时 图片位置变化
                m_AnglePoint = new Point(AnglePoint.X + scanPointX * (newWidth - oldWidth), AnglePoint.Y + scanPointY * (newHeight - oldHeight));
                if (isReDraw) this.ReDraw();
                if (ImageSizeChangeEvent != null)
                {
                    ImageSizeChangeEvent(this);
                }
                // The base-class size event fires only for items flagged as icons, while
                // ImageSizeChangeEvent always fires.
                if (m_IsIcon && EventMapItemSizeChanage != null)
                {
                    EventMapItemSizeChanage(this);
                }
                return new Point(newWidth - oldWidth, newHeight - oldHeight);
            }
            // When the size is refused, the same events still fire and (0,0) is returned, which
            // tells ChangeImageSize not to move the item.
            if (ImageSizeChangeEvent != null)
            {
                ImageSizeChangeEvent(this);
            }
            if (m_IsIcon && EventMapItemSizeChanage != null)
            {
                EventMapItemSizeChanage(this);
            }
            if (isReDraw) this.ReDraw();
            return new Point();
        }

        /// <summary>
        /// Replaces the angle rather than adding to it, then redraws with the new rotation.
        /// </summary>
        public void SetAngle(double angle)
        {
            m_Angle = angle;
            ReDraw();
        }

        private double m_Transparency = 100;
        /// <summary>
        /// 值 1-10
        /// </summary>
        /// <param name="transparency"></param>
        public void SetTransparency(double transparency)
        {
            // Dividing by 10 maps the documented 1 to 10 range to an opacity of 0.1 to 1.0 for
            // PushOpacity. Example: 7 gives 0.7.
            m_Transparency = transparency / 10;
            ReDraw();
        }

        /// <summary>
        /// With no current frame nothing is drawn.
        /// </summary>
        public override void ReDraw()
        {
            if (m_CurrentParseGifFrame != null)
            {
                // RenderOpen replaces the visual's previous drawing, so each call repaints
                // everything.
                using (DrawingContext dc = this.RenderOpen())
                {
                    DrawImage(dc);
                    DrawUnboundItem(dc);
                    dc.Close();
                }
            }
        }
        /// <summary>
        /// 调整 图片中心点
        /// </summary>
        /// <param name="xScale"></param>
        /// <param name="yScale"></param>
        private void ResetAnglePoint(double xScale, double yScale)
        {
            // Moves the rotation point by the given amounts unless either coordinate would become
            // negative; it needs m_AnglePoint to hold a value.
            if (m_AnglePoint.Value.X + xScale < 0 || m_AnglePoint.Value.Y + yScale < 0)
            {
                return;
            }
            m_AnglePoint = new Point(m_AnglePoint.Value.X + xScale, m_AnglePoint.Value.Y + yScale);
        }

        /// <summary>
        /// Paints the frame stack, the label and, in edit mode, the border and corner handles, and
        /// records the handle shapes for hit-testing.
        /// </summary>
        protected void DrawImage(DrawingContext drawingContext)
        {
            drawingContext.PushOpacity(m_Transparency);
            // GIF composition: when the frame before the current one (wrapping from 0 to the last)
            // has a disposal method below 2, every earlier frame with disposal below 2 is drawn
            // underneath, so a partial frame lies over the picture built up so far.
            if (m_FrameList.Count > 0)
            {
                int preventIndex = m_CurrentParseGifFrame.m_iIndex - 1;
                if (preventIndex < 0) preventIndex = m_FrameList.Count - 1;
                if (m_FrameList[preventIndex].m_iDisposalMethod < 2)
                {
                    for (int i = 0; i < m_CurrentParseGifFrame.m_iIndex; i++)
                    {
                        FrameInfo frameInfo = m_FrameList[i];
                        if (frameInfo != null && frameInfo.m_iDisposalMethod < 2)
                        {
                            Rect regionRect = new Rect(
                            frameInfo.m_dShowLeft + frameInfo.m_dOriginalLeft,
                            frameInfo.m_dShowTop + frameInfo.m_dOriginalTop,
                            frameInfo.m_dShowWidth,
                            frameInfo.m_dShowHeight);
                            drawingContext.DrawImage(frameInfo.m_Source, regionRect);
                        }
                    }
                }
            }
            drawingContext.PushOpacity(1);

            Rect rect;
            if (m_FrameList.Count > 0)
            {
                // A frame is placed at its show position plus its offset inside the GIF, at its
                // show size.
                rect = new Rect(m_CurrentParseGifFrame.m_dShowLeft + m_CurrentParseGifFrame.m_dOriginalLeft, m_CurrentParseGifFrame.m_dShowTop + m_CurrentParseGifFrame.m_dOriginalTop, m_CurrentParseGifFrame.m_dShowWidth, m_CurrentParseGifFrame.m_dShowHeight);
            }
            else
            {
                rect = new Rect(m_CurrentParseGifFrame.m_dShowLeft + m_CurrentParseGifFrame.m_dOriginalLeft, m_CurrentParseGifFrame.m_dShowTop + m_CurrentParseGifFrame.m_dOriginalTop, m_CurrentParseGifFrame.m_dShowWidth, m_CurrentParseGifFrame.m_dShowHeight);
            }
            // On first draw the rotation point becomes the current frame's centre. Example: left
            // 100 and width 200 give X = 200.
            if (m_AnglePoint == null)
            {
                double scanX = m_CurrentParseGifFrame.m_dShowLeft + m_CurrentParseGifFrame.m_dShowWidth / 2;
                double scanY = m_CurrentParseGifFrame.m_dShowTop + m_CurrentParseGifFrame.m_dShowHeight / 2;
                m_AnglePoint = new Point(scanX, scanY);
            }
            // The rotation is set on the whole visual, so the picture, label, border and handles
            // all turn together around AnglePoint.
            this.Transform = new RotateTransform(this.m_Angle, AnglePoint.X, AnglePoint.Y);
            if (m_CurrentParseGifFrame.m_Source != null)
            {
                drawingContext.DrawImage(m_CurrentParseGifFrame.m_Source, rect);
            }
            // The label is centred horizontally under the displayed rectangle and only drawn while
            // the canvas shows text.
            if (!String.IsNullOrEmpty(label) && m_Canvas.IsVisablText)
            {
                double textWidth=0.0;
                textWidth = formattentext.Width;
                drawingContext.DrawText(formattentext, new Point(m_CurrentParseGifFrame.m_dShowLeft + (m_dMaxGifWidth / 2 - textWidth / 2), m_CurrentParseGifFrame.m_dShowTop + m_dMaxGifHeight));
            }

            // Edit mode adds a border and four corner handles; the brush colours depend on whether
            // the item is the main selection, marked deleted, or neither.
            if (m_IsCanEdit)
            {
                oldZoomModulus = m_Canvas.ZoomModulus;

                // 边框画刷
                LinearGradientBrush lineBrush = new LinearGradientBrush();
                TransformGroup lineTransformGroup = new TransformGroup();
                lineTransformGroup.Children.Add(new RotateTransform(90, 0.5, 0.5));
                lineBrush.RelativeTransform = lineTransformGroup;
                // 边角点画刷
                RadialGradientBrush pointBrush = new RadialGradientBrush();
                if (m_bmainSelect)
                {
                    lineBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FF875D00"), 0.5));
                    lineBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FF333333"), 0));
                    lineBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FF333333"), 1));
                    pointBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FFFF0000"), 0));
                    pointBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FF0A67AF"), 1));
                }
                else if (m_IsDelete)
                {
                    lineBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FF875D00"), 0.5));
                    lineBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FF333333"), 0));
                    lineBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FF333333"), 1));
                    pointBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FFDADADA"), 0));
                    pointBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FF0A67AF"), 1));
                }
                else
                {
                    lineBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FF6C6C6C"), 0.5));
                    lineBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FF333333"), 0));
                    lineBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FF333333"), 1));
                    pointBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FFDADADA"), 0));
                    pointBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#FF767676"), 1));
                }

                // 边角点线宽，选中的点加粗
                double topLeftPenWidth = 2 / m_Canvas.ZoomModulus;
                double rightUpPenWidth = 2 / m_Canvas.ZoomModulus;
                double rightLowerPenWidth = 2 / m_Canvas.ZoomModulus;
                double leftLowerPenWidth = 2 / m_Canvas.ZoomModulus;
                // Pens normally shrink with zoom so their on-screen width stays the same; the
                // selected handle gets a fixed width of 3 instead.
                switch (m_SelectPointIndex)
                {
                    case 0: topLeftPenWidth = 3; break;
                    case 1: rightUpPenWidth = 3; break;
                    case 2: rightLowerPenWidth = 3; break;
                    case 3: leftLowerPenWidth = 3; break;
                }

                // The handles are rebuilt on every draw in the order top-left, top-right,
                // bottom-right, bottom-left, which is the index order SelectPointIndex and
                // HitPointsGeometry use.
                m_PointGeometry.Clear();
                Rect pointImageRect;
                if (m_FrameList.Count > 1)
                {
                    pointImageRect = new Rect(m_CurrentParseGifFrame.m_dShowLeft, m_CurrentParseGifFrame.m_dShowTop, m_dMaxGifWidth, m_dMaxGifHeight);
                }
                else
                {
                    pointImageRect = new Rect(m_CurrentParseGifFrame.m_dShowLeft, m_CurrentParseGifFrame.m_dShowTop, m_dMaxGifWidth, m_dMaxGifHeight);
                }
                // Dividing by ZoomModulus keeps the border and handle radius the same size on
                // screen. Example: at zoom 2 a radius of 3.5 becomes 1.75 canvas units.
                double scanWidth = 3.5 / m_Canvas.ZoomModulus;
                Pen pen = new Pen(lineBrush, scanWidth);
                // The border is a rectangle of displayed size starting at GetPoint().
                Point topLeft = GetPoint();
                Point bottomRight = new Point(topLeft.X + m_dMaxGifWidth, topLeft.Y);
                Point bottomLeft = new Point(topLeft.X + m_dMaxGifWidth, topLeft.Y + m_dMaxGifHeight);
                Point topRight = new Point(topLeft.X, topLeft.Y + m_dMaxGifHeight);
                drawingContext.DrawLine(pen, topLeft, bottomRight);
                drawingContext.DrawLine(pen, bottomRight, bottomLeft);
                drawingContext.DrawLine(pen, bottomLeft, topRight);
                drawingContext.DrawLine(pen, topLeft, topRight);

                EllipseGeometry topLeftEllipseGeometry = new EllipseGeometry();
                topLeftEllipseGeometry.RadiusX = 3.5 / m_Canvas.ZoomModulus;
                topLeftEllipseGeometry.RadiusY = 3.5 / m_Canvas.ZoomModulus;
                // Handle centres start from the current frame's show position and stay unrotated
                // in these coordinates; the visual's transform does the turning.
                topLeftEllipseGeometry.Center = new Point(m_CurrentParseGifFrame.m_dShowLeft, m_CurrentParseGifFrame.m_dShowTop);
                drawingContext.DrawGeometry(pointBrush, new Pen(pointBrush, topLeftPenWidth), topLeftEllipseGeometry);
                m_PointGeometry.Add(topLeftEllipseGeometry);

                EllipseGeometry rightUpEllipseGeometry = new EllipseGeometry();
                rightUpEllipseGeometry.RadiusX = 3.5 / m_Canvas.ZoomModulus;
                rightUpEllipseGeometry.RadiusY = 3.5 / m_Canvas.ZoomModulus;
                rightUpEllipseGeometry.Center = new Point(topLeftEllipseGeometry.Center.X + pointImageRect.Width, topLeftEllipseGeometry.Center.Y);

                drawingContext.DrawGeometry(pointBrush, new Pen(pointBrush, rightUpPenWidth), rightUpEllipseGeometry);
                m_PointGeometry.Add(rightUpEllipseGeometry);
                EllipseGeometry rightLowerEllipseGeometry = new EllipseGeometry();
                rightLowerEllipseGeometry.RadiusX = 3.5 / m_Canvas.ZoomModulus;
                rightLowerEllipseGeometry.RadiusY = 3.5 / m_Canvas.ZoomModulus;
                rightLowerEllipseGeometry.Center = new Point(topLeftEllipseGeometry.Center.X + pointImageRect.Width, topLeftEllipseGeometry.Center.Y + pointImageRect.Height);
                drawingContext.DrawGeometry(pointBrush, new Pen(pointBrush, rightLowerPenWidth), rightLowerEllipseGeometry);
                m_PointGeometry.Add(rightLowerEllipseGeometry);
                EllipseGeometry leftlowerEllipseGeometry = new EllipseGeometry();
                leftlowerEllipseGeometry.RadiusX = 3.5 / m_Canvas.ZoomModulus;
                leftlowerEllipseGeometry.RadiusY = 3.5 / m_Canvas.ZoomModulus;
                leftlowerEllipseGeometry.Center = new Point(topLeftEllipseGeometry.Center.X, topLeftEllipseGeometry.Center.Y + pointImageRect.Height);
                drawingContext.DrawGeometry(pointBrush, new Pen(pointBrush, leftLowerPenWidth), leftlowerEllipseGeometry);
                m_PointGeometry.Add(leftlowerEllipseGeometry);
            }

        }

        /// <summary>
        /// 获取gif图片指定帧的图片，进行显示
        /// </summary>
        /// <param name="iRate"></param>
        public override void Refresh(int iRate)
        {
            // Timer tick. The total grows by iRate until it reaches the current frame's delay;
            // that tick moves to the next frame (wrapping to 0) and resets the total without
            // adding iRate. Example: delay 100 and iRate 50 give totals 50 and 100, and the third
            // tick advances.
            if (m_CurrentParseGifFrame != null)
                if (m_iNumberOfLoops > 1)
                {
                    if (m_iRateTotal >= (m_FrameList[m_CurrentParseGifFrame.m_iIndex].m_iDelayTime))
                    {
                        int index = m_CurrentParseGifFrame.m_iIndex + 1;
                        if (index < m_FrameList.Count)
                        {
                            m_CurrentParseGifFrame = m_FrameList[index];
                            ReDraw();
                        }
                        else if (m_FrameList.Count > 1)
                        {
                            m_CurrentParseGifFrame = m_FrameList[0];
                            ReDraw();
                        }
                        m_iRateTotal = 0;
                    }
                    else
                        m_iRateTotal += iRate;
                }
        }

        public override System.Windows.Media.Visual GetShowObject()
        {
            return this;
        }

        public VerticalAlignment vAliment
        {
            get { return m_vAliment; }
            set { m_vAliment = value; }
        }

        public HorizontalAlignment hAliment
        {
            get { return m_hAliment; }
            set { m_hAliment = value; }
        }

        /// <summary>
        /// Two passes: a hand parser walks the GIF blocks to fill one FrameInfo per image with
        /// offsets, size, delay and disposal, then GifBitmapDecoder supplies the pictures. Any
        /// parse failure or exception returns false; frames are appended to m_FrameList.
        /// </summary>
        public Boolean LoadGif(byte[] gifData)
        {
            int iOffset;
            FrameInfo franeInfo;

            try
            {
                iOffset = 0;
                // The header is checked first, then the logical screen descriptor, which also sets
                // the source size and skips any global colour table.
                if (ParseHeader(gifData, ref iOffset))
                {
                    if (ParseImageInfo(gifData, ref iOffset))
                    {
                        // 解析帧信息
                        franeInfo = new FrameInfo();
                        while (iOffset != -1)
                        {
                            // The byte at the offset introduces a block: 0x21 an extension (0xF9
                            // graphic control, any other label goes to ParseFrameNumberBlock),
                            // 0x2C an image descriptor, 0x3B the trailer, which ends the loop by
                            // setting the offset to -1. Any other byte fails the parse.
                            switch (gifData[iOffset])
                            {
                                case 0x21:
                                    if (gifData[iOffset + 1] == 0xF9)
                                    {
                                        if (!ParseGraphicControlExtension(gifData, ref iOffset, franeInfo)) return false;
                                    }
                                    else
                                    {
                                        if (!ParseFrameNumberBlock(gifData, ref iOffset, ref m_iNumberOfLoops)) return false;
                                    }
                                    break;
                                case 0x2C:
                                    if (ParseGraphicBlock(gifData, ref iOffset, franeInfo))
                                    {
                                        // 图像数据
                                        franeInfo.m_iIndex = m_FrameList.Count;
                                        m_FrameList.Add(franeInfo);
                                        franeInfo = new FrameInfo();
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                    break;
                                case 0x3B:
                                    iOffset = -1;
                                    break;
                                default:
                                    return false;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

            }
            catch
            {
                return false;
            }

            if (gifData != null)
            {
                MemoryStream gifStream = new MemoryStream(gifData);
                GifBitmapDecoder gifDecoder = new GifBitmapDecoder(gifStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                // The decoder's frame count replaces the loop value parsed from a NETSCAPE block,
                // so the Refresh test above 1 means "more than one frame".
                this.m_iNumberOfLoops = gifDecoder.Frames.Count;
                // Pictures are attached only when the parser and the decoder agree on the frame
                // count; otherwise the method returns false.
                if (m_FrameList.Count == m_iNumberOfLoops)
                {
                    // Setting m_Size and m_InitialSize to the source size makes GetScale return 1,
                    // so frames are shown at their pixel size.
                    m_Size.Width = m_dImageWidth;
                    m_Size.Height = m_dImageHeight;
                    this.m_InitialSize = new Size(m_dImageWidth, m_dImageHeight);
                    double xScale = 0.0, yScale = 0.0;
                    this.GetScale(ref xScale, ref yScale);
                    for (int i = 0; i < m_iNumberOfLoops; i++)
                    {
                        m_FrameList[i].m_Source = gifDecoder.Frames[i];
                        // m_dImageWidth already holds the largest frame width, so one frame wider
                        // than the displayed width is enough to lift the displayed width to it.
                        if (m_FrameList[i].m_dOriginalWidth > m_dMaxGifWidth)
                            m_dMaxGifWidth = this.ActualWidth;
                        if (m_FrameList[i].m_dOriginalHeight > m_dMaxGifHeight)
                            m_dMaxGifHeight = this.ActualHeight;
                        m_FrameList[i].TransformationShowPotion(m_Pt.X, m_Pt.Y, xScale, yScale, this);
                    }
                    if (m_iNumberOfLoops > 0)
                        m_CurrentParseGifFrame = m_FrameList[0];
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Computes the factor from source size to m_Size. With a uniform scale it takes the
        /// smaller of the two axis factors, so the picture fits inside m_Size. Example: source
        /// 400x200, m_Size 200x200; 2 &gt; 1, so the factor is 200/400 = 0.5.
        /// </summary>
        protected void GetScale(ref double dZoomY, ref double dZoomX)
        {
            if (m_bRScaleUp)
            {
                if (m_dImageWidth / m_Size.Width > m_dImageHeight / m_Size.Height)
                {
                    dZoomY = dZoomX = m_Size.Width / m_dImageWidth;
                }
                else
                {
                    dZoomY = dZoomX = m_Size.Height / m_dImageHeight;
                }
            }
            else
            {
                dZoomX = m_Size.Width / m_dImageWidth;
                dZoomY = m_Size.Height / m_dImageHeight;
            }
        }
        /// <summary>
        /// Checks the three-byte GIF signature and moves past the signature and the three-byte
        /// version to offset 6.
        /// </summary>
        private Boolean ParseHeader(byte[] gifData, ref int iOffset)
        {
            String strHeaderString;
            strHeaderString = System.Text.Encoding.ASCII.GetString(gifData, iOffset, 3);
            if (strHeaderString != "GIF")
            {
                iOffset = -1;
                return false;
            }
            else
            {
                iOffset = 6;
                return true;
            }
        }
        private Boolean ParseImageInfo(byte[] gifData, ref int iOffset)
        {
            // Logical screen width and height as two 16-bit values; BitConverter reads them in
            // machine byte order.
            m_dImageWidth = BitConverter.ToUInt16(gifData, iOffset);
            m_dImageHeight = BitConverter.ToUInt16(gifData, iOffset + 2);

            // Bit 0x80 of the flags marks a global colour table of 2^(n+1) entries of 3 bytes,
            // where n is the low three bits. Example: n = 7 gives 256 * 3 = 768 bytes to skip
            // after the 7-byte descriptor.
            byte bFlags = gifData[iOffset + 4];
            Boolean bHasGlobalColorTable = (bFlags & 0x80) > 0 ? true : false;
            int iValue = iOffset + 3 + 1 + 3;
            if (bHasGlobalColorTable)
            {
                int iPallet = bFlags & 0x07;
                iPallet = (int)Math.Pow(2, (iPallet + 1)) * 3;
                iValue = iValue + iPallet;
            }
            iOffset = iValue;
            return true;
        }
        private Boolean ParseGraphicBlock(byte[] gifData, ref int iOffset, FrameInfo franeInfo)
        {
            // Image descriptor: left, top, width and height sit at +1, +3, +5 and +7. The offsets
            // start as the show position too, until TransformationShowPotion moves it to the item
            // position.
            franeInfo.m_dShowLeft = franeInfo.m_dOriginalLeft = BitConverter.ToUInt16(gifData, iOffset + 1);
            franeInfo.m_dShowTop = franeInfo.m_dOriginalTop = BitConverter.ToUInt16(gifData, iOffset + 3);
            franeInfo.m_dOriginalWidth = BitConverter.ToUInt16(gifData, iOffset + 5);
            franeInfo.m_dOriginalHeight = BitConverter.ToUInt16(gifData, iOffset + 7);
            // The source size grows to cover the largest frame.
            m_dImageWidth = Math.Max(franeInfo.m_dOriginalWidth, m_dImageWidth);
            m_dImageHeight = Math.Max(franeInfo.m_dOriginalHeight, m_dImageHeight);

            // Bit 0x80 of the flags byte at +9 marks a local colour table, sized the same way as
            // the global one.
            byte bFlags = gifData[iOffset + 9];
            Boolean bHasLocalColorTable = (bFlags & 0x80) > 0 ? true : false;
            int iValue = iOffset + 9;
            if (bHasLocalColorTable)
            {
                int iPalletCount = bFlags & 0x07;
                iPalletCount = (int)Math.Pow(2, (iPalletCount + 1)) * 3;
                iValue = iValue + iPalletCount;
            }
            // Two more bytes step past the flags byte (and the table) and past the LZW code-size
            // byte, landing on the first data sub-block length.
            iValue = iValue + 1 + 1;
            // Sub-blocks are skipped one length byte at a time until the zero terminator. Example:
            // lengths 255, 10 and 0 skip 256 bytes, then 11, then the terminator.
            while (gifData[iValue] != 0)
            {
                byte bCurPlat = gifData[iValue];
                iValue = iValue + bCurPlat;
                iValue = iValue + 1;
            }
            iValue++;
            iOffset = iValue;
            return true;
        }

        private Boolean ParseGraphicControlExtension(byte[] gifData, ref int iOffset, FrameInfo franeInfo)
        {
            int iValue = iOffset;
            // The byte at +2 is the block size; the data sub-blocks start after the introducer,
            // label, size byte and that many bytes.
            int iLength = gifData[iOffset + 2];

            iValue = iOffset + iLength + 2 + 1;

            byte bFlags = gifData[iOffset + 3];
            // Bits 2 to 4 of the packed byte hold the disposal method that DrawImage checks.
            franeInfo.m_iDisposalMethod = (bFlags & 0x1C) >> 2;
            // The delay is in hundredths of a second and becomes milliseconds, is raised to at
            // least the canvas minimum refresh rate, then rounded down to a multiple of it.
            // Example: 7 gives 70 ms, and a minimum of 20 turns that into 60.
            int iCountToalTime = BitConverter.ToUInt16(gifData, iOffset + 4) * 10;
            franeInfo.m_iDelayTime = Math.Max(iCountToalTime, m_Canvas.MinRefreshRate);
            franeInfo.m_iDelayTime = franeInfo.m_iDelayTime / m_Canvas.MinRefreshRate * m_Canvas.MinRefreshRate;
            // Any sub-blocks that follow are skipped up to the zero terminator.
            while (gifData[iValue] != 0)
            {
                iValue = iValue + gifData[iValue] + 1;
            }
            iValue++;
            iOffset = iValue;
            return true;
        }

        /// <summary>
        /// Handles every extension other than graphic control: reads a NETSCAPE loop count and
        /// skips all other extensions the same way; it always returns true.
        /// </summary>
        private Boolean ParseFrameNumberBlock(byte[] gifData, ref int iOffset, ref int numberOfLoops)
        {
            int iValue = iOffset;
            int iLength = gifData[iOffset + 2];

            // The fallback offset skips the introducer, label, size byte and the block body,
            // landing on the sub-blocks that follow.
            iValue = iOffset + iLength + 2 + 1;
            //帧开始位置，帧数头，应用块尾
            if (gifData[iOffset + 1] == 0xFF && iLength > 10)
            {
                // The 8-byte application identifier follows the size byte.
                String strAppName = System.Text.Encoding.ASCII.GetString(gifData, iOffset + 3, 8);
                if (strAppName == "NETSCAPE")
                {
                    //找到帧数头
                    numberOfLoops = BitConverter.ToUInt16(gifData, iOffset + 16);
                    // The loop count is the 16-bit value at +16, inside the first sub-block; a
                    // non-zero count is stored plus one. LoadGif later replaces it with the
                    // decoder's frame count.
                    if (numberOfLoops > 0)
                    {
                        numberOfLoops += 1;
                        while (gifData[iValue] != 0)
                        {
                            iValue = iValue + gifData[iValue] + 1;
                        }
                        //找到 帧数尾
                        iValue++;
                        iOffset = iValue;
                        return true;

                    }
                    else
                    {
                        while (gifData[iValue] != 0)
                        {
                            iValue = iValue + gifData[iValue] + 1;
                        }
                        iValue++;

                        iOffset = iValue;
                        return true;
                    }
                }
                else
                {
                    while (gifData[iValue] != 0)
                    {
                        iValue = iValue + gifData[iValue] + 1;
                    }
                    iValue++;

                    iOffset = iValue;
                    return true;
                }
            }
            else
            {
                while (gifData[iValue] != 0)
                {
                    iValue = iValue + gifData[iValue] + 1;
                }
                //找到 帧数尾
                iValue++;
                iOffset = iValue;
                return true;
            }
        }

        public override bool IsCanEdit
        {
            get
            {
                return m_IsCanEdit;
            }
            set
            {
                // Redraws only on a real change, which shows or hides the border and handles.
                if (m_IsCanEdit != value)
                {
                    m_IsCanEdit = value;
                    ReDraw();
                }
            }
        }

        /// <summary> 获取旋转点的坐标Y
        /// 
        /// </summary>
        private double getAngleY()
        {
            // Vertical centre of the displayed rectangle, measured from the top-left handle, so it
            // needs at least one edit-mode draw to have filled m_PointGeometry.
            return m_PointGeometry[0].Center.Y + m_dMaxGifHeight / 2;
        }
        /// <summary> 获取旋转点的坐标X
        /// 
        /// </summary>
        private double getAngleX()
        {
            // Horizontal centre, with the same precondition as getAngleY.
            return m_PointGeometry[0].Center.X + m_dMaxGifWidth / 2;
        }

        /// <summary> 调整方向
        /// 
        /// </summary>
        private void ChanageImageDegree(Point mousePoint, int selectIndex)
        {
            // Rotates the item so the dragged handle follows the mouse around the centre.
            double angleUpperLeftY;
            double angleUpperLeftX;

            angleUpperLeftY = m_PointGeometry[0].Center.Y + m_dMaxGifHeight / 2;
            angleUpperLeftX = m_PointGeometry[0].Center.X + m_dMaxGifWidth / 2;

            // The start angle is the direction from the selected handle to the centre; the handles
            // are unrotated, so each handle has a fixed start angle.
            Point center = m_PointGeometry[selectIndex].Center;
            // 旋转前的向量
            Vector beginVector = new Point(angleUpperLeftX, angleUpperLeftY) - center;
            // 弧度
            double beginRadians = Math.Atan2(beginVector.Y, beginVector.X);
            // 角度
            double beginAngle = (beginRadians) * (180 / Math.PI);

            //旋转后的向量
            Vector endVector = new Point(this.getAngleX(), this.getAngleY()) - mousePoint;
            double endRadians = Math.Atan2(endVector.Y, endVector.X);
            double endAngle = (endRadians) * (180 / Math.PI);

            // The difference of the two directions becomes the absolute angle. Example: for a
            // square, handle 2 points to the centre at -135°, and a mouse right of the centre at
            // 180°, giving 315°. A NaN result is ignored.
            double cAngle = endAngle - beginAngle;
            if (!double.IsNaN(cAngle))
                this.SetAngle(cAngle);
        }

        public void ChangeImageSize(Point mousePoint, int selectIndex)
        {
            // An exact Shift modifier turns the drag into rotation.
            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                this.ChanageImageDegree(mousePoint, selectIndex);
                return;
            }
            Point startPort = m_PointGeometry[selectIndex].Center;
            Vector ve = mousePoint - startPort;

            double showLeft = m_CurrentParseGifFrame.m_dShowLeft;
            double showTop = m_CurrentParseGifFrame.m_dShowTop;

            // Only an exact Control modifier resizes without keeping proportions; any other state
            // keeps them.
            bool isPlanningScale = Keyboard.Modifiers != ModifierKeys.Control;
            switch (selectIndex)
            {
                // Top-left: dragging outward (negative vector) grows the item, and the item then
                // moves back by the applied change so the bottom-right corner stays put. Example:
                // a drag of (-10,-10) without proportions grows by (10,10) and moves the item by
                // (-10,-10).
                case 0:
                    {
                        Point scanPoint = SetSize(ve.X * -1, ve.Y * -1, isPlanningScale);
                        if (!scanPoint.Equals(new Point()))
                        {
                            SetPoint(new Point(showLeft - scanPoint.X, showTop - scanPoint.Y), true);
                        }

                        break;
                    }
                // Top-right: rightward movement widens and upward movement heightens; only the
                // vertical change moves the item, so the bottom-left corner stays put.
                case 1:
                    {
                        Point scanPoint = this.SetSize(ve.X, ve.Y * -1, isPlanningScale);
                        if (!scanPoint.Equals(new Point()))
                        {
                            SetPoint(new Point(showLeft - 0, showTop - scanPoint.Y), true);
                        }

                        break;
                    }
                // Bottom-left: leftward movement widens and downward movement heightens; only the
                // horizontal change moves the item.
                case 3:
                    {
                        Point scanPoint = this.SetSize(ve.X * -1, ve.Y, isPlanningScale);
                        if (!scanPoint.Equals(new Point()))
                        {
                            SetPoint(new Point(showLeft - scanPoint.X, showTop - 0), true);
                        }
                        break;
                    }
                // Bottom-right: the top-left corner is already fixed, so a resize with redraw is
                // enough.
                case 2:
                    {
                        this.SetSize(ve.X, ve.Y, isPlanningScale, true);
                        break;
                    }
            }


        }
        /// <summary>
        /// 放大 所有相关的尺寸
        /// </summary>
        /// <param name="value"></param>
        public void PlowUp(int value)
        {
            // value counts tenths of the current size. Example: value 2 on a width of 200 gives
            // 240; a size larger than the canvas is refused.
            double scanWidth = m_Size.Width + m_Size.Width * value / 10;
            double scanHeight = m_Size.Height + m_Size.Height * value / 10;
            if (scanWidth > m_Canvas.ActualWidth || scanHeight > m_Canvas.ActualHeight)
                return;

            // Resizes frames and displayed size first, then stores the new m_Size and resets each
            // frame's show position; TransformationShowPotion only recomputes show sizes that are
            // still 0x0.
            SetSize(new Size(scanWidth, scanHeight));
            m_Size.Width = scanWidth;
            m_Size.Height = scanHeight;
            double xScale = 0.0;
            double yScale = 0.0;
            GetScale(ref xScale, ref yScale);
            for (int i = 0; i < m_FrameList.Count; i++)
            {
                m_FrameList[i].TransformationShowPotion(m_Pt.X, m_Pt.Y, xScale, yScale, this);
            }
            ReDraw();
        }

        /// <summary>
        /// 减小 所有相关的尺寸
        /// </summary>
        /// <param name="value"></param>
        public void PlowDown(int value)
        {
            // Shrinks by tenths like PlowUp, but refuses sizes below one fiftieth of the canvas.
            // Example: a canvas 1000 wide gives a minimum width of 20.
            double scanWidth = m_Size.Width - m_Size.Width * value / 10;
            double scanHeight = m_Size.Height - m_Size.Height * value / 10;
            // 当缩放到一定尺寸 不能继续缩放 
            if (scanWidth < m_Canvas.ActualWidth / 50 || scanHeight < m_Canvas.ActualHeight / 50)
                return;

            SetSize(new Size(scanWidth, scanHeight));
            m_Size.Width = scanWidth;
            m_Size.Height = scanHeight;
            double xScale = 0.0;
            double yScale = 0.0;
            GetScale(ref xScale, ref yScale);
            for (int i = 0; i < m_FrameList.Count; i++)
            {
                m_FrameList[i].TransformationShowPotion(m_Pt.X, m_Pt.Y, xScale, yScale, this);
            }
            ReDraw();
        }

        /// <summary> 获取点中圆点的坐标
        /// 
        /// </summary>
        public int HitPointsGeometry(Point pt)
        {
            // The click is turned into polar form around the centre (its angle minus the item's
            // angle, its distance truncated to an integer) and handed to
            // Utils.OtherComputeCartesianCoordinate. The result, shifted by the centre and 5 units
            // left, is tested against each handle in order; the first hit's index is returned.
            // With no handles the loop never runs and -1 comes back.
            for (int i = 0, iMax = m_PointGeometry.Count; i < iMax; i++)
            {
                Vector vector = new Point(this.getAngleX(), this.getAngleY()) - pt;
                double radians = Math.Atan2(vector.Y, vector.X);
                double initialAngle = (radians) * (180 / Math.PI);
                Point angleUpperLeft = new Point(this.getAngleX(), this.getAngleY());
                Vector hitPointsVector = pt - angleUpperLeft;
                double absoluteX = Math.Abs(hitPointsVector.X);
                double absoluteY = Math.Abs(hitPointsVector.Y);
                double distance = Math.Sqrt(Math.Pow(absoluteX, 2) + Math.Pow(absoluteY, 2));
                Point newCoordinates = Utils.OtherComputeCartesianCoordinate(initialAngle - this.m_Angle, (int)distance);
                // 赋值 被点赢的图片左上角点
                Point newPoint = new Point(newCoordinates.X + angleUpperLeft.X - 5, newCoordinates.Y + angleUpperLeft.Y);
                if (m_PointGeometry[i].FillContains(newPoint))
                {
                    return i;
                }
            }
            return -1;
        }

        private Point getNewPoint(Point pt)
        {
            return new Point();
        }

        /// <summary>
        /// 按下按钮
        /// </summary>
        public event MouseButtonEventHandler OnMouseButtonDown;

        /// <summary>
        /// 弹起按钮
        /// </summary>
        public event MouseButtonEventHandler OnMouseButtonUp;
        /// <summary>
        /// 移动鼠标
        /// </summary>
        public event MouseEventHandler OnMouseButtonMove;

        /// <summary>
        /// The mouse and key handlers below all forward to the edit helper made in the constructor.
        /// </summary>
        public void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_MapEditem.OnMouseUp(sender, e);
        }

        public void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            m_MapEditem.OnMouseDown(sender, e);
        }


        public void OnMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            m_MapEditem.OnMouseMove(sender, e);
        }




        public void KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            m_MapEditem.KeyDown(sender, e);
        }

        /// <summary>
        /// Uses a new MapEditItem for the canvas passed in, not m_MapEditem.
        /// </summary>
        public void OperatingCanvas(object sender)
        {
            MapCanvas canvas = (MapCanvas)sender;
            MapEditItem mapEdit = new MapEditItem(canvas);
            mapEdit.OperatingCanvas(sender);
        }

        /// <summary>
        /// Returns an empty item on the same canvas; no image, position or size is copied.
        /// </summary>
        public IMouseAction Clone()
        {
            return new MapItemImage(m_Canvas);
        }

        /// <summary>
        /// Builds the record in a separate stream so its total length can be written first. Layout:
        /// type, default flag, optional image, position fractions, displayed size, version, angle,
        /// rotation fractions, extra data, value-image pairs and group index.
        /// </summary>
        public override void SaveData(object sender, System.IO.MemoryStream stream)
        {
            MemoryStream ms = new MemoryStream();

            // A four-byte type from the canvas's show model with a flag bit ORed in; LoadData
            // skips these four bytes.
            int type = (int)m_Canvas.CanvasMapItemManage.GetShowModel(this.GetType());
            type |= 0x08000000;
            byte[] typeBytes = BitConverter.GetBytes(type);
            ms.Write(typeBytes, 0, typeBytes.Length);

            // One byte; when it is true no image bytes are written.
            typeBytes = BitConverter.GetBytes(IsDefaultImage);
            ms.Write(typeBytes, 0, typeBytes.Length);

            // Non-GIF images are read back from the bitmap's StreamSource, so the current frame
            // must hold a BitmapImage built from a stream; GIFs write the stored copy. Both write
            // an 8-byte length first.
            if (!this.IsDefaultImage)
            {
                if (m_GifSourse == null)
                {
                    BitmapImage bitmapImage = (BitmapImage)m_CurrentParseGifFrame.m_Source;
                    Stream stream2 = bitmapImage.StreamSource;
                    typeBytes = BitConverter.GetBytes(stream2.Length);
                    ms.Write(typeBytes, 0, typeBytes.Length);
                    typeBytes = new byte[stream2.Length];
                    stream2.Seek(0, System.IO.SeekOrigin.Begin);
                    stream2.Read(typeBytes, 0, typeBytes.Length);
                    ms.Write(typeBytes, 0, typeBytes.Length);
                }
                else
                {
                    typeBytes = BitConverter.GetBytes(m_GifSourse.LongLength);
                    ms.Write(typeBytes, 0, typeBytes.Length);
                    ms.Write(m_GifSourse, 0, m_GifSourse.Length);
                }
            }

            // The position is stored as a fraction of the background size, Y first and then X, to
            // match the order LoadData reads. For example, Y = 300 on a background 600 high is
            // stored as 0.5. A missing or zero-sized background counts as 1, the same rule
            // SetScalePoint uses to multiply the fractions back.
            double backHeight = m_Canvas.BackImage != null && m_Canvas.BackImage.ActualHeight != 0 ? m_Canvas.BackImage.ActualHeight : 1;
            double backWidth = m_Canvas.BackImage != null && m_Canvas.BackImage.ActualWidth != 0 ? m_Canvas.BackImage.ActualWidth : 1;
            typeBytes = BitConverter.GetBytes(m_Pt.Y / backHeight);
            ms.Write(typeBytes, 0, typeBytes.Length);
            typeBytes = BitConverter.GetBytes(m_Pt.X / backWidth);
            ms.Write(typeBytes, 0, typeBytes.Length);
            // The displayed size comes after the position, height first, which LoadData reads into
            // the source-size fields.
            typeBytes = BitConverter.GetBytes(m_dMaxGifHeight);
            ms.Write(typeBytes, 0, typeBytes.Length);
            typeBytes = BitConverter.GetBytes(m_dMaxGifWidth);
            ms.Write(typeBytes, 0, typeBytes.Length);

            // 多版本 (分配所有 0xffffffff 版本)
            typeBytes = BitConverter.GetBytes((UInt32)12);
            ms.Write(typeBytes, 0, typeBytes.Length);

            // 保存角度
            typeBytes = BitConverter.GetBytes(m_Angle);
            ms.Write(typeBytes, 0, typeBytes.Length);

            // 保存旋转坐标
            typeBytes = BitConverter.GetBytes((m_AnglePoint.Value.X - m_CurrentParseGifFrame.m_dShowLeft) / m_dMaxGifWidth);
            ms.Write(typeBytes, 0, typeBytes.Length);
            typeBytes = BitConverter.GetBytes((m_AnglePoint.Value.Y - m_CurrentParseGifFrame.m_dShowTop) / m_dMaxGifHeight);
            ms.Write(typeBytes, 0, typeBytes.Length);
            // The extra data is written as a 4-byte length plus the bytes; a null array is
            // replaced by an empty one, so the length is 0.
            if (m_extData != null)
            {
                typeBytes = BitConverter.GetBytes(m_extData.Length);
                ms.Write(typeBytes, 0, typeBytes.Length);
            }
            else
            {
                m_extData = new byte[0];
                typeBytes = BitConverter.GetBytes(m_extData.Length);
                ms.Write(typeBytes, 0, typeBytes.Length);
            }
            ms.Write(m_extData, 0, m_extData.Length);

            // 保存value和图片信息
            typeBytes = BitConverter.GetBytes(m_dicValueAndImage.Count);
            // Each pair is written as a 4-byte key, a 4-byte length and the image bytes.
            ms.Write(typeBytes, 0, typeBytes.Length);
            foreach (var item in m_dicValueAndImage)
            {
                typeBytes = BitConverter.GetBytes(item.Key);
                ms.Write(typeBytes, 0, typeBytes.Length);
                typeBytes = BitConverter.GetBytes(item.Value.Length);
                ms.Write(typeBytes, 0, typeBytes.Length);
                ms.Write(item.Value, 0, item.Value.Length);
            }

            //图元组标识
            typeBytes = BitConverter.GetBytes(m_GroupIndex);
            // The group index is the last field of the body.
            ms.Write(typeBytes, 0, typeBytes.Length);

            // The outer stream gets an 8-byte body length followed by the body.
            typeBytes = BitConverter.GetBytes(ms.Length);
            stream.Write(typeBytes, 0, typeBytes.Length);
            stream.Write(ms.ToArray(), 0, ms.ToArray().Length);
        }
        /// <summary>
        /// Bytes given to the last BytesToImage or ResetMapImageItem call.
        /// </summary>
        private byte[] m_ImageBytes;
        /// <summary>
        /// Image bytes keyed by an integer value; created empty in the constructor, filled by
        /// LoadData and replaced by SetValueAndImage.
        /// </summary>
        private Dictionary<int, byte[]> m_dicValueAndImage;
        /// <summary>
        /// 设置值和图片
        /// </summary>
        /// <param name="value"></param>
        public void SetValueAndImage(Dictionary<int, byte[]> value)
        {
            // Keeps the caller's dictionary itself and marks the item changed.
            m_dicValueAndImage = value;
            IsChange = true;
        }
        /// <summary>
        /// 获取和图片
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, byte[]> GetValueAndImage()
        {
            return m_dicValueAndImage;
        }
        /// <summary>
        /// 获取某个值对应的图片
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetValueBytes(int value)
        {
            // Returns null when no image is stored for the value.
            byte[] returnBytes = null;
            m_dicValueAndImage.TryGetValue(value, out returnBytes);
            return returnBytes;
        }
        /// <summary>
        /// Reads a record body written by SaveData, without the outer length. Returns false on a
        /// bad length or when no frame exists to place; the trailing sections are read only when
        /// isVersion is true.
        /// </summary>
        public override Boolean LoadData(byte[] bytes, bool isVersion = false)
        {
            int index = 0;
            // The four-byte type was already used to choose this item class.
            index += 4;
            // 判断是否是默认图片
            IsDefaultImage = BitConverter.ToBoolean(bytes, index);
            index += 1;
            if (!IsDefaultImage)
            {
                // The stored length is checked against the remaining bytes before copying; a
                // negative or too large value fails the load.
                long streamLenth = BitConverter.ToInt64(bytes, index);
                index += 8;
                if (streamLenth < 0 || streamLenth > bytes.Length - index)
                    return false;
                byte[] buff = new byte[streamLenth];
                System.Array.Copy(bytes, index, buff, 0, streamLenth);
                // The first three bytes choose GIF or bitmap decoding, as in BytesToImage.
                string strHeaderString = System.Text.Encoding.ASCII.GetString(buff, 0, 3);
                if (strHeaderString == "GIF")
                {
                    // Gif 
                    m_GifSourse = buff;


                    LoadGif(buff);
                }
                else
                {
                    BitmapImage bitmapImage = null;
                    bitmapImage = BitmapManager.GetSingleObject().GetStreamBitmapIamge(new MemoryStream(buff));
                    m_InitialSize = new Size(bitmapImage.Width, bitmapImage.Height);
                    m_iNumberOfLoops = 1;
                    DrawImage(bitmapImage);
                }
                index += (int)streamLenth;
            }

            double dRatioY = BitConverter.ToDouble(bytes, index);
            // With no frame (a default image on an empty item, or a failed decode) the load stops
            // here.
            if (m_CurrentParseGifFrame == null) return false;
            m_CurrentParseGifFrame.m_dShowTop = dRatioY;
            index += 8;
            double dRatioX = BitConverter.ToDouble(bytes, index);
            m_CurrentParseGifFrame.m_dShowLeft = dRatioX;
            index += 8;
            // The stored displayed size goes into the source-size fields, so ActualWidth and
            // ActualHeight now report it.
            double dHeight = BitConverter.ToDouble(bytes, index);
            m_dImageHeight = dHeight;
            index += 8;
            double dWidth = BitConverter.ToDouble(bytes, index);
            m_dImageWidth = dWidth;
            index += 8;
            // Position and show offsets still hold the stored fractions here; SetScalePoint turns
            // them into canvas coordinates when the version section is read.
            m_Pt = new Point(dRatioX, dRatioY);
            // The delta brings the displayed size to the stored one without keeping proportions.
            // Example: stored width 150 against a displayed 400 gives -250.
            double widthScale = this.ActualWidth - m_dMaxGifWidth;
            double tightScale = this.ActualHeight - m_dMaxGifHeight;
            this.SetSize(widthScale, tightScale, false, false);
            if (isVersion)
            {
                // 获取多的版本信息
                int iVersionType = BitConverter.ToInt32(bytes, index);
                index += 4;
                // A version above 12 skips every trailing section.
                if (iVersionType <= 12)
                {
                    // Version 1 and later scale the fractional position by the background size.
                    if (iVersionType >= 1)
                        SetScalePoint(m_Pt);
                    // 旋转角度
                    if (iVersionType >= 2)
                        this.SetLoadAngle(bytes, ref index);
                    if (iVersionType >= 3)
                    {
                        // Version 3 and later carry extra data with a bounds-checked 4-byte
                        // length.
                        int iLenth = BitConverter.ToInt32(bytes, index);
                        index += 4;
                        if (iLenth < 0 || iLenth > bytes.Length - index)
                            return false;
                        m_extData = new byte[iLenth];
                        System.Array.Copy(bytes, index, m_extData, 0, iLenth);
                        index += iLenth;

                    }
                    if (iVersionType >= 8)
                    {
                        // Version 8 and later carry value-image pairs, each length checked before
                        // the copy.
                        int iDicCount = BitConverter.ToInt32(bytes, index);
                        index += 4;
                        for (int i = 0; i < iDicCount; i++)
                        {
                            int iKey = BitConverter.ToInt32(bytes, index);//获取键
                            index += 4;
                            int iVaule = BitConverter.ToInt32(bytes, index);//获取值
                            index += 4;
                            if (iVaule < 0 || iVaule > bytes.Length - index)
                                return false;
                            byte[] imageBytes = new byte[iVaule];
                            System.Array.Copy(bytes, index, imageBytes, 0, imageBytes.Length);
                            index += iVaule;
                            // Pairs are added to the existing dictionary, and Dictionary.Add
                            // throws on a key already present.
                            m_dicValueAndImage.Add(iKey, imageBytes);
                        }
                    }
                    // Version 10 and later carry the group index.
                    if (iVersionType >= 10)
                    {
                       int iGroupIndex = BitConverter.ToInt32(bytes, index);//获取图标对应的组标识
                        index += 4;
                        this.m_GroupIndex = iGroupIndex;
                    }
                }
            }
            // One redraw shows the restored image, size, position and angle.
            ReDraw();
            return true;
        }

        /// <summary> 设置角度与旋转坐标 对应解决UC中图片本身自带角度导致的鼠标点中图标周围位置为可调节边角点区域
        /// 
        /// </summary>
        public void SetLoadAngle(byte[] bytes, ref int index)
        {
            // Reads 24 bytes: the angle, then the rotation point's X and Y fractions.
            double varAngle = BitConverter.ToDouble(bytes, index);//获取角度
            index = index + 8;
            double varX = BitConverter.ToDouble(bytes, index);//获取旋转X
            index = index + 8;
            double varY = BitConverter.ToDouble(bytes, index);//获取旋转Y
            index = index + 8;
            // Undoes SaveData's fractions using the current displayed size and show position, so
            // it must run after LoadData has restored both. Example: 0.25 * 200 + 100 = 150.
            m_AnglePoint = new Point(varX * m_dMaxGifWidth + m_CurrentParseGifFrame.m_dShowLeft, varY * m_dMaxGifHeight + m_CurrentParseGifFrame.m_dShowTop);
            m_Angle = varAngle;//赋值角度
        }

        // 虚拟方法 声明删除物体操作
        public virtual void DrawDeleteItemMark()
        {
        }

        public override int OffsetYPoint
        {
            get
            {
                return base.OffsetYPoint;
            }
            // Every frame's top becomes m_Pt.Y plus the offset while m_Pt itself stays, so the
            // offset only shifts drawing; with no frames the current frame takes it and must
            // exist.
            set
            {
                base.OffsetYPoint = value;
                int iLen = m_FrameList.Count;
                for (int i = 0; i < iLen; i++)
                {
                    m_FrameList[i].m_dShowTop = m_Pt.Y + value;
                }
                if (iLen == 0)
                {
                    m_CurrentParseGifFrame.m_dShowTop = m_Pt.Y + value;
                }
                this.ReDraw();
            }
        }
        /// <summary>
        /// Per-frame data. m_dOriginalLeft/Top are offsets inside the GIF screen, m_dShow* are the
        /// item position and drawn size, m_iDelayTime is in milliseconds, and m_iDisposalMethod is
        /// the GIF disposal value.
        /// </summary>
        public class FrameInfo
        {
            // 当前帧数
            internal int m_iIndex;
            // 停留时间（毫秒）
            internal int m_iDelayTime;
            // 上一帧
            internal int m_iDisposalMethod;
            // 相對于图片左边偏移
            internal double m_dOriginalLeft;
            // 相對于图片顶边偏移
            internal double m_dOriginalTop;
            // 区域宽
            public double m_dOriginalWidth;
            // 区域高
            internal double m_dOriginalHeight;
            public double m_Angle = 0.0;
            // Gif帧左边坐标
            public double m_dShowLeft;
            // Gif帧顶边坐标
            public double m_dShowTop;
            // Gif帧区域Width
            public double m_dShowWidth;
            // Gif帧区域Height
            public double m_dShowHeight;
            // Gif帧图像
            public ImageSource m_Source;
            // 定位图形
            public System.Windows.Shapes.Rectangle ragle;
            /// <summary>   坐标变换
            /// 
            /// </summary>
            /// <param name="dOffSetX"></param> X偏差
            /// <param name="dOffSetY"></param> Y偏差
            /// <param name="dZoomX"></param> 横坐标比例
            /// <param name="dZoomY"></param> 纵坐标比例
            public void TransformationShowPotion(double dOffSetX, double dOffSetY, double dZoomX, double dZoomY, MapItemImage itemImage)
            {
                // Show size comes from original size times the zoom only while both are zero, so
                // later calls keep sizes that SetSize changed. Example: zoom 0.5 on 400x300 gives
                // 200x150.
                if (m_dShowWidth == 0 && m_dShowHeight == 0)
                {
                    m_dShowWidth = dZoomX * m_dOriginalWidth;
                    m_dShowHeight = dZoomY * m_dOriginalHeight;
                }
                // Only the default branches exist, so the show position always becomes the given
                // offsets whatever the alignment.
                switch (itemImage.hAliment)
                {
                    default: m_dShowLeft = dOffSetX; break;
                }
                switch (itemImage.vAliment)
                {
                    default: m_dShowTop = dOffSetY; break;
                }
            }
            public double m_Transparency = 100;
        }
    }
}
