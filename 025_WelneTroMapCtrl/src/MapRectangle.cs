/*
 * Draws an axis-aligned rectangle by mouse on a MapCanvas and stores it in binary form. A press
 * starts a zero-size rectangle at the cursor, and moves with the left button held rebuild all four
 * corners through DrawRectangle. Release ends drawing, resets the canvas's shared drag state and
 * installs a fresh clone as the canvas's mouse action. Drawing state lives on the canvas
 * (StartPointInfo, EndPointInfo, MoveItem, ChangeArea, ChangePointInfo), so the handlers
 * coordinate with other items through it. SaveData and LoadData share a layout whose optional
 * sections are gated by a marker value.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.IO;

namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 矩形图元
    /// </summary>
    public class MapRectangle : MapItemArea, IMouseAction
    {
        /// <summary>
        /// 尺寸变化通知
        /// </summary>
        public event Action SizeChange;

        /// <summary>
        /// 绘画参考宽
        /// </summary>
        protected double m_ReferWidth;
        /// <summary>
        /// 绘画参考高
        /// </summary>
        protected double m_ReferHeight;
        /// <summary>
        /// 鼠标按下
        /// </summary>
        public event MouseButtonEventHandler OnMouseButtonDown;
        /// <summary>
        /// 鼠标弹起
        /// </summary>
        public event EventHandler OnMouseButtonUp;
        /// <summary>
        /// 鼠标移动
        /// </summary>
        public event EventHandler OnMouseButtonMove;

        /// <param name="canvas"></param>
        public MapRectangle(MapCanvas canvas)
            : base(canvas)
        {
            // Canvas size at creation; SaveData scales points against this size and LoadData
            // rescales against it, rather than using the canvas's size at save time.
            m_ReferWidth = canvas.ActualWidth;
            m_ReferHeight = canvas.ActualHeight;

            if (this.m_Canvas.Children != null)
            {
                for (int i = 0; i < this.m_Canvas.Children.Count; i++)
                {
                    // Exact type comparison: every other child, including subclasses such as
                    // MapItemPie, is made non-editable, and every child is assumed to be a
                    // MapItem.
                    if (this.m_Canvas.Children[i].GetType() != typeof(MapRectangle))
                    {
                        ((MapItem)this.m_Canvas.Children[i]).IsCanEdit = false;
                    }
                }
            }
        }

        /// <summary>
        /// 绘制矩形
        /// </summary>
        /// <param name="startPointInfo">起始点</param>
        /// <param name="endPointInfo">终止点</param>
        public virtual void DrawRectangle(PointInfo startPointInfo, PointInfo endPointInfo)
        {
            // Corners are stored in the order start, (start.X, end.Y), end, (end.X, start.Y), e.g.
            // start (10, 20) and end (110, 80) give (10,20), (10,80), (110,80), (110,20). When
            // isChangeSize returns false the point list is left empty.
            Points.Clear();

            if (isChangeSize())
            {
                Points.Add(startPointInfo);

                // The given start and end objects are stored themselves, with Radian reset to 0;
                // only the two other corners are new.
                startPointInfo.Radian = 0;
                PointInfo p = new PointInfo((MapItemArea)base.GetShowObject(), new Point(startPointInfo.Coordinate.X, endPointInfo.Coordinate.Y), 0);
                Points.Add(p);

                PointInfo p2 = new PointInfo((MapItemArea)base.GetShowObject(), new Point(endPointInfo.Coordinate.X, startPointInfo.Coordinate.Y), 0);
                endPointInfo.Radian = 0;
                Points.Add(endPointInfo);
                Points.Add(p2);
                IsClosed = true;

                // Listeners such as MapItemPie recompute their layout from the new corners.
                if (SizeChange != null)
                {
                    SizeChange();
                }
            }
        }

        /// <summary>
        /// 获取展示图形
        /// </summary>
        /// <returns></returns>
        public override System.Windows.Media.Visual GetShowObject()
        {
            return this;
        }

        /// <summary>
        /// 鼠标按下后操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A fresh MapMoveItem handles selection and moving first; nothing is drawn without a
            // background image.
            m_Canvas = (MapCanvas)sender;
            //图形已被修改
            IsChange = true;

            MapMoveItem mapMoveItem = new MapMoveItem(m_Canvas);
            mapMoveItem.OnMouseDown(sender, e);
            if (m_Canvas.BackImage == null)
            {
                return;
            }
            //生成图形
            if (m_Canvas.StartPointInfo == null && m_Canvas.ChangeArea == null && m_Canvas.ChangePointInfo == null && m_Canvas.MoveItem == null && e.LeftButton == MouseButtonState.Pressed)
            {
                // A new shape starts only when nothing is being drawn, resized or moved and the
                // left button is down. This rectangle then joins the canvas, becomes the Delete
                // target and starts as a zero-size rectangle at the press point.
                m_Canvas.Children.Add(this.GetShowObject());

                Point p = e.GetPosition(m_Canvas);
                m_Canvas.DeleItem = this;
                m_Canvas.StartPointInfo = new PointInfo(this, e.GetPosition(m_Canvas));
                DrawRectangle(m_Canvas.StartPointInfo, m_Canvas.StartPointInfo);
            }
            else if (m_Canvas.StartPointInfo != null && m_Canvas.StartPointInfo != m_Canvas.EndPointInfo)
            {
                // A later press while a start point exists sets the opposite corner from the press
                // position.
                m_Canvas.EndPointInfo = new PointInfo(this, e.GetPosition(m_Canvas));
                DrawRectangle(m_Canvas.StartPointInfo, m_Canvas.EndPointInfo);
            }
           
            //判断按下点是否为编辑点
            if (m_Canvas.SelectAreaPoint != null)
            {
                // A pressed edit handle becomes the point being changed, and the press position is
                // kept as the offset for dragging it.
                m_Canvas.ChangePointInfo = m_Canvas.SelectAreaPoint;
                if (m_Canvas.ChangeArea != null && m_Canvas.ChangePointInfo != null)
                {
                    m_Canvas.MoveoffsetPt = e.GetPosition(m_Canvas);
                }
            }
            //当前项是否选中
            if (m_Canvas.MoveItem != null && m_Canvas.MoveItem is MapRectangle)
            {
                // The press is forwarded to whichever rectangle the canvas is moving, not
                // necessarily this one.
                if (((MapRectangle)m_Canvas.MoveItem).OnMouseButtonDown != null)
                {
                    ((MapRectangle)m_Canvas.MoveItem).OnMouseButtonDown(m_Canvas.MoveItem, e);
                }
            }
        
        }
        /// <summary>
        /// 鼠标弹起事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            //当前项是否选中
            if (m_Canvas.MoveItem != null && m_Canvas.MoveItem is MapRectangle)
            {
                if (((MapRectangle)m_Canvas.MoveItem).OnMouseButtonUp != null)
                {
                    ((MapRectangle)m_Canvas.MoveItem).OnMouseButtonUp(m_Canvas.MoveItem, e);
                }
            }
            // A drawing was in progress: it is marked finished and changed, and the canvas
            // completes it.
            if (m_Canvas.StartPointInfo != null)
            {
                IndexID = 0;
                IsChange = true;
                m_Canvas.drawOver(this);
            }

            // The shared drag state on the canvas is cleared on every release, whether or not
            // drawing took place.
            m_Canvas.MoveItem = null;
            m_Canvas.ChangeArea = null;
            m_Canvas.ChangePointInfo = null;
            m_Canvas = (MapCanvas)sender;
            m_Canvas.StartPointInfo = null;
            IMouseAction mouseAction = this;
            if (mouseAction != null)
            {
                // Called through IMouseAction, so a MapItemPie, which re-declares the interface,
                // gets a new MapItemPie; the new empty instance handles the next press as a
                // separate shape.
                m_Canvas.MouseAction = mouseAction.Clone();
            }

            m_Canvas.SelectAreaList.Clear();
            // Re-selects the drawing mode that matches this shape's type.
            m_Canvas.UseDrawMethods(m_Canvas.CanvasMapItemManage.GetShowModel(this.GetType()));
        }


        /// <summary>
        /// 鼠标移动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnMouseMove(object sender, MouseEventArgs e)
        {
            //当前项是否选中
            if (OnMouseButtonMove != null)
            {
                // This item's own move listeners run first (MapItemPie relays out its pie here),
                // then the base class and a fresh MapMoveItem handle the move.
                OnMouseButtonMove(sender, e);
            }

            base.OnMouseMove(sender, e);

            //当前项是否选中
            MapMoveItem mapMoveItem = new MapMoveItem(m_Canvas);
            mapMoveItem.OnMouseMove(sender, e);

            m_Canvas = (MapCanvas)sender;
            // While drawing with the left button held, the opposite corner tracks the cursor and
            // all four corners are rebuilt.
            if (e.LeftButton == MouseButtonState.Pressed && m_Canvas.StartPointInfo != null)
            {
                m_Canvas.EndPointInfo = new PointInfo(this, e.GetPosition(m_Canvas));
                IsCanEdit = true;
                DrawRectangle(m_Canvas.StartPointInfo, m_Canvas.EndPointInfo);
            }

            //当前项是否选中
            if (m_Canvas.MoveItem != null && m_Canvas.MoveItem is MapRectangle)
            {
                // The move is also forwarded to the rectangle being moved; if that is this item,
                // its move listeners run a second time.
                if (((MapRectangle)m_Canvas.MoveItem).OnMouseButtonMove != null)
                {
                    ((MapRectangle)m_Canvas.MoveItem).OnMouseButtonMove(m_Canvas.MoveItem, e);
                }
            }
       
            
        }
        /// <returns></returns>
        public IMouseAction Clone()
        {
            // Creates a new empty rectangle on the same canvas; its constructor also turns editing
            // off on every child whose type is not exactly MapRectangle.
            return new MapRectangle(m_Canvas);
        }
        /// <summary>
        /// 编辑绘制的图形
        /// </summary>
        /// <param name="sender"></param>
        public void OperatingCanvas(object sender)
        {
            // Only children whose exact type is MapRectangle become editable; all others,
            // including subclasses, are disabled, and every child is cast to MapItem.
            for (int i = 0; ((MapCanvas)sender).Children.Count > i; i++)
            {
                if (((MapCanvas)sender).Children[i].GetType() == typeof(MapRectangle))
                {
                    ((MapRectangle)((MapCanvas)sender).Children[i]).IsCanEdit = true;
                }
                else
                {
                    ((MapItem)((MapCanvas)sender).Children[i]).IsCanEdit = false;
                }
            }
        }
        /// <summary>
        /// 获取设备位置的参考点
        /// </summary>
        /// <returns></returns>
        public override Point GetPoint()
        {
            // Takes a point whenever it lies left of or above the current pick, skipping points
            // equal to it. For four corners in DrawRectangle's order this ends on the top-left
            // corner in every drag direction, e.g. start (110,80) to end (10,20) goes (110,80) →
            // (110,20) → (10,20). Without points the base reference is used.
            if (m_PointList != null && m_PointList.Count > 0)
            {
                PointInfo referPinfo = m_PointList[0];
                foreach (PointInfo pinfo in m_PointList)
                {
                    if (pinfo.Coordinate != referPinfo.Coordinate)
                    {
                        if (pinfo.Coordinate.X < referPinfo.Coordinate.X || pinfo.Coordinate.Y < referPinfo.Coordinate.Y)
                        {
                            referPinfo = pinfo;
                        }
                    }
                }
                return referPinfo.Coordinate;
            }
            return base.GetPoint();
        }

        /// <summary>
        /// 矩形宽度
        /// </summary>
        public override double Width
        {
            get
            {
                // Only for exactly four geometry points: the X distance between entries 1 and 2;
                // with corners in DrawRectangle's order from (10,20) to (110,80) that is |10 −
                // 110| = 100.
                if (m_PointGeometry.Count == 4 && m_PointGeometry != null && m_PointGeometry.Count > 0)
                {
                    double width = m_PointGeometry[1].Center.X - m_PointGeometry[2].Center.X;
                    width = Math.Abs(width);
                    return width;
                }
                return base.Width;
            }
        }

        /// <summary>
        /// 矩形高度
        /// </summary>
        public override double Height
        {
            get
            {
                if (m_PointGeometry.Count == 4 && m_PointGeometry != null && m_PointGeometry.Count > 0)
                {
                    // The Y distance between entries 0 and 1; for the same corners this is |20 −
                    // 80| = 60.
                    double Height = m_PointGeometry[0].Center.Y - m_PointGeometry[1].Center.Y;
                    Height = Math.Abs(Height);
                    return Height;
                }
                return base.Height;
            }
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="stream"></param>
        public override void SaveData(object sender, MemoryStream stream)
        {
            // Body: int type code with bit 0x08000000 set, int 0, int point count, points scaled
            // against the reference size, int marker 12, a transparency byte, ARGB bytes of Fill,
            // SelectFill and LineBrush, then int length plus extension bytes. The body is written
            // to the stream after a long holding its length.
            MemoryStream memoryStream = new MemoryStream();
            int type = (int)m_Canvas.CanvasMapItemManage.GetShowModel(this.GetType()) | 0x08000000;
            byte[] streamInfo = BitConverter.GetBytes(type);
            memoryStream.Write(streamInfo, 0, streamInfo.Length);

            int result = 0;
            streamInfo = BitConverter.GetBytes(result);
            memoryStream.Write(streamInfo, 0, streamInfo.Length);

            //绘制图元坐标总数
            int pointlength = Points.Count;
            streamInfo = BitConverter.GetBytes(pointlength);
            memoryStream.Write(streamInfo, 0, streamInfo.Length);

            foreach (PointInfo info in Points)
            {
                streamInfo = info.GetBytes(m_ReferWidth, m_ReferHeight);
                memoryStream.Write(streamInfo, 0, streamInfo.Length);
            }

            //剩余长度
            streamInfo = BitConverter.GetBytes(12);
            memoryStream.Write(streamInfo, 0, streamInfo.Length);

            //写入透明度
            memoryStream.WriteByte(m_FillTransparency);

            // Fill, SelectFill and LineBrush must all be SolidColorBrush or the casts throw.
            memoryStream.WriteByte(this.Fill.Color.A);
            memoryStream.WriteByte(this.Fill.Color.R);
            memoryStream.WriteByte(this.Fill.Color.G);
            memoryStream.WriteByte(this.Fill.Color.B);

            memoryStream.WriteByte(this.SelectFill.Color.A);
            memoryStream.WriteByte(this.SelectFill.Color.R);
            memoryStream.WriteByte(this.SelectFill.Color.G);
            memoryStream.WriteByte(this.SelectFill.Color.B);

            memoryStream.WriteByte(this.LineBrush.Color.A);
            memoryStream.WriteByte(this.LineBrush.Color.R);
            memoryStream.WriteByte(this.LineBrush.Color.G);
            memoryStream.WriteByte(this.LineBrush.Color.B);

            if (m_extData == null)
            {
                // Missing extension data is written with length 0.
                m_extData = new byte[0];
            }
            streamInfo = BitConverter.GetBytes(m_extData.Length);
            memoryStream.Write(streamInfo, 0, streamInfo.Length);
            memoryStream.Write(m_extData, 0, m_extData.Length);

            long length = memoryStream.ToArray().Length;
            streamInfo = BitConverter.GetBytes(length);
            stream.Write(streamInfo, 0, streamInfo.Length);

            stream.Write(memoryStream.ToArray(), 0, memoryStream.ToArray().Length);
        }

        /// <summary>
        /// 读取文件
        /// </summary>
        /// <param name="bytes">文件缓存</param>
        /// <param name="isVersion">是否考虑版本问题</param>
        /// <returns></returns>
        public override bool LoadData(byte[] bytes,bool isVersion = false)
        {
            // pos counts 4-byte units, so byte offsets are pos * 4. The int at offset 4, the slot
            // SaveData fills with 0, must equal MapDrawType.Points, or loading returns false
            // before any point is added.
            int pos = 0;
            int length = 4;

            pos++;
            MapDrawType type = (MapDrawType)BitConverter.ToInt32(bytes, pos * length);
            pos++;
            if (type != MapDrawType.Points)
            {
                return false;
            }

            //图形坐标点；
            int pointLength = BitConverter.ToInt32(bytes, pos * length);
            pos++;
            // Each point takes 24 bytes, i.e. 6 units, and is appended to any points already
            // present.
            for (int i = 0; i < pointLength; i++)
            {
                byte[] buffer = new byte[24];
                Array.Copy(bytes, pos * length, buffer, 0, 24);
                Points.Add(new PointInfo(this, buffer));
                pos += 6;
            }

            // With isVersion the marker gates each section: 1 or more rescales the points, 6 or
            // more reads transparency, Fill and SelectFill, 7 or more reads LineBrush, and 12 or
            // more reads the extension data.
            if (isVersion)
            {
                int isFormatPoint = BitConverter.ToInt32(bytes, pos * length);
                pos++;

                if (isFormatPoint >= 1)
                {
                    foreach (PointInfo point in Points)
                    {
                        point.FormatScalePoint(m_ReferWidth, m_ReferHeight);
                    }
                }

                if (isFormatPoint >= 6)
                {
                    // The transparency byte breaks the 4-byte grid: it and the eight fill bytes
                    // take 9 bytes but pos advances by 8, so later reads add 1. E.g. with 4 points
                    // the marker sits at 108, transparency at 112, colours at 113–120, LineBrush
                    // at 121–124, the extension length at 125 and the data from 129, matching
                    // SaveData.
                    m_FillTransparency = bytes[pos * length];
                    System.Windows.Media.Color color = new System.Windows.Media.Color();

                    color.A = bytes[pos * length + 1];
                    color.R = bytes[pos * length + 2];
                    color.G = bytes[pos * length + 3];
                    color.B = bytes[pos * length + 4];

                    Fill = new System.Windows.Media.SolidColorBrush(color);

                    color = new System.Windows.Media.Color();

                    color.A = bytes[pos * length + 5];
                    color.R = bytes[pos * length + 6];
                    color.G = bytes[pos * length + 7];
                    color.B = bytes[pos * length + 8];
                    SelectFill = new System.Windows.Media.SolidColorBrush(color);
                    pos += 2;
                }

                if (isFormatPoint >= 7)
                {
                    System.Windows.Media.Color color2 = new System.Windows.Media.Color();
                    color2.A = bytes[pos * length + 1];
                    color2.R = bytes[pos * length + 2];
                    color2.G = bytes[pos * length + 3];
                    color2.B = bytes[pos * length + 4];
                    LineBrush = new System.Windows.Media.SolidColorBrush(color2);
                    pos++;
                }

                if (isFormatPoint >= 12)
                {
                    // The extension size is read only if its offset lies inside the buffer; the
                    // copy itself relies on the stored size.
                    if (pos * length + 1 < bytes.Length)
                    {
                        int extDataSize = BitConverter.ToInt32(bytes, pos * length + 1);
                        pos++;
                        byte[] extBytes = new byte[extDataSize];
                        Array.Copy(bytes, pos * length + 1, extBytes, 0, extDataSize);
                        m_extData = extBytes;
                    }
                }
            }
            
            // Unlike MapItemPie.LoadData, this does not redraw.
            IsClosed = true;
            return true;
        }

        /// <summary>
        /// 是否支持高级拖动
        /// </summary>
        /// <returns></returns>
        protected virtual bool isChangeSize()
        {
            // Overrides that return false make DrawRectangle leave Points empty and raise no
            // SizeChange.
            return true;
        }
    }
}
