/*
 * Groups several MapItems on a MapCanvas so they are drawn, moved and resized as one item.
 * Combination or LoadData fills the child list and sets the group's rectangle to the children's
 * bounding box; ReDraw then outlines the group and each child. Mouse down near a corner (within 3
 * px) picks a resize direction, otherwise a drag moves the group; mouse move turns each pointer
 * delta into either a SetPoint that shifts every child or an editSize that scales children in
 * proportion. SaveData writes the children's IndexIDs, and LoadData finds them again among the
 * canvas children and re-runs Combination.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;

namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 组控件
    /// </summary>
    public class MapItemGroup : MapItem, IMouseAction
    {
        /// <summary>
        /// Assigned only in Combination and LoadData, so members that walk it need one of those to
        /// have run first.
        /// </summary>
        private List<MapItem> m_ChildMapItem;                                    //存放组内控件
        /// <summary>
        /// Drag state: m_IsCanMove is true between a left-button down and the next up, m_Point
        /// holds the last pointer position in canvas coordinates, and m_SizeChangeDir says which
        /// corner is being dragged, None meaning a plain move.
        /// </summary>
        private bool m_IsCanMove = false;
        private Point m_Point;
        private SizeChangeDirection m_SizeChangeDir = SizeChangeDirection.None;
        /// <summary>
        /// Combination sets this to false when any grouped item is a MapTable, which makes ReDraw
        /// fill the outlines transparently.
        /// </summary>
        private bool m_IsShowRange = true;//是否显示组的范围

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="canvas">画布</param>
        public MapItemGroup(MapCanvas canvas)
            : base(canvas)
        {

        }
        #endregion

        #region 属性
        /// <summary>
        /// 获取组内控件列表
        /// </summary>
        public List<MapItem> ChildMapItem
        {
            get
            {
                return m_ChildMapItem;
            }
        }

        public bool IsShowRange
        {
            get { return m_IsShowRange; }
            set { m_IsShowRange = value; }
        }
        #endregion

        #region 基本方法
        /// <summary>
        /// 添加子节点
        /// </summary>
        /// <param name="mapitem">添加的节点</param>
        public void AddChildMapItem(MapItem mapitem)
        {
            // Unlike Combination, this does not change the child's GroupIndex or IsCanEdit and
            // does not recompute the group's bounds.
            m_ChildMapItem.Add(mapitem);
            ReDraw();
        }
        //将组内控件设为不可编辑
        public void EditGroupItem()
        {
            foreach (MapItem temp in m_ChildMapItem)
            {
                temp.IsCanEdit = false;
            }
        }
        /// <summary>
        /// 是否为可编辑状态
        /// </summary>
        public override bool IsCanEdit
        {
            get
            {
                return base.IsCanEdit;
            }
            set
            {
                // Redraws at once so the outlines appear or vanish as soon as edit mode changes.
                base.IsCanEdit = value;
                ReDraw();
            }
        }

        public override void ReDraw()
        {
            // Every path draws between RenderOpen and the Close at the end, so the group's
            // previous content is replaced on each call.
            DrawingContext dct = RenderOpen();
            if (IsCanEdit)
            {
                //将颜色转为带透明色
                BrushConverter brushConvert = new BrushConverter();
                if (m_IsShowRange)
                {
                    dct.DrawRectangle((Brush)brushConvert.ConvertFromString("#506C6C6C"), new Pen(Brushes.CornflowerBlue, 1), new Rect(m_Pt, m_Size));
                    foreach (MapItem temp in m_ChildMapItem)
                    {
                        dct.DrawRectangle((Brush)brushConvert.ConvertFromString("#506C6C6C"), new Pen(Brushes.Blue, 0.5), new Rect(temp.GetPoint(), new Size(temp.Width, temp.Height)));
                    }
                }
                else
                {
                    dct.DrawRectangle(Brushes.Transparent, new Pen(Brushes.CornflowerBlue, 1), new Rect(m_Pt, m_Size));
                    foreach (MapItem temp in m_ChildMapItem)
                    {
                        dct.DrawRectangle(Brushes.Transparent, new Pen(Brushes.Blue, 0.5), new Rect(temp.GetPoint(), new Size(temp.Width, temp.Height)));
                    }
                }
                // The four handles are 3x3 squares around each corner; with the group at (10,10)
                // and ActualWidth 50, the top-right one spans x 59 to 62 and y 8 to 11.
                if (m_IsDelete)
                {
                    Pen pen = new Pen();
                    pen.Thickness = 1;
                    pen.Brush = Brushes.Blue;
                    Point tempPt = GetPoint();
                    dct.DrawRectangle(Brushes.Transparent, pen, new Rect(tempPt.X - 2, tempPt.Y - 2, 3, 3));
                    dct.DrawRectangle(Brushes.Transparent, pen, new Rect(tempPt.X + ActualWidth - 1, tempPt.Y - 2, 3, 3));
                    dct.DrawRectangle(Brushes.Transparent, pen, new Rect(tempPt.X + ActualWidth - 1, tempPt.Y + ActualHeight - 1, 3, 3));
                    dct.DrawRectangle(Brushes.Transparent, pen, new Rect(tempPt.X - 2, tempPt.Y + ActualHeight - 1, 3, 3));
                }
            }
            else
            {
                BrushConverter brushConvert = new BrushConverter();
                // Out of edit mode the rectangles get no brush and no pen, so nothing visible is
                // drawn.
                dct.DrawRectangle(null, null, new Rect(m_Pt, m_Size));
                foreach (MapItem temp in m_ChildMapItem)
                {
                    dct.DrawRectangle(null, null, new Rect(temp.GetPoint(), new Size(temp.Width, temp.Height)));
                }
            }
            dct.Close();
        }


        /// <summary>
        /// 重置组内部所属图层下标
        /// </summary>
        public void ResetChildGroupIndex()
        {

            // Every child stores the group's current position in the canvas Children collection,
            // so this must run again whenever that position changes.
            foreach (MapItem temp in m_ChildMapItem)
            {
                temp.GroupIndex = m_Canvas.Children.IndexOf(this);
            }
        }
        #endregion

        #region 组合同解组

        /// <summary>
        /// 组合控件
        /// </summary>
        /// <param name="valueItems">要组合的一组控件</param>
        /// <returns>是否成功</returns>
        public bool Combination(List<MapItem> valueItems)
        {
            // Key, IndexID and IsChange are reset before the input is checked, so an empty or null
            // list returns false with those already changed and the child list untouched.
            Key = "0;0;0;0";
            IndexID = 0;
            IsChange = true;
            if (valueItems == null || valueItems.Count == 0)
            {
                return false;
            }
            Double minWidth = Double.NaN;
            Double minHeight = Double.NaN;
            Double maxWidth = Double.NaN;
            Double maxHeight = Double.NaN;
            m_ChildMapItem = new List<MapItem>();
            foreach (MapItem temp in valueItems)
            {
                temp.IsCanEdit = false;
                temp.GroupIndex = m_Canvas.Children.IndexOf(this);
                // A duplicate item is added once, but it still takes part in the bounds.
                if (!m_ChildMapItem.Contains(temp))
                {
                    m_ChildMapItem.Add(temp);
                }
                if (temp != null)
                {
                    Point tempPt = temp.GetPoint();
                    // NaN marks "no value yet", so the first item sets all four bounds and later
                    // ones only widen them.
                    if (Double.IsNaN(minWidth))
                    {
                        minWidth = tempPt.X;
                    }
                    if (Double.IsNaN(minHeight))
                    {
                        minHeight = tempPt.Y;
                    }
                    if (tempPt.X < minWidth)
                    {
                        minWidth = tempPt.X;
                    }
                    if (tempPt.Y < minHeight)
                    {
                        minHeight = tempPt.Y;
                    }
                    Double mw = tempPt.X + temp.Width;
                    Double mh = tempPt.Y + temp.Height;
                    if (Double.IsNaN(maxWidth))
                    {
                        maxWidth = mw;
                    }
                    if (Double.IsNaN(maxHeight))
                    {
                        maxHeight = mh;
                    }
                    if (maxWidth < mw)
                    {
                        maxWidth = mw;
                    }
                    if (maxHeight < mh)
                    {
                        maxHeight = mh;
                    }

                }
            }
            // Example: a child at (10,20) sized 30x40 and one at (50,5) sized 10x10 give min
            // (10,5) and max (60,60), so the group sits at (10,5) with size 50x55.
            if (!Double.IsNaN(maxWidth) && !Double.IsNaN(maxHeight))
            {
                m_Size = new Size(maxWidth - minWidth, maxHeight - minHeight);
                m_Pt = new Point(minWidth, minHeight);
            }
            bool mStatus = false;
            // A single MapTable anywhere in the input is enough to switch the range fill off.
            foreach (MapItem temp in valueItems)
            {
                if (temp is MapTable)
                {
                    mStatus = true;
                }
            }
            if (mStatus)
            {
                m_IsShowRange = false;
            }
            ReDraw();
            return true;
        }

        /// <summary>
        /// 解组控件
        /// </summary>
        public void UnCombination()
        {
            // Children stay on the canvas and only lose their link (GroupIndex -1); the group
            // itself is handed to the canvas delete list and removed from Children.
            foreach (MapItem temp in m_ChildMapItem)
            {
                temp.GroupIndex = -1;
            }
            m_ChildMapItem.Clear();
            m_Canvas.AddDeleteItem(this);
            m_Canvas.Children.Remove(this);
        }
        #endregion

        #region 鼠标事件

        public event MouseButtonEventHandler OnMouseButtonDown;


        public event MouseButtonEventHandler OnMouseButtonUp;
        public event MouseEventHandler OnMouseButtonMove;
        public void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_IsCanMove = false;
        }

        public void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A right-button press leaves m_IsCanMove and the direction as they were.
            if (e.RightButton == MouseButtonState.Pressed)
            {
                return;
            }
            m_IsCanMove = true;
            m_Point = e.GetPosition(m_Canvas);

            // Corners are tested in the order left-up, right-up, right-down, left-down, each with
            // a strict 3 px tolerance; with m_Pt (100,100), size 50x20 and a press at (148,121),
            // the gaps to the right-down corner are 2 and 1, so the drag resizes from there.
            if (Math.Abs(m_Point.X - m_Pt.X) < 3 && Math.Abs(m_Point.Y - m_Pt.Y) < 3)
            {
                m_SizeChangeDir = SizeChangeDirection.LeftUp;
                return;
            }
            if (Math.Abs(m_Point.X - (m_Pt.X + m_Size.Width)) < 3 && Math.Abs(m_Point.Y - m_Pt.Y) < 3)
            {
                m_SizeChangeDir = SizeChangeDirection.RightUp;
                return;
            }
            if (Math.Abs(m_Point.X - (m_Pt.X + m_Size.Width)) < 3 && Math.Abs(m_Point.Y - (m_Pt.Y + m_Size.Height)) < 3)
            {
                m_SizeChangeDir = SizeChangeDirection.RightDown;
                return;
            }
            if (Math.Abs(m_Point.X - m_Pt.X) < 3 && Math.Abs(m_Point.Y - (m_Pt.Y + m_Size.Height)) < 3)
            {
                m_SizeChangeDir = SizeChangeDirection.LeftDown;
                return;
            }
            m_SizeChangeDir = SizeChangeDirection.None;
        }

        public void OnMouseMove(object sender, MouseEventArgs e)
        {
            // MapTable children get every move event first, even when no drag is in progress.
            foreach (MapItem temp in m_ChildMapItem)
            {
                MapTable mTable = temp as MapTable;
                if (mTable != null)
                {
                    mTable.OnMouseMove(sender, e);
                }
            }
            if (!m_IsCanMove)
            {
                return;
            }

            Point tempPt = e.GetPosition(m_Canvas);
            // m_Point is overwritten straight after, so each event carries only the step since the
            // previous one, not the distance from the press.
            Vector scanlPoint = tempPt - m_Point;
            m_Point = tempPt;
            if (m_IsCanMove && m_SizeChangeDir == SizeChangeDirection.None)
            {
                Point newPoint = new Point(GetPoint().X + scanlPoint.X, GetPoint().Y + scanlPoint.Y);
                SetPoint(newPoint, true);
            }
            else if (m_SizeChangeDir != SizeChangeDirection.None)
            {
                editSize(scanlPoint);
            }

            // The cursor test runs after the move or resize, against the updated position and
            // size, and falls back to the four-way move cursor.
            if (Math.Abs(m_Point.X - m_Pt.X) < 3 && Math.Abs(m_Point.Y - m_Pt.Y) < 3)
            {
                m_Canvas.Cursor = Cursors.SizeNWSE;
                return;
            }
            if (Math.Abs(m_Point.X - (m_Pt.X + m_Size.Width)) < 3 && Math.Abs(m_Point.Y - m_Pt.Y) < 3)
            {
                m_Canvas.Cursor = Cursors.SizeNESW;
                return;
            }
            if (Math.Abs(m_Point.X - (m_Pt.X + m_Size.Width)) < 3 && Math.Abs(m_Point.Y - (m_Pt.Y + m_Size.Height)) < 3)
            {
                m_Canvas.Cursor = Cursors.SizeNWSE;
                return;
            }
            if (Math.Abs(m_Point.X - m_Pt.X) < 3 && Math.Abs(m_Point.Y - (m_Pt.Y + m_Size.Height)) < 3)
            {
                m_Canvas.Cursor = Cursors.SizeNESW;
                return;
            }
            m_Canvas.Cursor = Cursors.SizeAll;
        }

        public override void SetPoint(Point pt, bool bReDraw = false)
        {
            // Children are shifted by the same offset before the base class moves the group, so
            // they keep their positions relative to the group.
            Vector scanlPoint = pt - GetPoint();
            setAllPoint(scanlPoint);
            base.SetPoint(pt, bReDraw);
        }
        #endregion

        #region 组合改变
        private void setAllPoint(Vector scanlPoint)
        {
            foreach (MapItem temp in m_ChildMapItem)
            {
                temp.IsChange = true;
                Point tempPt = temp.GetPoint();
                tempPt = new Point(tempPt.X + scanlPoint.X, tempPt.Y + scanlPoint.Y);
                temp.SetPoint(tempPt, true);
            }
        }
        private void setNewPoint(Vector scanlPoint)
        {
            Point newPoint = new Point(GetPoint().X + scanlPoint.X, GetPoint().Y + scanlPoint.Y);
            SetPoint(newPoint, true);
        }

        private void editSize(Vector scanel)
        {
            Point pt = GetPoint();
            // Each branch only applies the change when the new width and height both stay above
            // zero; otherwise size and children stay as they are.
            if (m_SizeChangeDir == SizeChangeDirection.None)
            {
                return;
            }
            if (m_SizeChangeDir == SizeChangeDirection.RightDown)
            {
                // chanageChildSize runs before m_Size is updated, so it scales from the sizes in
                // force before this step.
                if (m_Size.Height + scanel.Y > 0 && m_Size.Width + scanel.X > 0)
                {
                    chanageChildSize(scanel);
                    m_Size.Height += scanel.Y;
                    m_Size.Width += scanel.X;
                }
            }
            else if (m_SizeChangeDir == SizeChangeDirection.LeftUp)
            {
                // Dragging the top-left corner by (-10,-10) grows the size by 10 each way and
                // moves the origin by (-10,-10); the SetPoint call then also shifts every child by
                // that offset, so a child at the old origin ends up at the new one.
                if (m_Size.Height - scanel.Y > 0 && m_Size.Width - scanel.X > 0)
                {
                    chanageChildSize(new Vector(scanel.X * -1, scanel.Y * -1));
                    m_Size.Height -= scanel.Y;
                    m_Size.Width -= scanel.X;
                    pt.Y += scanel.Y;
                    pt.X += scanel.X;
                }
                SetPoint(pt, false);
            }
            else if (m_SizeChangeDir == SizeChangeDirection.RightUp)
            {
                // The top edge moves with the pointer (pt.Y) while the left edge stays, so height
                // changes by -Y and width by +X.
                if (m_Size.Height - scanel.Y > 0 && m_Size.Width + scanel.X > 0)
                {
                    chanageChildSize(new Vector(scanel.X, scanel.Y * -1));
                    m_Size.Height -= scanel.Y;
                    m_Size.Width += scanel.X;
                    pt.Y += scanel.Y;
                }
                SetPoint(pt, false);
            }
            else if (m_SizeChangeDir == SizeChangeDirection.LeftDown)
            {
                if (m_Size.Height + scanel.Y > 0 && m_Size.Width - scanel.X > 0)
                {
                    chanageChildSize(new Vector(scanel.X * -1, scanel.Y));
                    m_Size.Height += scanel.Y;
                    m_Size.Width -= scanel.X;
                    pt.X += scanel.X;
                }
                SetPoint(pt, false);
            }
            // Children are redrawn by their own SetPoint and SetSize calls; this call redraws the
            // group outline.
            ReDraw();
        }

        private void chanageChildSize(Vector vet)
        {
            //改变范围
            foreach (MapItem temp in m_ChildMapItem)
            {
                temp.IsChange = true;
                // Each child takes a share of the change equal to its share of the group; with
                // group width 100 and child width 20, a 10 px change adds 2 to the child.
                Double rWidth = temp.Width / Width;
                Double rHeight = temp.Height / Height;
                MapItemImage mImage = temp as MapItemImage;
                if (mImage != null)
                {
                    // A MapItemImage receives the scaled deltas, while a MapTable gets an absolute
                    // new Size; other item types are only moved.
                    mImage.SetSize(rWidth * vet.X, rHeight * vet.Y, false, true);
                }
                else if (temp is MapTable)
                {
                    Size size = new Size(temp.Width + rWidth * vet.X, temp.Height + rHeight * vet.Y);
                    temp.SetSize(size, true);
                }

                Point pt = GetPoint();
                Point tempPt = temp.GetPoint();
                // The child's offset from the group origin grows in the same ratio: offset 50 in a
                // group 100 wide, with a 10 px change, becomes 55.
                Double rX = (tempPt.X - pt.X) / Width;
                Double rY = (tempPt.Y - pt.Y) / Height;
                tempPt.X += rX * vet.X;
                tempPt.Y += rY * vet.Y;
                temp.SetPoint(tempPt, true);
            }
        }
        #endregion

        public void KeyDown(object sender, KeyEventArgs e)
        {

        }

        public void OperatingCanvas(object sender)
        {

        }

        public IMouseAction Clone()
        {
            // Returns a new empty group on the same canvas; no children or geometry are copied.
            return new MapItemGroup(m_Canvas);
        }
        #region 数据存储

        public override void SaveData(object sender, System.IO.MemoryStream stream)
        {
            // The block is written as an 8-byte length (the long from MemoryStream.Length), then
            // the show-model int, the child count and each child's IndexID.
            System.IO.MemoryStream shortMem = new System.IO.MemoryStream();
            ShowModel showModel = m_Canvas.CanvasMapItemManage.GetShowModel(this.GetType());
            byte[] bytes = BitConverter.GetBytes((int)showModel);
            shortMem.Write(bytes, 0, bytes.Length);
            bytes = BitConverter.GetBytes(m_ChildMapItem.Count);
            shortMem.Write(bytes, 0, bytes.Length);
            foreach (MapItem item in m_ChildMapItem)
            {
                bytes = BitConverter.GetBytes(item.IndexID);
                shortMem.Write(bytes, 0, bytes.Length);
            }
            bytes = BitConverter.GetBytes(shortMem.Length);
            stream.Write(bytes, 0, bytes.Length);
            bytes = shortMem.ToArray();
            stream.Write(bytes, 0, bytes.Length);
        }

        public override bool LoadData(byte[] bytes, bool isVersion = false)
        {
            m_ChildMapItem = new List<MapItem>();

            // Offset 4 skips the show-model int, so bytes must start at that field; each child ID
            // is read as an 8-byte Int64.
            int offset = 4;
            int count = BitConverter.ToInt32(bytes, offset);
            offset += 4;
            List<Int64> muids = new List<Int64>();
            for (int i = 0; i < count; i++)
            {
                Int64 temp = BitConverter.ToInt64(bytes, offset);
                muids.Add(temp);
                offset += 8;
            }
            // Children are collected in canvas order, not saved order, and IDs with no matching
            // item on the canvas are dropped.
            foreach (Visual visual in m_Canvas.Children)
            {
                MapItem item = visual as MapItem;
                if (item != null && muids.Contains(item.IndexID))
                {
                    m_ChildMapItem.Add(item);
                }
            }

            // If no child was found, Combination returns false and the group keeps an empty list;
            // base.LoadData runs in either case.
            Combination(m_ChildMapItem);
            return base.LoadData(bytes, isVersion);
        }
        #endregion
    }
}
