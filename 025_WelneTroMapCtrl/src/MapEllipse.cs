/*
 * Works as a mouse tool that draws a closed four-point area on a MapCanvas. Mouse down adds the
 * shape and records the canvas StartPointInfo, and moves with the left button held set
 * EndPointInfo and rebuild the points. Mouse up finalizes the shape through drawOver and installs
 * a fresh MapEllipse as the canvas MouseAction. The drawing state lives on the canvas
 * (StartPointInfo, EndPointInfo, ChangeArea, ChangePointInfo, MoveItem, DeleItem, SelectAreaPoint)
 * and is shared with MapMoveItem and MapItemArea, which receive the same events. SaveData writes
 * the points as a length-prefixed record that LoadData reads without the prefix.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WelneTro.MapCtrl
{
    public class MapEllipse : MapItemArea, IMouseAction
    {
        /// <summary>
        /// Setting either field through its property calls ReDraw. The mouse handlers use the
        /// canvas StartPointInfo and EndPointInfo instead.
        /// </summary>
        private PointInfo m_StartPoint;
        private PointInfo m_EndPoint;

        /// <summary>
        /// These are translucent black and translucent yellow fills.
        /// </summary>
        private Brush m_FillBrush = new SolidColorBrush(Color.FromArgb(40, 0, 0, 0));
        private Brush m_SelectFillBrush = new SolidColorBrush(Color.FromArgb(30, 250, 250, 0));

        public MapEllipse(MapCanvas canvas)
            : base(canvas)
        {

        }

        /// <summary>
        /// Points are cleared first, so repeated calls during a drag replace the shape instead of
        /// growing it. The corners go start, (start.X, end.Y), end, (end.X, start.Y) around the box
        /// without crossing. A start of (10,20) and an end of (50,60) give (10,20), (10,60),
        /// (50,60), (50,20). Both passed points are changed to Radian 90.
        /// </summary>
        public void DrawEllipse(PointInfo startPointInfo, PointInfo endPointInfo)
        {
            Points.Clear();
            Points.Add(startPointInfo);
            startPointInfo.Radian = 90;

            PointInfo p3 = new PointInfo((MapItemArea)base.GetShowObject(), new Point(startPointInfo.Coordinate.X, endPointInfo.Coordinate.Y), 90);
            Points.Add(p3);

            PointInfo p4 = new PointInfo((MapItemArea)base.GetShowObject(), new Point(endPointInfo.Coordinate.X, startPointInfo.Coordinate.Y), 90);

            endPointInfo.Radian = 90;
            Points.Add(endPointInfo);
            Points.Add(p4);

            
            IsClosed = true;
        }

        public PointInfo StartPoint
        {
            get { return m_StartPoint; }
            set { m_StartPoint = value; ReDraw(); }
        }

        public PointInfo EndPoint
        {
            get { return m_EndPoint; }
            set { m_EndPoint = value; ReDraw(); }
        }

        public override Visual GetShowObject()
        {
            return this;
        }

        public event MouseButtonEventHandler OnMouseButtonDown;
        public event MouseButtonEventHandler OnMouseButtonUp;
        public event MouseEventHandler OnMouseButtonMove;
        
        /// <summary>
        /// The event first goes to a temporary MapMoveItem. Nothing more happens without a
        /// BackImage or a left press. When no drawing, edit or move is in progress, a new shape
        /// begins.
        /// </summary>
        public void OnMouseDown(Object sender, MouseButtonEventArgs e)
        {
            m_Canvas = (MapCanvas)sender;
            MapMoveItem MapmoveItem = new MapMoveItem(m_Canvas);
            MapmoveItem.OnMouseDown(sender, e);
            if (m_Canvas.BackImage == null)
            { return; }
            if (e.LeftButton != MouseButtonState.Pressed)
            { return; }

            if (m_Canvas.StartPointInfo == null && m_Canvas.ChangeArea == null && m_Canvas.ChangePointInfo == null && m_Canvas.MoveItem == null)
            {
                m_Canvas.Children.Add(GetShowObject());
                m_Canvas.DeleItem = this;
                e.GetPosition(m_Canvas);
                m_Canvas.StartPointInfo = new PointInfo(this, e.GetPosition(m_Canvas));
                // Passing the same point twice gives four identical corners until the mouse moves.
                DrawEllipse(m_Canvas.StartPointInfo, m_Canvas.StartPointInfo);
            }
            else if (m_Canvas.StartPointInfo != null && m_Canvas.StartPointInfo != m_Canvas.EndPointInfo)
            {
                m_Canvas.EndPointInfo = new PointInfo(this, e.GetPosition(m_Canvas));
                DrawEllipse(m_Canvas.StartPointInfo, m_Canvas.EndPointInfo);
            }

            // A selected area point becomes the point being changed, and the press position is
            // stored as the move offset while an area is being changed.
            if (m_Canvas.SelectAreaPoint != null)
            {
                m_Canvas.ChangePointInfo = m_Canvas.SelectAreaPoint;
                if (m_Canvas.ChangeArea != null && m_Canvas.ChangePointInfo != null)
                {
                    m_Canvas.MoveoffsetPt = e.GetPosition(m_Canvas);
                }
            }

            // Only a MoveItem that is a MapEllipse with a subscribed handler gets the press
            // forwarded.
            if (m_Canvas.MoveItem != null && m_Canvas.MoveItem is MapEllipse && ((MapEllipse)m_Canvas.MoveItem).OnMouseButtonDown != null)
            {
                ((MapEllipse)m_Canvas.MoveItem).OnMouseButtonDown(m_Canvas.MoveItem, e);
            }
        }

        /// <summary>
        /// m_Canvas is read before it is reassigned from sender, so it must already refer to a
        /// canvas from construction or an earlier press.
        /// </summary>
        public void OnMouseMove(Object sender, MouseEventArgs e)
        {

            if (m_Canvas.MoveItem != null && m_Canvas.MoveItem is MapEllipse && ((MapEllipse)m_Canvas.MoveItem).OnMouseButtonMove != null)
            {
                ((MapEllipse)m_Canvas.MoveItem).OnMouseButtonMove(m_Canvas.MoveItem, e);
            }

            // Temporary MapItemArea and MapMoveItem instances receive the move so their
            // canvas-level handling runs too.
            MapItemArea item = new MapItemArea(m_Canvas);
            item.OnMouseMove(sender, e);
            MapMoveItem MapmoveItem = new MapMoveItem(m_Canvas);
            MapmoveItem.OnMouseMove(sender, e);

            
            m_Canvas = (MapCanvas)sender;

            // While the left button is held after a start, each move rebuilds the four corners
            // from the start point to the current position.
            if (e.LeftButton == MouseButtonState.Pressed && m_Canvas.StartPointInfo != null)
            {
                m_Canvas.EndPointInfo = new PointInfo(this, e.GetPosition(m_Canvas));
                IsCanEdit = true;
                DrawEllipse(m_Canvas.StartPointInfo, m_Canvas.EndPointInfo);
            }
        }

        /// <summary>
        /// If drawing has started, the shape is finalized on the canvas. The canvas edit state is
        /// then cleared and a fresh tool installed, so the next press draws a new shape.
        /// </summary>
        public void OnMouseUp(Object sender, MouseButtonEventArgs e)
        {
            if (m_Canvas.StartPointInfo != null)
            {
                IndexID = 0;
                IsChange = true;
                m_Canvas.drawOver(this);
            }

            if (m_Canvas.MoveItem != null && m_Canvas.MoveItem is MapEllipse && ((MapEllipse)m_Canvas.MoveItem).OnMouseButtonUp != null)
            {
                ((MapEllipse)m_Canvas.MoveItem).OnMouseButtonUp(m_Canvas.MoveItem, e);
            }


            m_Canvas.ChangeArea = null; m_Canvas.ChangePointInfo = null;
            m_Canvas = (MapCanvas)sender;
            m_Canvas.StartPointInfo = null;
            m_Canvas.MouseAction = new MapEllipse(m_Canvas);
            m_Canvas.SelectAreaList.Clear();

        }

        /// <summary>
        /// The clone has the same canvas and no points.
        /// </summary>
        public IMouseAction Clone()
        {
            return new MapEllipse(m_Canvas);
        }


        #region IMapItem 成员

        /// <summary>
        /// MapEllipse children become editable and all other children are cast to MapItem and made
        /// read-only. Every child must therefore be a MapItem.
        /// </summary>
        public void OperatingCanvas(Object sender)
        {
            for (int i = 0; ((MapCanvas)sender).Children.Count > i; i++)
            {
                if (((MapCanvas)sender).Children[i] is MapEllipse)
                { ((MapEllipse)((MapCanvas)sender).Children[i]).IsCanEdit = true; }
                else
                {
                    ((MapItem)((MapCanvas)sender).Children[i]).IsCanEdit = false;
                }
            }
        }

        /// <summary>
        /// The record is an int64 byte length L, then L bytes: the int32 show-model code from
        /// CanvasMapItemManage, an int32 draw type of 0, the int32 point count and each point's
        /// bytes scaled by the canvas size. If each point writes the 24 bytes LoadData reads, four
        /// points give L = 12 + 96 = 108.
        /// </summary>
        public void SaveData(object sender, System.IO.MemoryStream stream)
        {
            System.IO.MemoryStream byt = new System.IO.MemoryStream();
            int drewtype = (int)m_Canvas.CanvasMapItemManage.GetShowModel(GetType());
            byte[] datebyt;
            datebyt = BitConverter.GetBytes(drewtype);
            byt.Write(datebyt, 0, datebyt.Length);
            int drawdata = 0;                       //绘图类型

            datebyt = BitConverter.GetBytes(drawdata);              //加入绘图类型
            byt.Write(datebyt, 0, datebyt.Length);
            int pointCount = Points.Count;
            datebyt = BitConverter.GetBytes(pointCount);
            byt.Write(datebyt, 0, datebyt.Length);
            foreach (PointInfo p in Points)
            {
                datebyt = p.GetBytes(m_Canvas.Width, m_Canvas.Height);
                byt.Write(datebyt, 0, datebyt.Length);
            }

            long imglength = byt.ToArray().Length;
            datebyt = BitConverter.GetBytes(imglength);
            stream.Write(datebyt, 0, datebyt.Length);
            stream.Write(byt.ToArray(), 0, byt.ToArray().Length);
        }

        /// <summary>
        /// The bytes start after the int64 prefix. The word at byte 0 is skipped and the draw type
        /// is read at byte 4; any other type returns with no points added. The count is at byte 8,
        /// and points start at byte 12 and take 24 bytes, or six words, each. Points are appended,
        /// not replaced.
        /// </summary>
        public void LoadData(byte[] bytes, bool isVersion = false)
        {
            int index = 0;
            int wz = 4;
            index++;                         //跳过绘图模式
            MapDrawType drawType = (MapDrawType)BitConverter.ToInt32(bytes, index * wz);
            index++;                         //绘图类型
            if (drawType != MapDrawType.Ellipse)
            { return; }
            int count = BitConverter.ToInt32(bytes, index * wz);
            index++;

            for (int i = 0; i < count; i++)         //  24  6
            {
                byte[] bun = new byte[24];
                Array.Copy(bytes, index * wz, bun, 0, bun.Length);
                Points.Add(new PointInfo(this, bun));
                index = index + 6;
            }
            // The version word follows the last point, at byte 108 for four points. A value of 1
            // or more rescales every point to the canvas width and height.
            if (isVersion)
            {
                int tempalader = BitConverter.ToInt32(bytes, index * wz);
                if (tempalader >= 1)
                {
                    foreach (PointInfo p in Points)
                    {
                        p.FormatScalePoint(m_Canvas.Width, m_Canvas.Height);
                    }
                }
            }
            IsClosed = true;
        }

        #endregion
    }
}
