/*
 * Keeps a background image or colored rectangle on a MapCanvas, together with a list of
 * MapCustomizeCell children drawn over it and an optional DefaultCell used when IsDigitalType is
 * set. Data values, keys and binding names set on the base are passed on to the children, or to
 * DefaultCell when there are none. Moving or resizing the base shifts and rescales the children by
 * the same change. ReDraw paints the background and, for an editable or grouped digital base in
 * edit-item mode, rebuilds a placeholder text child. SaveData writes the base as an
 * Int64-length-prefixed record, and LoadData parses the record body back in the same field order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Automation;
namespace WelneTro.MapCtrl
{
    public class MapCustomizeBaseCell : MapItemImage, IMouseAction
    {
        /// <summary>
        /// Every assignment in this class sets it to this, so BackMapImage normally returns the
        /// base itself. SaveData reads the image source through it, so it must be set before
        /// saving.
        /// </summary>
        MapItemImage m_BackMapImage;
        /// <summary>
        /// Children drawn over the base. Each one is also added to m_Canvas.Children, and
        /// ClearMapCustomizeCell, DeleteCell and RemoveThis take them off the canvas again.
        /// </summary>
        List<MapCustomizeCell> m_CustomizeCell;
        /// <summary>
        /// Horizontal offset where appended cells begin. AddDynamicMapImage, AddTextMap and the
        /// edit-mode placeholder box in ReDraw all add it, and it is saved and loaded with the
        /// record.
        /// </summary>
        double m_StartLeft;
        double m_StartTop;
        /// <summary>
        /// Last position seen by SetPoint. The difference between it and the new position is how
        /// far every child is moved, so it must follow the base's position or children drift. It is
        /// also the origin of the boxes drawn by DrawTextRect and ReDraw.
        /// </summary>
        Point m_StarePoint;
        /// <summary>
        /// Size at the previous resize pass of ReDraw. ReDraw subtracts it from m_Size to get how
        /// far the base grew and then overwrites it, so each growth reaches the children once.
        /// </summary>
        Size m_BaseOldSize;
        /// <summary>
        /// Size.Empty means no former size. SaveData writes a flag for that case, and LoadData
        /// restores the size only from version 5 records, or derives it from the loaded size for
        /// records without a version.
        /// </summary>
        Size m_CellFormerSize = Size.Empty;
        /// <summary>
        /// Only creates the empty child list. Background size, image and DefaultCell are set later
        /// by CreateBack, CreateToolBack, SetBackImage or LoadData.
        /// </summary>
        public MapCustomizeBaseCell(MapCanvas mapCanvas)
            : base(mapCanvas)
        {
            m_Canvas = mapCanvas;
            m_CustomizeCell = new List<MapCustomizeCell>();
        }

        public Size CellFormerSize
        {
            get { return m_CellFormerSize; }
        }

        public double StartLeft
        {
            get { return m_StartLeft; }
            set { m_StartLeft = value; }
        }

        public double StartTop
        {
            get { return m_StartTop; }
            set { m_StartTop = value; }
        }

        /// <summary>
        /// 设置指定的数据源
        /// </summary>
        /// <param name="data"></param>
        public override void SetObject(string data)
        {
            List<MapCustomizeCell> cell = this.CustomizeCellList;
            // Children take priority. DefaultCell gets the data only when the list is empty and
            // IsDigitalType is set; otherwise the value is dropped.
            if (cell != null && cell.Count > 0)
            {
                foreach (MapCustomizeCell mci in cell)
                {
                    mci.SetObject(data);
                }
            }
            else
            {
                if (this.IsDigitalType && DefaultCell != null)
                {

                    DefaultCell.SetObject(data);
                }
            }
        }

        public override string Key
        {
            get
            {
                return base.Key;
            }
            set
            {
                // The binding link is renamed from the current key to the new one before base.Key
                // changes, because ChanageBindingLink gets the old key through this.Key.
                if (value != null && Key != null && value != null)
                {
                    m_Canvas.ChanageBindingLink(this.Key, value, this);
                }
                foreach (MapCustomizeCell mci in m_CustomizeCell)
                {
                    {
                        // Children whose key is the literal "0;0;0;0" keep their key and binding.
                        // All other children follow the base's new key and are redrawn.
                        if (mci.Key != "0;0;0;0")
                        {
                            if (this.Key != null && value != null)
                            {
                                m_Canvas.ChanageBindingLink(mci.Key, value, mci);
                            }
                            mci.Key = value;
                            mci.ReDraw();
                        }
                    }
                }
                // The base key is stored last, so the loop above still reads the old key through
                // this.Key.
                base.Key = value;
                ReDraw();
            }
        }

        /// <summary>
        /// Decides whether SetObject falls back to DefaultCell, whether ReDraw builds the
        /// placeholder text cell, whether ReDraw rescales children (digital bases are skipped) and
        /// whether SaveData nests DefaultCell's record.
        /// </summary>
        public bool IsDigitalType
        {
            get;
            set;
        }

        /// <summary>
        /// The setter swaps the list without touching the canvas, so cells in the old list stay in
        /// m_Canvas.Children.
        /// </summary>
        public List<MapCustomizeCell> CustomizeCellList
        {
            get
            {
                return m_CustomizeCell;
            }
            set
            {
                m_CustomizeCell = value;
            }
        }


        /// <summary>
        /// Starts a fresh FrameInfo, so any earlier frame state is replaced. The frame and the
        /// canvas are both sized to width by height, and the base is put on the canvas.
        /// </summary>
        public void CreateToolBack(double width, double height)
        {
            m_BackMapImage = this;
            m_CurrentParseGifFrame = new FrameInfo();
            m_Canvas.Height = m_CurrentParseGifFrame.m_dOriginalHeight = this.m_CurrentParseGifFrame.m_dShowHeight = height; 
            m_Canvas.Width = m_CurrentParseGifFrame.m_dOriginalWidth = this.m_CurrentParseGifFrame.m_dShowWidth = width; 
            m_Canvas.Children.Add(this);
            ReDraw();
        }
        /// <summary>
        /// Same sizing as CreateToolBack, but it leaves the canvas size and children alone.
        /// LoadData uses it for bases stored with a color instead of an image.
        /// </summary>
        public void CreateBack(double width, double height)
        {
            m_BackMapImage = this;
            m_CurrentParseGifFrame = new FrameInfo();
           
            m_CurrentParseGifFrame.m_dOriginalHeight = this.m_CurrentParseGifFrame.m_dShowHeight = height;
            m_CurrentParseGifFrame.m_dOriginalWidth = this.m_CurrentParseGifFrame.m_dShowWidth = width;
            ReDraw();
        }

        /// <summary>
        /// Created only by the three-argument CreateToolBack with isDigitalType true and by
        /// LoadData for digital records. It is null otherwise, which is why callers check it.
        /// </summary>
        public MapCustomizeCell DefaultCell { get;private set; }

        /// <summary>
        /// Takes height before width, the reverse of the two-argument overload it forwards to.
        /// </summary>
        public void CreateToolBack(double height, double width, bool isDigitalType)
        {
            CreateToolBack(width, height);
            if (isDigitalType)
            {

                this.DefaultCell = new MapCustomizeCell(m_Canvas);
                // Gets its own empty FrameInfo so it has frame state before any data is set on it.
                this.DefaultCell.m_CurrentParseGifFrame = new FrameInfo();
                DefaultCell.Parent = this;

            }
        }


        public MapItemImage BackMapImage
        {
            get
            {
                return m_BackMapImage;
            }
            set
            {
                m_BackMapImage = value;
            }
        }

        /// <summary>
        /// The base itself is the visual placed on the canvas.
        /// </summary>
        public override Visual GetShowObject()
        {
            return this;
        }

        /// <summary>
        /// Transparent turns off the background rectangle in ReDraw. The color is also what
        /// SaveData stores for bases without an image.
        /// </summary>
        public void SetBackGroundColor(Color color)
        {
            m_BackGround = color;
            ReDraw();
        }
        public Color GetBackGroundColor()
        {
            return m_BackGround;
        }

        public MapItemImage SetBackImage(string uri)
        {
            // A null or empty uri returns null and changes nothing. After loading, the canvas is
            // resized to the image's displayed size.
            if (uri == null || uri == "") { return null; }
            this.m_BackMapImage = this;
            m_Canvas.Children.Add(m_BackMapImage);
            m_BackMapImage.LoadImage(uri);
            ReDraw();
            m_Canvas.Width = m_BackMapImage.m_CurrentParseGifFrame.m_dShowWidth;
            m_Canvas.Height = m_BackMapImage.m_CurrentParseGifFrame.m_dShowHeight;
            return m_BackMapImage;
        }

        public MapItemImage SetBackImage(BitmapImage sourse)
        {
            // OnLoad makes WPF decode the whole image into memory at load time. Unlike the uri
            // overload, this one leaves the canvas size unchanged.
            sourse.CacheOption = BitmapCacheOption.OnLoad;
            this.m_BackMapImage = this;
            m_Canvas.Children.Add(GetShowObject());
            DrawImage(sourse);
            ReDraw();
            return m_BackMapImage;
        }

        public MapCustomizeCell AddCustomizeCell(string uri)
        {

            // No offset is applied here, unlike AddTextMap and AddDynamicMapImage, which place new
            // cells after the existing ones.
            MapCustomizeCell cell = new MapCustomizeCell(m_Canvas); cell.Parent = this;
            cell.LoadImage(uri);
            m_Canvas.Children.Add(cell);
            m_CustomizeCell.Add(cell);
            ReDraw();
            return cell;
        }

        public void ChangeBindingMapCustomize(string data)
        {

            // Unlike SetObject, there is no DefaultCell fallback, so with no children this does
            // nothing.
            foreach (MapCustomizeCell mci in m_CustomizeCell)
            {
                mci.SetObject(data);
            }
        }

        public void ClearMapCustomizeCell()
        {
            // DicUiClassMapItem entries are left as they are. DeleteCell is the path that also
            // removes a cell from that dictionary.
            foreach (MapCustomizeCell mci in m_CustomizeCell)
            {
                m_Canvas.Children.Remove(mci);
            }
            m_CustomizeCell.Clear();
        }

        public void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseDown(sender, e);
        }

        internal Point StarePoint
        {
            get
            {
                return m_StarePoint;
            }
            set
            {
                m_StarePoint = value;
            }
        }

        internal Size BaseOldSize
        {
            get
            {
                return m_BaseOldSize;
            }
            set
            {
                m_BaseOldSize = value;
            }
        }
        /// <summary>
        /// 设置编辑状态的绑定点位置。
        /// </summary>
        public void DrawTextRect()
        {
            GetPoint();
            using (DrawingContext dc = this.RenderOpen())
            {
                // Draws only an invisible box (alpha 0, transparent pen) at m_StarePoint that
                // spans the children. Its width is the sum of their widths and its height is the
                // first child's height, or 0 with no children. For example, children 40 and 60
                // wide with a first height of 20 give a 100 by 20 box. It reopens this element's
                // drawing, so it replaces what ReDraw drew.
                double width = 0;
                double height = 0;
                foreach (var item in m_CustomizeCell)
                {
                    width += item.m_dMaxGifWidth;
                }
                if (m_CustomizeCell != null && m_CustomizeCell.Count > 0)
                {
                    height = m_CustomizeCell[0].m_dMaxGifHeight;
                }

                dc.DrawRectangle(new SolidColorBrush(new Color() { A = 0, B = 0, G = 0, R = 0 }), new Pen(Brushes.Transparent, 1), new Rect(m_StarePoint, new Size(width, height)));
            }
        }

        public override void ReDraw()
        {
            GetPoint();
            using (DrawingContext dc = this.RenderOpen())
            {
                // The pen uses the background color at width 5, and WPF centers strokes on the
                // edge. The painted area therefore reaches 2.5 units past the frame on each side.
                if (m_BackGround != Colors.Transparent)
                {
                    dc.DrawRectangle(new SolidColorBrush(m_BackGround), new Pen(new SolidColorBrush(m_BackGround), 5), new Rect(m_CurrentParseGifFrame.m_dShowLeft, m_CurrentParseGifFrame.m_dShowTop, m_CurrentParseGifFrame.m_dShowWidth, m_CurrentParseGifFrame.m_dShowHeight));
                }
                DrawImage(dc);

                // For an editable or grouped digital base in EditItemModel, every child is removed
                // and one text cell reading "值" is added at StartLeft, StartTop. After such a
                // redraw the child list holds only that cell. A half-transparent black box (alpha
                // 100) sized to that cell is then drawn at StarePoint shifted by StartLeft and
                // StartTop.
                if (IsCanEdit || GroupIndex != -1)
                {
                    if (IsDigitalType&&m_Canvas.Model == ShowModel.EditItemModel)
                    {
                        ClearMapCustomizeCell();

                       var  textCell = AddTextMap("值");

                       Point p = this.StarePoint;
                        Point showPoint = new Point(p.X+StartLeft, this.StarePoint.Y+StartTop);
                        dc.DrawRectangle(new SolidColorBrush(new Color() { A = 100, B = 0, G = 0, R = 0 }), new Pen(Brushes.Black, 1), new Rect(showPoint, new Size(textCell.m_dMaxGifWidth, textCell.m_dMaxGifHeight)));

                    }
                }
                DrawUnboundItem(dc);
                dc.Close();
            }
            // Children are rescaled only while the canvas has a selected item, for non-digital
            // bases and outside GifEditModel. xoffset and yoffset are how far m_Size grew since
            // the last pass. m_BaseOldSize is then updated so the next pass starts from here.
            if (m_Canvas.SelectItem!=null&&!this.IsDigitalType&&m_Canvas.Model!= ShowModel.GifEditModel)
            {
                double xoffset = 0;
                double yoffset = 0;
                xoffset = m_Size.Width - m_BaseOldSize.Width;
                yoffset = m_Size.Height - m_BaseOldSize.Height;
                m_BaseOldSize = m_Size;
                foreach (MapCustomizeCell item in m_CustomizeCell)
                {
                    // Each child's size change is (parent m_dMaxGifWidth minus parent ActualWidth)
                    // times the child's share of the parent width, plus the child's ActualWidth
                    // minus its m_dMaxGifWidth. It is passed as a change, as LoadData does with
                    // SetSize(width - this.Width, ...). Example: parent ActualWidth 200 and
                    // m_dMaxGifWidth 260, child at 50 for both gives a share of 0.25 and a change
                    // of 15. A zero parent ActualWidth gives Infinity or NaN rather than throwing.
                    double xs = item.ActualWidth/this.ActualWidth;
                    double ys = item.ActualHeight / this.ActualHeight;
                    double w = item.ActualWidth + (m_dMaxGifWidth - ActualWidth) * xs;
                    double h = item.ActualHeight + (m_dMaxGifHeight - ActualHeight) * ys;
                    w = w - item.m_dMaxGifWidth;
                    h = h - item.m_dMaxGifHeight;

                    double itemoffsetx = item.m_CurrentParseGifFrame.m_dShowLeft;
                    double itemoffsety= item.m_CurrentParseGifFrame.m_dShowTop;
                    itemoffsetx -= this.m_CurrentParseGifFrame.m_dShowLeft;
                    itemoffsety-= this.m_CurrentParseGifFrame.m_dShowTop;
                    // The child's new position is its current left and top plus the parent's
                    // growth times its ParentPointScale. For example, a growth of 40 with a scale
                    // of 0.5 moves it 20 to the right.
                    Point xx = new Point((xoffset*item.ParentPointScale.X) + item.m_CurrentParseGifFrame.m_dShowLeft, (yoffset*item.ParentPointScale.Y) + item.m_CurrentParseGifFrame.m_dShowTop);
                    item.SetSize(w, h, false,false);
                    item.SetPoint(xx,true);
                    item.ReDraw();
                }
            }
           
        }


        public override void SetSize(Size size, bool bReDraw = false)
        {
            // The base is resized first. Each child then gets a change of (m_dMaxGifWidth -
            // ActualWidth) times its share of the parent's ActualWidth, because the child's own
            // ActualWidth cancels out. Example: parent ActualWidth 100 with m_dMaxGifWidth 150 and
            // a child 20 wide give a share of 0.2 and a change of 10. Positions are not moved
            // here, and the base redraws only when bReDraw is true.
            base.SetSize(size, bReDraw);

            foreach (MapCustomizeCell item in m_CustomizeCell)
            {
                double xs = item.ActualWidth / this.ActualWidth;
                double ys = item.ActualHeight / this.ActualHeight;
                double w = item.ActualWidth + (m_dMaxGifWidth - ActualWidth) * xs;
                double h = item.ActualHeight + (m_dMaxGifHeight - ActualHeight) * ys;
                w = w - item.ActualWidth;
                h = h - item.ActualHeight;

                double itemoffsetx = item.m_CurrentParseGifFrame.m_dShowLeft;
                double itemoffsety = item.m_CurrentParseGifFrame.m_dShowTop;
                itemoffsetx -= this.m_CurrentParseGifFrame.m_dShowLeft;
                itemoffsety -= this.m_CurrentParseGifFrame.m_dShowTop;
                item.SetSize(w, h, false,true);
            }
            if (bReDraw)
            {
                ReDraw();
            }
        }


        public override void SetPoint(Point pt, bool bReDraw = false)
        {
            m_Pt = pt;
            // Every GIF frame gets the new left and top. With no frames, only the current frame is
            // moved.
            int frameCount = m_FrameList.Count;
            for (int i = 0; i < frameCount; ++i)
            {
                m_FrameList[i].m_dShowLeft = m_Pt.X;
                m_FrameList[i].m_dShowTop = m_Pt.Y;
            }

            if (frameCount == 0)
            {
                m_CurrentParseGifFrame.m_dShowLeft = pt.X;
                m_CurrentParseGifFrame.m_dShowTop = pt.Y;
            }

            // Children move by the difference between GetPoint() and m_StarePoint, and
            // m_StarePoint is then reset so the next call moves them only by the new change.
            // Example: from (10,10) to a GetPoint() of (30,15) shifts every child by (20,5).
            Vector offseVector = this.GetPoint() - m_StarePoint;
            m_StarePoint = GetPoint();
            foreach (MapCustomizeCell item in m_CustomizeCell)
            {
                Point pp = new Point(offseVector.X + item.m_CurrentParseGifFrame.m_dShowLeft, offseVector.Y + item.m_CurrentParseGifFrame.m_dShowTop);
                item.SetPoint(pp, true);

            }
            // Redraws whatever bReDraw says.
            ReDraw();
        }



        public List<GraphicItem> RemoveThis()
        {
            List<GraphicItem> list = new List<GraphicItem>();
            // Works on m_Canvas.HitItem, which is taken off the canvas first. If it is null, this
            // base stands in only for the key lookup and stays on the canvas.
            m_Canvas.Children.Remove(m_Canvas.HitItem);
            if (m_Canvas.HitItem == null)
            {
                m_Canvas.HitItem = this;
            }
            if (m_Canvas.HitItem.Key != null && m_Canvas.DicUiClassMapItem.ContainsKey(m_Canvas.HitItem.Key))
            {
                m_Canvas.DicUiClassMapItem.Remove(m_Canvas.HitItem.Key);
                // A deletion record is built only for an IndexID other than -1. It carries this
                // base's IndexID and fields parsed from the hit item's key.
                if (this.IndexID != -1)
                {
                    GraphicItem gg = new GraphicItem();
                    gg.IndexID = this.IndexID;
                    gg.GetStringToStruct(m_Canvas.HitItem.Key);
                    list.Add(gg);
                }
            }
            // Children are taken off the canvas and their keys dropped from DicUiClassMapItem, but
            // the child list itself keeps them.
            foreach (MapCustomizeCell item in m_CustomizeCell)
            {
                m_Canvas.Children.Remove(item);
                if (item.IndexID != -1)
                {
                    GraphicItem gg = new GraphicItem();
                    gg.IndexID = item.IndexID;
                    gg.GetStringToStruct(item.Key);
                    list.Add(gg);
                }
                if (item.Key != null && m_Canvas.DicUiClassMapItem.ContainsKey(item.Key))
                {
                    m_Canvas.DicUiClassMapItem.Remove(item.Key);
                }

            }



            return list;
        }

        public void KeyDown(object sender, KeyEventArgs e)
        {

            // Delete hands each record returned by RemoveThis to m_Canvas.AddDeleteItem. Other
            // keys are ignored.
            if (e.Key == System.Windows.Input.Key.Delete)
            {
                List<GraphicItem> list = RemoveThis();
                foreach (GraphicItem info in list)
                {
                    m_Canvas.AddDeleteItem(info);
                }
            }

        }

        public void OperatingCanvas(object sender)
        {
            // sender must be a MapCanvas. Every MapCustomizeBaseCell on it becomes editable, and
            // every other child is cast to MapItem and made read-only, so a child of another type
            // throws InvalidCastException.
            for (int i = 0; ((MapCanvas)sender).Children.Count > i; ++i)
            {
                if (((MapCanvas)sender).Children[i] is MapCustomizeBaseCell)
                {
                    ((MapItemImage)((MapCanvas)sender).Children[i]).IsCanEdit = true;
                }
                else
                {
                    ((MapItem)((MapCanvas)sender).Children[i]).IsCanEdit = false;
                }

            }
        }
        public virtual IMouseAction Clone()
        {
            // Returns a new empty base on the same canvas. No size, image, children or keys are
            // copied.
            return new MapCustomizeBaseCell(m_Canvas);
        }


        public override void SaveData(object sender, MemoryStream stream)
        {
            // Fields are collected in ms. The stream then gets the Int64 body length followed by
            // the body, and LoadData parses only the body, starting at the flag.
            MemoryStream ms = new MemoryStream();
            // Bit 27 (0x08000000) is ORed into the show model value for this type.
            const int MapBaseCellFlag = 0x01 << 27;
            int mapbasecellflag = (int)m_Canvas.CanvasMapItemManage.GetShowModel(this.GetType()) | MapBaseCellFlag;
            byte[] byteFlag = BitConverter.GetBytes(mapbasecellflag);
            ms.Write(byteFlag, 0, byteFlag.Length);
            // Writes the initial size when one is known, otherwise the current displayed size.
            if (m_InitialSize == Size.Empty)
            {
                byteFlag = BitConverter.GetBytes(m_CurrentParseGifFrame.m_dShowWidth);
                ms.Write(byteFlag, 0, byteFlag.Length);
                byteFlag = BitConverter.GetBytes(m_CurrentParseGifFrame.m_dShowHeight);
                ms.Write(byteFlag, 0, byteFlag.Length);
            }
            else
            {
                byteFlag = BitConverter.GetBytes(m_InitialSize.Width);
                ms.Write(byteFlag, 0, byteFlag.Length);
                byteFlag = BitConverter.GetBytes(m_InitialSize.Height);
                ms.Write(byteFlag, 0, byteFlag.Length);
            }

            // Position is stored as a fraction of the canvas background's ActualWidth and
            // ActualHeight. For example, X 150 on a 600-wide background is stored as 0.25. A zero
            // dimension is replaced by 1, so the raw coordinate is stored instead.
            double canvasWidth = m_Canvas.BackImage.ActualWidth;
            double canvasHeigth = m_Canvas.BackImage.ActualHeight;
            if (canvasWidth == 0.0f)
            {
                canvasWidth = 1.0f;
            }
            if (canvasHeigth == 0.0f)
            {
                canvasHeigth = 1.0f;
            }
            byteFlag = BitConverter.GetBytes(m_Pt.X / canvasWidth);
            ms.Write(byteFlag, 0, byteFlag.Length);
            byteFlag = BitConverter.GetBytes(m_Pt.Y / canvasHeigth);
            ms.Write(byteFlag, 0, byteFlag.Length);

            // Image layout: an Int64 byte count, max width and height as doubles, then the image
            // bytes.
            if (this.BackMapImage.m_CurrentParseGifFrame.m_Source != null)
            {
                BitmapImage imageSource = this.BackMapImage.m_CurrentParseGifFrame.m_Source as BitmapImage;

                MemoryStream ms1 = null;
                // Image bytes come from the file behind UriSource, else from StreamSource when it
                // is a MemoryStream, else from m_GifSourse for sources that are not a BitmapImage.
                // If none is found, an empty stream gives a count of 0.
                if (imageSource != null)
                {
                    if (imageSource.UriSource != null)
                    {
                        byte[] imagebytes1 = File.ReadAllBytes(imageSource.UriSource.LocalPath);
                        if (imagebytes1 != null)
                        {
                            ms1 = new MemoryStream(imagebytes1);
                        }
                    }
                    else
                    {
                        ms1 = imageSource.StreamSource as MemoryStream;
                    }
                }
                else
                {
                    ms1 = new MemoryStream(m_GifSourse);
                }
                if (ms1 == null)
                {
                    ms1 = new MemoryStream();
                }
                long imagelong = ms1.Length;
                byteFlag = BitConverter.GetBytes(imagelong);
                ms.Write(byteFlag, 0, byteFlag.Length);
                byteFlag = BitConverter.GetBytes(m_dMaxGifWidth);
                ms.Write(byteFlag, 0, byteFlag.Length);
                byteFlag = BitConverter.GetBytes(m_dMaxGifHeight);
                ms.Write(byteFlag, 0, byteFlag.Length);
                byteFlag = new byte[imagelong];
                ms1.Seek(0, SeekOrigin.Begin);
                ms1.Read(byteFlag, 0, byteFlag.Length);
                ms.Write(byteFlag, 0, byteFlag.Length);

            }
            else
            {
                // Color-only layout: Int64 0, then Int32 -1 as the marker LoadData tests, max
                // width and height, and the background color as R, G, B, A bytes.
                MemoryStream ms1 = new MemoryStream();
                byteFlag = BitConverter.GetBytes(-1);
                ms1.Write(byteFlag, 0, byteFlag.Length);
                byteFlag = BitConverter.GetBytes(m_dMaxGifWidth);
                ms1.Write(byteFlag, 0, byteFlag.Length);
                byteFlag = BitConverter.GetBytes(m_dMaxGifHeight);
                ms1.Write(byteFlag, 0, byteFlag.Length);
                byteFlag = new byte[4];
                Color co = GetBackGroundColor();
                byteFlag[0] = co.R;
                byteFlag[1] = co.G;
                byteFlag[2] = co.B;
                byteFlag[3] = co.A;
                ms1.Write(byteFlag, 0, byteFlag.Length);
                byteFlag = BitConverter.GetBytes((long)0);
                ms.Write(byteFlag, 0, byteFlag.Length);
                ms.Write(ms1.ToArray(), 0, (int)ms1.Length);
            }

            // One byte holds IsDigitalType. A digital base then nests DefaultCell's whole record.
            byteFlag = BitConverter.GetBytes(this.IsDigitalType);
            ms.Write(byteFlag, 0, byteFlag.Length);
            if (IsDigitalType)
            {
                MemoryStream ms1 = new MemoryStream();
                DefaultCell.SaveData(sender, ms1);
                ms.Write(ms1.ToArray(), 0, (int)ms1.Length);
            }
            byteFlag = BitConverter.GetBytes(this.m_StartLeft);
            ms.Write(byteFlag, 0, byteFlag.Length);
            byteFlag = BitConverter.GetBytes(this.m_StartTop);
            ms.Write(byteFlag, 0, byteFlag.Length);

            // The description is an Int32 byte count plus bytes in Encoding.Default, so the bytes
            // depend on the platform's default encoding. The Int32 12 that follows is what
            // LoadData reads as the version.
            byte[] description = Encoding.Default.GetBytes(m_Description);
            byteFlag = BitConverter.GetBytes(description.Length);
            ms.Write(byteFlag, 0, byteFlag.Length);
            ms.Write(description, 0, description.Length);
            byteFlag = BitConverter.GetBytes(12);
            ms.Write(byteFlag, 0, byteFlag.Length);

            // A null m_extData is replaced on the field itself by an empty array, then written as
            // a length-prefixed block.
            if (this.m_extData != null)
            {
                byteFlag = BitConverter.GetBytes(this.m_extData.Length);
                ms.Write(byteFlag, 0, byteFlag.Length);
            }
            else
            {
                this.m_extData = new byte[0];
                byteFlag = BitConverter.GetBytes(this.m_extData.Length);
                ms.Write(byteFlag, 0, byteFlag.Length);

            }
            ms.Write(m_extData, 0, m_extData.Length);
            // The flag is true when there is no former size. Otherwise Height is written before
            // Width, the order LoadData reads them back.
            byteFlag = BitConverter.GetBytes(m_CellFormerSize == Size.Empty);
            ms.Write(byteFlag, 0, byteFlag.Length);
            if (m_CellFormerSize != Size.Empty)
            {
                byteFlag = BitConverter.GetBytes(m_CellFormerSize.Height);
                ms.Write(byteFlag, 0, byteFlag.Length);
                byteFlag = BitConverter.GetBytes(m_CellFormerSize.Width);
                ms.Write(byteFlag, 0, byteFlag.Length);
            }
            // The group index closes the record. LoadData reads it only for version 10 and above.
            byteFlag = BitConverter.GetBytes(m_GroupIndex);
            ms.Write(byteFlag, 0, byteFlag.Length);


            stream.Write(BitConverter.GetBytes(ms.Length), 0, BitConverter.GetBytes(ms.Length).Length);
            stream.Write(ms.ToArray(), 0, ms.ToArray().Length);
        }
        public void DeleteCell(MapCustomizeCell cell)
        {
            // Removes the cell from the list, the canvas and the value lists in DicUiClassMapItem,
            // and drops any key whose list ends up empty.
            this.m_CustomizeCell.Remove(cell);
            this.m_Canvas.Children.Remove(cell);
            for (int i = 0; i < m_Canvas.DicUiClassMapItem.Keys.Count; ++i)
            {
                for (int j = 0; j < m_Canvas.DicUiClassMapItem[m_Canvas.DicUiClassMapItem.Keys.ToArray()[i]].Count; ++j)
                {
                    m_Canvas.DicUiClassMapItem[m_Canvas.DicUiClassMapItem.Keys.ToArray()[i]].Remove(cell);

                }
                if (m_Canvas.DicUiClassMapItem[m_Canvas.DicUiClassMapItem.Keys.ToArray()[i]].Count == 0)
                {
                    m_Canvas.DicUiClassMapItem.Remove(m_Canvas.DicUiClassMapItem.Keys.ToArray()[i]);
                }
            }
        }

        public virtual void SetBingding(string keyString, string propertyName)
        {
            // DefaultCell gets the binding under CustomizeAnimationMotoionData. Setting Key then
            // relinks the base and its children. Each child with DicStintProdp gets one binding
            // per entry, using that entry's key as the property kind.
            if (this.DefaultCell != null)
            {
                this.DefaultCell.AddBindingData(keyString, propertyName, BindingPropertyEnum.CustomizeAnimationMotoionData);
            }
            this.Key = keyString;
            foreach (MapCustomizeCell item in this.m_CustomizeCell)
            {
                if (item.DicStintProdp != null)
                {
                    foreach (var info in item.DicStintProdp)
                    {
                        item.AddBindingData(keyString, propertyName, info.Key);
                    }
                }
            }
        }

        public virtual void SetBingdingProName(string propertyName)
        {
            // A null name changes nothing. Otherwise the base, DefaultCell and every child are
            // marked changed and given the new property name.
            if (propertyName != null)
            {
                IsChange = true;
                if (this.DefaultCell != null)
                {
                    this.DefaultCell.SetBingdingPropertyName(propertyName);
                    this.DefaultCell.IsChange = true;
                }
                foreach (MapCustomizeCell item in this.m_CustomizeCell)
                {
                    item.IsChange = true;
                    item.SetBingdingPropertyName(propertyName);
                }
            }
           

        }



               

        public override bool LoadData(byte[] bytes, bool isVersion = false)
        {


            // offset counts 4-byte units (offset * index), while posoffset later counts bytes.
            // Starting at offset 1 skips the Int32 flag, so width is read at byte 4, height at 12,
            // x at 20, y at 28 and the image length at 36.
            int offset = 0;
            int index = 4;

            offset += 1;
            double oldWidth = BitConverter.ToDouble(bytes, offset * index);
            offset += 2;
            double oldHeight = BitConverter.ToDouble(bytes, offset * index);
            offset += 2;
            m_InitialSize = new Size(oldWidth, oldHeight);

            double x = BitConverter.ToDouble(bytes, offset * index);
            offset += 2;
            double y = BitConverter.ToDouble(bytes, offset * index);
            offset += 2;
            long imagelong = BitConverter.ToInt64(bytes, offset * index);
            offset += 2;
            // Reads an Int32 at byte 44. SaveData writes -1 there only for a color-only base. For
            // an image base these are the first four bytes of the max width, which is then read
            // again as a double from the same byte.
            int imagesource = BitConverter.ToInt32(bytes, offset * index);
            double width = 0;
            double height = 0;
            if (imagesource != -1)
            {
                width = BitConverter.ToDouble(bytes, offset * index);
                offset += 2;
                height = BitConverter.ToDouble(bytes, offset * index);
                offset += 2;
                // Image bytes start at byte 60 and go to BytesToImage. SetSize receives the change
                // from the current Width and Height.
                byte[] imagebytes = new byte[imagelong];
                Array.Copy(bytes, offset * index, imagebytes, 0, imagelong);
                BytesToImage(imagebytes);
                this.BackMapImage = this;
                SetSize(width - this.Width, height - this.Height, false, false);
                m_dMaxGifHeight = height;
                m_dMaxGifWidth = width;
            }
            else
            {
                // Steps past the -1 marker: width is at 48, height at 56 and color at 64. The
                // final offset += 1 leaves offset at 17, byte 68, where IsDigitalType sits because
                // imagelong is 0 in this branch.
                offset += 1;
                width = m_dImageWidth = BitConverter.ToDouble(bytes, offset * index);
                offset += 2;
                height = m_dImageHeight = BitConverter.ToDouble(bytes, offset * index);
                offset += 2;
                CreateBack(width, height);
                byte[] imagebyte = new byte[4];
                Array.Copy(bytes, offset * index, imagebyte, 0, imagebyte.Length);
                Color color = new Color();
                color.R = imagebyte[0];
                color.G = imagebyte[1];
                color.B = imagebyte[2];
                color.A = imagebyte[3];
                SetBackGroundColor(color);
                m_dMaxGifHeight = height;
                m_dMaxGifWidth = width;
                this.m_InitialSize = new Size(width, height);
                offset += 1;
            }
            // x and y are the fractions SaveData stored, used here directly as the point.
            // m_StarePoint starts at that point, so SetPoint below shifts children only by the
            // difference between GetPoint() and it.
            m_BaseOldSize = m_Size = new Size(width, height);
            m_Pt = new Point(x, y);
            m_CurrentParseGifFrame.m_dShowLeft = x;
            m_CurrentParseGifFrame.m_dShowTop = y;
            this.m_StarePoint = new Point(x, y);
            // IsDigitalType is the byte right after the image bytes. For a digital base an Int64
            // length follows, skipped by offset += 2, and that many bytes are DefaultCell's record
            // body.
            this.IsDigitalType = BitConverter.ToBoolean(bytes, ((offset) * index) + (int)imagelong);
            int posoffset = ((offset) * index) + (int)imagelong + 1;
            if (IsDigitalType)
            {

                long digitallong = BitConverter.ToInt64(bytes, ((offset) * index) + (int)imagelong + 1);
                offset += 2;
                byte[] digitalbytes = new byte[digitallong];
                Array.Copy(bytes, ((offset) * index) + (int)imagelong + 1, digitalbytes, 0, digitalbytes.Length);
                this.DefaultCell = new MapCustomizeCell(m_Canvas);
                DefaultCell.LoadData(digitalbytes, false);
                DefaultCell.Parent = this;
                posoffset = ((offset) * index) +(int)imagelong + 1 + digitalbytes.Length;
            }
            // From here posoffset counts bytes: StartLeft and StartTop as doubles, then the
            // Int32-prefixed description.
            m_StartLeft = BitConverter.ToDouble(bytes, posoffset);
            posoffset += 8;
            m_StartTop = BitConverter.ToDouble(bytes, posoffset);
            posoffset += 8;
            int countString = BitConverter.ToInt32(bytes, posoffset);
            posoffset += 4;
            m_Description = Encoding.Default.GetString(bytes, posoffset, countString);
            posoffset += countString;

            

            // Height and Width return m_dMaxGifHeight and m_dMaxGifWidth, so these copy the loaded
            // size.
            m_dImageHeight = this.Height;
            m_dImageWidth = this.Width;
            SetPoint(new Point(x, y), false);
            // Only with isVersion is the trailing Int32 read as a version. Later fields are read
            // once the version is high enough: SetScalePoint from 1, extra data from 4, former
            // size from 5 and group index from 10. SaveData writes 12, so all of them apply to its
            // records.
            if (isVersion)
            {

                int version = BitConverter.ToInt32(bytes, posoffset);
                posoffset += 4;
                if (version >= 1)
                {
                    this.SetScalePoint(new Point(x, y));
                }
                if (version >= 4)
                {
                    int wordLen = BitConverter.ToInt32(bytes, posoffset);
                    posoffset += 4;
                    m_extData = new byte[wordLen];
                    Array.Copy(bytes, posoffset, m_extData, 0, wordLen);
                    posoffset += wordLen;
                }
                if (version >= 5)
                {
                    bool isnull = BitConverter.ToBoolean(bytes, posoffset);
                    posoffset += 1;
                    if (!isnull)
                    {
                        double DbBoolen = BitConverter.ToDouble(bytes, posoffset);
                        posoffset += 8;
                        double DbInt = BitConverter.ToDouble(bytes, posoffset);
                        posoffset += 8;
                        m_CellFormerSize = new Size(DbInt, DbBoolen);
                    }
                }

                if (version >= 10)
                {
                    m_GroupIndex = BitConverter.ToInt32(bytes, posoffset);
                    posoffset += 4;

                }

            }
            else
            {
                // Records without a version get a former size built from the loaded max width and
                // m_dImageHeight.
                m_CellFormerSize = new Size(m_dMaxGifWidth, m_dImageHeight);
            }
          
            return true;
        }

        public override void SetHartbeat(int value)
        {
            base.SetHartbeat(value);
            // After the base handling, DefaultCell's stored value is passed back through SetObject
            // as a string. This is skipped when there is no DefaultCell or no value.
            if (this.DefaultCell!=null&&this.DefaultCell.ValueData != null)
            {
                this.DefaultCell.SetObject(this.DefaultCell.ValueData.ToString());
            }
           
        }
        public override double Height
        {
            // Reading returns m_dMaxGifHeight, but writing only changes the current frame's show
            // height, so a value set here is not what the getter returns.
            get
            {
                return m_dMaxGifHeight;
            }
            set
            {
                m_CurrentParseGifFrame.m_dShowHeight = value;
            }
        }

        public override double Width
        {
            // Reading returns m_dMaxGifWidth, while writing goes to the base class Width.
            get
            {
                return m_dMaxGifWidth;
            }
            set
            {
                base.Width = value;
            }
        }
        public void AddDynamicMapImage(MapItemImage itemImage)
        {
            // The new cell goes to the right of the existing children. Its x is 12 plus their
            // summed widths plus StartLeft plus the base's left, and its y is the base's top plus
            // StartTop. Example: children 40 and 60 wide, StartLeft 5 and left 100 give x 217. The
            // base is not redrawn.
            double offsetwidth = 12;
            foreach (MapCustomizeCell item in m_CustomizeCell)
            {
                offsetwidth += item.m_dMaxGifWidth;

            }
            MapCustomizeCell cell = new MapCustomizeCell(m_Canvas, itemImage, offsetwidth + this.m_StartLeft
                    + this.m_CurrentParseGifFrame.m_dShowLeft, this.m_CurrentParseGifFrame.m_dShowTop + this.m_StartTop);
            cell.IsAutoMapItem = true;
            cell.Parent = this;
            m_CustomizeCell.Add(cell);
            m_Canvas.Children.Add(cell);
        }

        public MapCustomizeCell AddTextMap(string key)
        {
            // The text cell starts after the children's summed widths plus StartLeft, at StartTop,
            // without the base's own left and top that AddDynamicMapImage adds. It shares the
            // base's Key and is returned so ReDraw can size its placeholder box from it.
            double offsetwidth = 0;

            foreach (MapCustomizeCell item in m_CustomizeCell)
            {
                offsetwidth += item.m_dMaxGifWidth;

            }
            MapCustomizeCell textCell = new MapCustomizeCell(m_Canvas);
            textCell.IsAutoMapItem = true;
            textCell.Parent = this;
            textCell.IsShowText = true;
            textCell.DrawText(key, offsetwidth + this.m_StartLeft, m_StartTop);
            textCell.Key = this.Key;
              m_CustomizeCell.Add(textCell);
               m_Canvas.Children.Add(textCell);
               return textCell;
        }


    }
}
