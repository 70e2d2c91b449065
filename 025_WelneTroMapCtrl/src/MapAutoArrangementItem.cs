/*
 * Arranges a set of image items inside a rectangle drawn on a map canvas, either in a single row
 * or in a grid with a fixed column count. Images come from a cache keyed by status number.
 * SetDisplayItem creates or updates one child per number and inserts it into the canvas just
 * before this rectangle. ResetItemWithAndHeight then sizes each child and places it in a cell.
 * While IsOver is set, children share one size and their moves mark the item as changed; SaveData
 * also records each child's position, which LoadData puts into a point table that takes precedence
 * over computed cells on later layouts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
namespace WelneTro.MapCtrl
{

    /// <summary>
    /// Rectangle item that owns its child MapItemImage objects and keeps them inside its bounds; it
    /// also supplies the IMouseAction mouse, key and clone handlers for this shape.
    /// </summary>
    public class MapAutoArrangementItem:MapRectangle,IMouseAction//自动排列地图元素
    {
        
        /// <summary>
        /// An m_ColumCount of int.MaxValue selects the single-row layout in ResetItemWithAndHeight;
        /// any other value lays children out in that many columns. The layout derives the row count
        /// from the child count and ColumCount, so m_RowCount is only exposed and persisted here.
        /// </summary>
        private int m_RowCount = 1, m_ColumCount = int.MaxValue;  //行数和列数
        /// <summary>
        /// NaN means no fixed child size, and ResetItemWithAndHeight forces sizes only when both
        /// are numbers. The IsOver setter and the child size-change handler overwrite these values.
        /// </summary>
        double m_ItemHeight=double.NaN, m_ItemWidth = double.NaN;
        /// <summary>
        /// Children keyed by the number string passed to SetDisplayItem; the same objects are also
        /// held in m_MapChild.
        /// </summary>
        Dictionary<string, MapItemImage> m_DicMapArrangementItem;   //dicitem
        /// <summary>
        /// Maps a status value to an image. SetDisplayItem creates or updates a child only when its
        /// status has an entry here, and SaveData expects each image's StreamSource to be a
        /// MemoryStream.
        /// </summary>
        Dictionary<int, BitmapImage> m_DicStatusImageBuffer;    //绑定图片缓存
        AutoArrangementSpacing m_ItemSpacing;//元素的间距
        /// <summary>
        /// Children in creation order; a child's index in this list decides its cell in the layout.
        /// </summary>
        List<MapItemImage> m_MapChild;//地图元素
        bool m_IsOver;//是否是由组件
        /// <summary>
        /// Positions read by LoadData, keyed by child number. The layout skips children that have
        /// an entry, and resetAllItemPoint moves those children to the stored point.
        /// </summary>
        Dictionary<string, Point> m_DicChildPoint;//摆放地图元素坐标
        /// <summary>
        /// Cell content size from the last single-row layout, i.e. the cell width or height minus
        /// spacing; the IsOver setter copies it into the fixed child size. The grid layout does not
        /// set these values.
        /// </summary>
        double m_calculateWidth, m_calculateHeight;//内部计算地图元素的大小
        public MapAutoArrangementItem(MapCanvas canvas)
            : base(canvas)
        {
            m_DicMapArrangementItem = new Dictionary<string, MapItemImage>();
            m_DicStatusImageBuffer = new Dictionary<int, BitmapImage>();
            m_MapChild = new List<MapItemImage>();
            m_DicChildPoint = new Dictionary<string, Point>();
        }
        /// <summary>
        /// 是否是组件
        /// </summary>
        public bool IsOver
        {
            get
            {
                return m_IsOver;
            }
            set
            {
                // Copies the last computed cell size into the fixed item size before redrawing, so
                // later calls to ResetItemWithAndHeight or ChangChildSize size every child to that
                // cell. Before any single-row layout has run, both values are 0.
                m_IsOver = value;
                m_ItemWidth = m_calculateWidth;
                m_ItemHeight = m_calculateHeight;
                ReDraw();
            }
        }
        /// <summary>
        /// 缓存显示图片用来生成地图图片元素
        /// </summary>
        public Dictionary<int, BitmapImage> DicStatusImageBuffer
        {
            get
            {
                return m_DicStatusImageBuffer;
            }
            set
            {
                // Replaces the cache only; existing children keep their current images until
                // SetDisplayItem is called again for them.
                m_DicStatusImageBuffer = value;
            }
        }
        /// <summary>
        /// 地图元素混动间距
        /// </summary>
        public AutoArrangementSpacing ItemSpacing
        {
            get
            {
                // AutoArrangementSpacing is a struct, so this getter returns a copy; to change one
                // side, assign a whole new value through the setter.
                return m_ItemSpacing;
            }
            set
            {
                m_ItemSpacing = value;
            }
        }
        /// <summary>
        /// 地图元素高
        /// </summary>
        public double ItemHeight
        {
            get
            {
                return m_ItemHeight;
            }
            set
            {
                // Does not relayout; call ResetItemWithAndHeight or ReDrawAllItem to apply a new
                // height.
                m_ItemHeight = value;
            }
        }
        /// <summary>
        /// 地图元素的宽
        /// </summary>
        public double ItemWidth
        {
            get
            {
                return m_ItemWidth;
            }
            set
            {
                // Does not relayout; call ResetItemWithAndHeight or ReDrawAllItem to apply a new
                // width.
                m_ItemWidth = value;
            }
        }
        /// <summary>
        /// 摆放行数
        /// </summary>
        public int RowCount
        {
            get
            {
                return m_RowCount;
            }
            set
            {
                m_RowCount = value;
            }
        }
        /// <summary>
        /// 摆放列数
        /// </summary>
        public int ColumCount
        {
            get
            {
                return m_ColumCount;
            }
            set
            {
                // Setting int.MaxValue returns to the single-row layout; any change takes effect
                // on the next ResetItemWithAndHeight.
                m_ColumCount = value;
            }
        }
        /// <summary>
        /// 包含地图元素集合
        /// </summary>
        public List<MapItemImage> MapChild
        {
            get
            {
                return m_MapChild;
            }
            set
            {
                // Replaces the list only; the number-keyed dictionary and the canvas children are
                // left as they are.
                m_MapChild = value;
            }
        }
        /// <summary>
        /// 设置元素包含的显示元素
        /// </summary>
        /// <param name="number">显示的编号</param>
        /// <param name="displayStruct">显示的状态</param>
        /// <returns></returns>
        public bool SetDisplayItem(string number, int displayStruct)
        {
            // Returns true when a child for number already exists, whether or not the status has a
            // cached image. Returns false otherwise, including when nothing was created because
            // the status is missing from the cache.
            MapItemImage imageItem = null;
            if (m_DicMapArrangementItem.TryGetValue(number, out imageItem))
            {
                BitmapImage mapImage = null;
                if (m_DicStatusImageBuffer.TryGetValue(displayStruct, out mapImage))
                {
                    // An existing child gets its label and image updated only when the status is
                    // cached.
                    imageItem.Description = number;
                    imageItem.Label = number;
                    setMapImage(imageItem, mapImage);
                }
                return true;
            }
            else
            {
                BitmapImage mapImage = null;
                if (m_DicStatusImageBuffer.TryGetValue(displayStruct, out mapImage))
                {
                    // For a new child, the size and point handlers are attached only after
                    // setMapImage has run, so any events raised inside setMapImage are not handled
                    // by this item.
                    imageItem = new MapItemImage(m_Canvas);
                    imageItem.Parent = this;
                    imageItem.Description = number;
                    imageItem.Label = number;
                    MapItemImage item = setMapImage(imageItem, mapImage);
                    item.ImagePointChangeEvent += new Action<MapItemImage>(mapImage_ImagePointChangeEvent);
                    item.ImageSizeChangeEvent += new Action<MapItemImage>(mapImage_ImageSizeChangeEvent);
                    m_DicMapArrangementItem.Add(number, item);
                    // Inserting at this rectangle's own index places the child directly before it
                    // in the canvas's child order. This item must already be a child of m_Canvas
                    // for that index to be valid.
                    int index = m_Canvas.Children.IndexOf(this);
                    m_Canvas.Children.Insert(index,item);  
                    // The new child is not positioned here; it gets its cell on the next
                    // ResetItemWithAndHeight or ReDrawAllItem, where a point stored by LoadData
                    // under the same number takes precedence.
                    setMapImageParameter(item);
                }
                return false;
            }
        }
        //size发生改变事件
        void mapImage_ImageSizeChangeEvent(MapItemImage obj)
        {
            // While IsOver, a size change on one child becomes the shared size: it is stored as
            // the fixed item size and every other child is resized by the difference. For example,
            // one child growing from 40 to 50 wide makes a 40-wide sibling receive +10. The
            // changed child itself has a difference of 0 and is skipped.
            if(m_IsOver)
            {
                m_ItemHeight = obj.m_dMaxGifHeight;
                m_ItemWidth = obj.m_dMaxGifWidth;
                foreach(MapItemImage item in m_MapChild)
                {
                    double height = obj.m_dMaxGifHeight - item.m_dMaxGifHeight;
                    double width = obj.m_dMaxGifWidth - item.m_dMaxGifWidth;
                    if(height!=0||width!=0)
                    {
                        item.SetSize(width, height, false, true);
                    }
                }
            }
        }
        //坐标发生改变事件
        void mapImage_ImagePointChangeEvent(MapItemImage obj)
        {
            // Only while IsOver does moving a child mark this item as changed; the new position is
            // not written to m_DicChildPoint, because SaveData reads live child positions instead.
            if(m_IsOver)
            {
                IsChange = true;
            }
        }
        /// <summary>
        /// 生成矩形区域
        /// </summary>
        /// <param name="startPointInfo"></param>
        /// <param name="endPointInfo"></param>
        public override void DrawRectangle(PointInfo startPointInfo, PointInfo endPointInfo)
        {
            base.DrawRectangle(startPointInfo, endPointInfo);
            // Layout runs right after the rectangle bounds are set, so the children fill the new
            // area.
            ResetItemWithAndHeight();
        }
        //发生是否重绘
        public override void ReDraw()
        {
            base.ReDraw();
            if (m_IsOver&&m_MapChild.Count!=0)
            {
                // Opening and then closing the render context with nothing drawn replaces the
                // drawing made by base.ReDraw with empty content. Once IsOver is set and children
                // exist, only the children are visible.
                DrawingContext context = RenderOpen();
                context.Close();
            }
        }
        //设置元素显示地图图片
        private MapItemImage setMapImage(MapItemImage image, BitmapImage mapimage)
        {
            // Size and point are captured before AddImage. If AddImage changes m_dMaxGifWidth or
            // m_dMaxGifHeight, SetSize receives old minus new to return the child to its previous
            // size, and SetPoint puts it back where it was.
            double height = image.m_dMaxGifHeight;
            double width = image.m_dMaxGifWidth;
            Point point = image.GetPoint();
            BitmapImage targetImage = mapimage;
            image.AddImage(targetImage);
            image.SetSize(width - image.m_dMaxGifWidth, height - image.m_dMaxGifHeight, false, true);
            image.SetPoint(point, true);
            int index = m_Canvas.Children.IndexOf(image);
            int index2=m_Canvas.Children.IndexOf(this);
            return image;
        }
        //对数据进行缓存，那对数进行保存
        private void setMapImageParameter(MapItemImage mapImage)
        {
            // Appending fixes the child's layout index as the next free cell.
            m_MapChild.Add(mapImage);
        }
        /// <summary>
        /// 设置元素的显示大小
        /// </summary>
        public void ResetItemWithAndHeight()
        {
            // Fixed-size pass: each child receives target minus current size, so a 30x20 child
            // with ItemWidth 50 and ItemHeight 40 gets +20 and +20. Children without a stored
            // point are resized again below to fit their cell, so the fixed size only lasts for
            // children that have one.
            if(!double.IsNaN(m_ItemHeight)&&!double.IsNaN(m_ItemWidth))
            {
                foreach (MapItemImage item in m_MapChild)
                {
                    double height = m_ItemHeight - item.m_dMaxGifHeight;
                    double width = m_ItemWidth - item.m_dMaxGifWidth;
                    item.SetSize(width, height, false, true);
                }
            }
            if (m_ColumCount == int.MaxValue)
            {
                // Every child gets an equal share of the width. With an empty list this division
                // yields infinity, but the loop below does not run.
                double splitWidth = Width / m_MapChild.Count;
                foreach (MapItemImage item in m_MapChild)
                {
                    if (!m_DicChildPoint.ContainsKey(item.Description))
                    {
                        // Worked example: Width 300 with three children gives splitWidth 100. With
                        // Left and Right spacing of 5, the target content width is 90, so a child
                        // currently 40 wide gets +50.
                        double itemWidth = splitWidth - m_ItemSpacing.Left - m_ItemSpacing.Right - item.m_dMaxGifWidth;
                        double itemHeight = Height - m_ItemSpacing.Top - m_ItemSpacing.Buttom - item.m_dMaxGifHeight;
                        m_calculateHeight = Height - m_ItemSpacing.Top - m_ItemSpacing.Buttom;
                        m_calculateWidth= splitWidth - m_ItemSpacing.Left - m_ItemSpacing.Right;
                        // This holds exactly when the target width (splitWidth minus side spacing)
                        // is negative. The target is then set to 0.1, so the child keeps a small
                        // positive width.
                        if(itemWidth*(-1)>item.m_dMaxGifWidth)
                        {
                            itemWidth=0.1 - item.m_dMaxGifWidth;
                        }
                        item.SetSize(itemWidth, itemHeight, false, true);
                        Point point = this.GetPoint();
                        if (m_MapChild.IndexOf(item) >= 0)
                        {
                            // The first child is offset by Left; each later child starts at Right
                            // plus its index times splitWidth, so in the example above child 2
                            // sits at X + 5 + 200. Every child is offset vertically by Top.
                            if (m_MapChild.IndexOf(item) == 0)
                            {
                                point.X += m_ItemSpacing.Left;
                            }
                            else
                            {
                                point.X += m_ItemSpacing.Right;
                                point.X +=  splitWidth * m_MapChild.IndexOf(item);
                            }
                            point.Y += m_ItemSpacing.Top;
                            item.SetPoint(point, true);
                        }
                    }
                }
            }
            else
            {
                // Grid layout: column width is Width divided by ColumCount, and the row count is
                // the child count divided by ColumCount, rounded up. For example, 5 children in 2
                // columns with Width 200 and Height 300 give 100-wide cells and 3 rows, each 100
                // high.
                double itemWidth = Width / m_ColumCount;
                double temp = (double)m_MapChild.Count / m_ColumCount;
                int intTemp =(int)Math.Ceiling(temp);
                double itemHeight = Height / intTemp;
                foreach (MapItemImage item in m_MapChild)
                {
                    // Dispatcher.Invoke runs each placement synchronously on this object's
                    // dispatcher thread, so every child is placed before resetAllItemPoint runs.
                    this.Dispatcher.Invoke(new Action(() =>
                        {
                            Point point = GetPoint();
                            if (m_DicChildPoint.ContainsKey(item.Description))
                            {
                                return;
                            }
                            // Index to cell: in the 2-column example, child 3 is in row 1, column
                            // 1, placed at X + Right + 100 and Y + Buttom + 100. The first row
                            // uses Top and the first column uses Left instead.
                            double row=m_MapChild.IndexOf(item);
                            int rownum = (int)(row / m_ColumCount);
                            int columnNum = (int)(row % m_ColumCount);
                            double width = itemWidth - m_ItemSpacing.Right - m_ItemSpacing.Left-item.m_dMaxGifWidth;
                            double height = itemHeight - m_ItemSpacing.Top - m_ItemSpacing.Buttom-item.m_dMaxGifHeight;
                            if(columnNum==0)
                            {
                                point.X += m_ItemSpacing.Left;
                            }
                            else
                            {
                                point.X += m_ItemSpacing.Right;
                                point.X += columnNum * itemWidth;
                            }
                            if(rownum==0)
                            {
                                point.Y +=m_ItemSpacing.Top;
                            }
                            else
                            {
                                point.Y += m_ItemSpacing.Buttom;
                                point.Y += itemHeight * rownum;
                            }
                            // Unlike the single-row branch, the point is set here before the size.
                            item.SetPoint(point, true);
                            item.SetSize(width, height, false, true);
                        }));
                }
            }
            // Children skipped above because they have a stored point are moved to it now, then
            // the rectangle is redrawn.
            resetAllItemPoint();
            ReDraw();
        }
        //重新设置元素坐标
        private void resetAllItemPoint()
        {
            // Walks the number-keyed children, whose keys match the keys LoadData reads into
            // m_DicChildPoint.
            foreach(KeyValuePair<string,MapItemImage> item in m_DicMapArrangementItem)
            {
                Point dicPoint = new Point();
                if(m_DicChildPoint.TryGetValue(item.Key,out dicPoint))
                {
                    item.Value.SetPoint(dicPoint, true);
                }
            }
        }
        #region IMouseAction 成员
        /// <summary>
        /// 鼠标按下
        /// </summary>
        public new event MouseButtonEventHandler OnMouseButtonDown;
        /// <summary>
        /// 鼠标抬起
        /// </summary>
        public new event MouseButtonEventHandler OnMouseButtonUp;
        /// <summary>
        /// 鼠标移动
        /// </summary>
        public new event MouseEventHandler OnMouseButtonMove;
        #endregion
        /// <summary>
        /// 鼠标抬起事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public new void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The base handler runs first, then the canvas is switched to the draw methods for
            // ShowModel.MapAutoArrangementItem.
            base.OnMouseUp(sender,e);
            m_Canvas.UseDrawMethods(ShowModel.MapAutoArrangementItem);
        }
        /// <summary>
        /// 鼠标按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public new void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseDown(sender,e);
        }
        /// <summary>
        /// 鼠标移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public new void OnMouseMove(object sender, MouseEventArgs e)
        {
            base.OnMouseMove(sender,e);
        }
        /// <summary>
        /// 删除键事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public new void KeyDown(object sender, KeyEventArgs e)
        {
            // On Delete, the children of m_Canvas.DeleItem are removed from the canvas, whichever
            // arrangement item that is. The base handler then runs for every key.
            if(e.Key==System.Windows.Input.Key.Delete&&m_Canvas.DeleItem is MapAutoArrangementItem)
            {
                ((MapAutoArrangementItem)m_Canvas.DeleItem).RemoveAllChild();
            }
            base.KeyDown(sender,e);
        }
        /// <summary>
        /// 不可编辑
        /// </summary>
        /// <param name="sender"></param>
        public void OperatingCanvas(object sender)
        {
            // sender must be a MapCanvas, and every child that is not an arrangement item must be
            // a MapItem, or the casts throw InvalidCastException. Afterwards, only arrangement
            // items are editable.
            for (int index = 0; ((MapCanvas)sender).Children.Count > index; index++)
            {

                if (((MapCanvas)sender).Children[index] is MapAutoArrangementItem)
                {
                    ((MapAutoArrangementItem)((MapCanvas)sender).Children[index]).IsCanEdit = true;
                }
                else
                {
                    ((MapItem)((MapCanvas)sender).Children[index]).IsCanEdit = false;
                }
            }
        }
        /// <summary>
        /// 重新设置地图元素大小
        /// </summary>
        public void ChangChildSize()
        {
            // Applies the fixed size only while IsOver and when neither value is 0. It uses the
            // same difference scheme as ResetItemWithAndHeight but does not reposition children.
            if(m_ItemHeight!=0&&m_ItemWidth!=0&&m_IsOver)
            {
                foreach (MapItemImage item in m_MapChild)
                {
                    double height = m_ItemHeight - item.m_dMaxGifHeight;
                    double width = m_ItemWidth - item.m_dMaxGifWidth;
                    item.SetSize(width, height, false, true);
                }
            }
        }
        /// <summary>
        /// 画布移动
        /// </summary>
        /// <param name="vector"></param>
        public override void MoveCanves(Vector vector)
        {
            // Children are separate canvas children, so they are shifted by the same vector to
            // stay inside the rectangle.
            base.MoveCanves(vector);
            foreach(MapItemImage item in m_MapChild)
            {
                Point point=item.GetPoint();
                point.X += vector.X;
                point.Y += vector.Y;
                item.SetPoint(point, true);
            }
        }
        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public IMouseAction Clone()
        {
            // Returns a new empty item on the same canvas; no children, images, spacing or layout
            // settings are copied.
            return new MapAutoArrangementItem(m_Canvas);
        }
        /// <summary>
        /// 重绘用来直接重绘图片元素
        /// </summary>
        public void ReDrawAllItem()
        {
            ResetItemWithAndHeight();
        }
        /// <summary>
        /// 保存指定地图元素数据
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="stream"></param>
        public override void SaveData(object obj, MemoryStream stream)
        {
            //先保存到内存然后在写入对应的文件流
            MemoryStream writtenMemoryStream = new MemoryStream();
            // The payload is built in a separate stream so its total length can be written first:
            // the record is an eight-byte length followed by the payload.
            MapCanvas mapCanvas = m_Canvas;  //map源
            // The show-model value for this type is combined by bitwise OR with a fixed constant;
            // LoadData skips these four bytes.
            int nShowModel =(int)mapCanvas.CanvasMapItemManage.GetShowModel(this.GetType()) | 134217728;
            byte[] bytes = BitConverter.GetBytes(nShowModel);
            writtenMemoryStream.Write(bytes, 0, bytes.Length);
            // Draw type 0; LoadData rejects any other value at this position.
            Int32 drawtype = 0;
            bytes = BitConverter.GetBytes(drawtype);
            writtenMemoryStream.Write(bytes, 0, bytes.Length);
            //保存所有点
            int nSize = Points.Count;
            bytes = BitConverter.GetBytes(nSize);
            writtenMemoryStream.Write(bytes, 0, bytes.Length);
            foreach (PointInfo item in Points)
            {
                // Each point is encoded by PointInfo.GetBytes against the canvas's actual size;
                // LoadData reads 24 bytes per point.
                bytes = item.GetBytes(this.m_Canvas.ActualWidth, m_Canvas.ActualHeight);
                writtenMemoryStream.Write(bytes, 0, bytes.Length);
            }
            // Header-size field, always written as 12. LoadData reads it only when isVersion is
            // set, and rescales the points when it is 12 or less.
            int dataHeaderSize = 12;
            bytes = BitConverter.GetBytes(dataHeaderSize);
            writtenMemoryStream.Write(bytes, 0, bytes.Length);
            bytes = BitConverter.GetBytes(m_DicStatusImageBuffer.Count);
            writtenMemoryStream.Write(bytes, 0, bytes.Length);
            // Each image is written as an int key, an eight-byte length and the bytes of its
            // MemoryStream source. An image whose StreamSource is not a MemoryStream leaves
            // stream1 null, and the Length call then throws NullReferenceException.
            foreach(KeyValuePair<int,BitmapImage> iter in m_DicStatusImageBuffer)
            {
                bytes = BitConverter.GetBytes(iter.Key);
                writtenMemoryStream.Write(bytes, 0, bytes.Length);
                BitmapImage image = iter.Value;
                MemoryStream stream1 = image.StreamSource as MemoryStream;
                bytes = BitConverter.GetBytes(stream1.Length);
                writtenMemoryStream.Write(bytes, 0, bytes.Length);
                bytes = stream1.ToArray();
                writtenMemoryStream.Write(bytes, 0, bytes.Length);
            }
            // Fixed tail: two ints, two doubles, the 32 spacing bytes from getBytes, and one byte
            // for the IsOver flag.
            bytes = BitConverter.GetBytes(m_RowCount);
            writtenMemoryStream.Write(bytes, 0, bytes.Length);
            bytes = BitConverter.GetBytes(m_ColumCount);
            writtenMemoryStream.Write(bytes, 0, bytes.Length);
            bytes = BitConverter.GetBytes(m_ItemHeight);
            writtenMemoryStream.Write(bytes, 0, bytes.Length);
            bytes = BitConverter.GetBytes(m_ItemWidth);
            writtenMemoryStream.Write(bytes, 0, bytes.Length);
            bytes = m_ItemSpacing.getBytes();
            writtenMemoryStream.Write(bytes, 0, bytes.Length);
            bytes = BitConverter.GetBytes(m_IsOver);
            writtenMemoryStream.Write(bytes, 0, bytes.Length);
            // Child positions are saved only when IsOver. Each key is written as a length-prefixed
            // byte array in Encoding.Default, the same encoding LoadData decodes with, followed by
            // X and Y as doubles.
            if(m_IsOver)
            {
                bytes=BitConverter.GetBytes(m_DicMapArrangementItem.Count);
                writtenMemoryStream.Write(bytes, 0, bytes.Length);
                foreach(KeyValuePair<string,MapItemImage> item in m_DicMapArrangementItem)
                {
                    bytes = Encoding.Default.GetBytes(item.Key);
                    byte[] keyBytes = BitConverter.GetBytes(bytes.Length);
                    writtenMemoryStream.Write(keyBytes, 0, keyBytes.Length);
                    writtenMemoryStream.Write(bytes, 0, bytes.Length);
                    Point point = item.Value.GetPoint();
                    bytes = BitConverter.GetBytes(point.X);
                    writtenMemoryStream.Write(bytes, 0, bytes.Length);
                    bytes = BitConverter.GetBytes(point.Y);
                    writtenMemoryStream.Write(bytes, 0, bytes.Length);
                }
            }
            // The prefix is a long, so it takes eight bytes ahead of the payload.
            long len = writtenMemoryStream.ToArray().Length;
            bytes = BitConverter.GetBytes(len);
            stream.Write(bytes, 0, bytes.Length);
            stream.Write(writtenMemoryStream.ToArray(), 0, writtenMemoryStream.ToArray().Length);
        }
        /// <summary>
        /// 移除所有子集
        /// </summary>
        public void RemoveAllChild()
        {
            // Removes the children from the canvas only; m_MapChild and the number dictionary
            // still hold them.
            foreach(MapItemImage item in m_MapChild)
            {
                m_Canvas.Children.Remove(item);
            }
        }
        /// <summary>
        /// 回写数据
        /// </summary>
        /// <param name="bytes"></param>
        public override bool LoadData(System.Byte[] bytes, bool isVersion=false)
        {
            // Reads the payload layout that SaveData writes after its length prefix: offset 0
            // holds the show-model int, which is skipped, offset 4 the draw type and offset 8 the
            // point count. On a false return, values already read stay in the object; Points and
            // both dictionaries are added to, never cleared.
            int iter = 0;
            iter += 4;
            MapDrawType nShowModel = (MapDrawType)(BitConverter.ToInt32(bytes, iter));
            iter += 4;
            if (nShowModel != 0)
                return false;
            int nSize = BitConverter.ToInt32(bytes, iter);
            iter += 4;
            // Multiplying the point count by 24 as a long avoids int overflow, and a negative
            // count fails because hasBytes rejects negative counts.
            if (!hasBytes(bytes, iter, (long)nSize * 24))
                return false;

            for (int i = 0; i < nSize; i++)
            {
                byte[] buf = new byte[24];
                Array.Copy(bytes, iter, buf, 0, 24);
                Points.Add(new PointInfo(this, buf));
                iter += buf.Length;
            }
            if (isVersion)
            {
                // The header size is read only when isVersion is set; a value of 12 or less
                // triggers FormatScalePoint on every loaded point against the canvas's actual
                // size. Without isVersion, no header field is consumed and the next int is taken
                // as the image count.
                int sizeHeader = BitConverter.ToInt32(bytes, iter);
                if (sizeHeader <= 12)
                {
                    foreach (PointInfo i in Points)
                    {
                        i.FormatScalePoint(this.m_Canvas.ActualWidth, m_Canvas.ActualHeight);
                    }
                }
                iter += 4;
            }
            int dicStatus = BitConverter.ToInt32(bytes,iter);
            iter += 4;
            if (dicStatus < 0)
                return false;
            for (int i = 0; i < dicStatus; i++)
            {
                // Twelve bytes cover the four-byte key and the eight-byte length that follows it.
                if (!hasBytes(bytes, iter, 12))
                    return false;
                int nKey = BitConverter.ToInt32(bytes, iter);
                iter += 4;
                // Only the first four bytes of the eight-byte length field are read, then all
                // eight are skipped.
                Int64 bufImageSize = BitConverter.ToInt32(bytes, iter);
                iter += 8;
                if (!hasBytes(bytes, iter, bufImageSize))
                    return false;
                byte[] bufImage = new byte[bufImageSize];
                Array.Copy(bytes, iter, bufImage, 0, bufImageSize);
                iter += (int)bufImageSize;
                // Each image is decoded from its own MemoryStream over a copy of the bytes, which
                // keeps StreamSource a MemoryStream so SaveData can write the image out again.
                BitmapImage image=new System.Windows.Media.Imaging.BitmapImage();
                image.BeginInit();
                image.StreamSource = new MemoryStream(bufImage);
                image.EndInit();
                // Dictionary.Add throws ArgumentException if a status key repeats or is already
                // present in the cache.
                m_DicStatusImageBuffer.Add(nKey,image);
            }
            m_RowCount=BitConverter.ToInt32(bytes,iter);
            iter+=4;
            m_ColumCount=BitConverter.ToInt32(bytes,iter);
            iter+=4;
            m_ItemHeight=BitConverter.ToDouble(bytes,iter);
            iter+=8;
            m_ItemWidth=BitConverter.ToDouble(bytes,iter);
            iter+=8;
            // Marshal.SizeOf of four doubles is 32; the check asks for one extra byte so the
            // IsOver flag that follows is also in range.
            int length=System.Runtime.InteropServices.Marshal.SizeOf(typeof(AutoArrangementSpacing));
            if (!hasBytes(bytes, iter, length + 1))
                return false;
            byte[] bufer=new byte[length];
            Array.Copy(bytes,iter,bufer,0,length);
            AutoArrangementSpacing autoArrangement = new AutoArrangementSpacing();
            autoArrangement.BytesToStuct(bufer);
            m_ItemSpacing=autoArrangement;
            iter+=length;
            m_IsOver=BitConverter.ToBoolean(bytes,iter);
            iter++;
            if(m_IsOver)
            {
                nSize=BitConverter.ToInt32(bytes,iter);
                iter+=4;
                if (nSize < 0)
                    return false;
                for(int i=0;i<nSize;i++)
                {
                    if (!hasBytes(bytes, iter, 4))
                        return false;
                    int stringSize=BitConverter.ToInt32(bytes,iter);
                    iter+=4;
                    // The extra 16 bytes cover the X and Y doubles that follow the key.
                    if (!hasBytes(bytes, iter, (long)stringSize + 16))
                        return false;
                    byte[] stringBuffer=new byte[stringSize];
                    Array.Copy(bytes,iter,stringBuffer,0,stringSize);
                    string keyString=Encoding.Default.GetString(stringBuffer);
                    iter+=stringSize;
                    Point point=new Point();
                    point.X=BitConverter.ToDouble(bytes,iter);
                    iter+=8;
                    point.Y=BitConverter.ToDouble(bytes,iter);
                    iter+=8;
                    // Only positions are restored here; children themselves come back when
                    // SetDisplayItem is called with the same numbers, and the next layout moves
                    // them to these points.
                    m_DicChildPoint.Add(keyString,point);
                }
            }
            // Redraws, runs the layout for any existing children, then marks the rectangle closed.
            ReDraw();
            ResetItemWithAndHeight();
            m_IsClosed = true;
            return true;
        }
        //检查数据中从offset开始是否还有count个字节
        private static bool hasBytes(byte[] bytes, int offset, long count)
        {
            // Comparing count with bytes.Length minus offset, instead of adding offset and count,
            // avoids overflow. For example, a 100-byte array at offset 90 allows counts up to 10.
            return count >= 0 && offset >= 0 && offset <= bytes.Length && count <= bytes.Length - offset;
        }
        /// <summary>
        /// 改变大小
        /// </summary>
        /// <returns></returns>
        protected override bool isChangeSize()
        {
            // A rectangle with zero or negative width or height never counts as resized.
            if (Width <= 0 || Height <= 0)
                return false;
            return base.isChangeSize();
        }
    }
    /// <summary>
    /// 排列的间距 表示上下左右的距离
    /// </summary>
    public struct AutoArrangementSpacing
    {
        /// <summary>
        /// Serialized in the order Top, Left, Buttom, Right, eight bytes each, 32 bytes in total.
        /// </summary>
        public double Top, Left, Buttom, Right;
        public byte[] getBytes()
        {
            MemoryStream stream = new MemoryStream();
            byte[] bytes;
            bytes = BitConverter.GetBytes(this.Top);
            stream.Write(bytes, 0, bytes.Length);
            bytes = BitConverter.GetBytes(Left);
            stream.Write(bytes, 0, bytes.Length);
            bytes = BitConverter.GetBytes(Buttom);
            stream.Write(bytes, 0, bytes.Length);
            bytes = BitConverter.GetBytes(Right);
            stream.Write(bytes, 0, bytes.Length);
            return stream.ToArray();
        }
        /// <summary>
        /// 将byte转换为结构
        /// </summary>
        /// <param name="bytes"></param>
        public void BytesToStuct(byte[] bytes)
        {
            // Needs at least 32 bytes. It changes the struct in place, so call it on a variable;
            // calling it on the ItemSpacing property would change only the copy the getter
            // returns.
            int  iter=0 ;
            Top = BitConverter.ToDouble(bytes,iter);
            iter+=8;
            Left=BitConverter.ToDouble(bytes,iter);
            iter+=8;
            Buttom = BitConverter.ToDouble(bytes,iter);
            iter+=8;
            Right =BitConverter.ToDouble(bytes,iter);
        }
    }
}
