/*
 * Implements the edit mode for items on a MapCanvas. A left press either grabs a control point of
 * the selected image or selects the hit item, and holding Ctrl adds to the canvas's selection list
 * instead of replacing it. Later moves resize that image, shift an area by the mouse delta, or
 * drag any other item kept inside the canvas, and release ends either action. All selection and
 * drag state lives on the canvas (SelectItem, DragItem, DeleItem, DragSz, MouseStartPoint), and
 * each mouse handler rebinds m_Canvas from its sender, so KeyDown acts on the canvas last set.
 */
using System.Windows;
using System.Windows.Input;

namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 编辑图元：点选（Ctrl 多选）、拖动、拖动控制点改变大小、Delete 删除。
    /// </summary>
    public class MapEditItem : MapItem, IMouseAction
    {
        public event MouseButtonEventHandler OnMouseButtonDown;
        public event MouseButtonEventHandler OnMouseButtonUp;
        public event MouseEventHandler OnMouseButtonMove;

        public MapEditItem(MapCanvas canvas)
            : base(canvas)
        {
        }

        public void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            m_Canvas = (MapCanvas)sender;
            if (e.ChangedButton != MouseButton.Left)
                return;
            Point point = e.GetPosition(m_Canvas);

            // 先看是否点中已选图片的控制点
            MapItemImage selectImage = m_Canvas.SelectItem as MapItemImage;
            // A control-point hit takes priority over item selection; clearing DragItem makes the
            // following moves resize the image instead of dragging it.
            if (selectImage != null && selectImage.IsCanEdit)
            {
                int index = selectImage.HitPointsGeometry(point);
                if (index >= 0)
                {
                    selectImage.SelectPointIndex = index;
                    m_Canvas.DragItem = null;
                    return;
                }
            }

            MapItem item = m_Canvas.HitItem;
            bool isMulti = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            // Without Ctrl the old selection is dropped; the hit item is not unmarked here because
            // it is marked as main again below.
            if (!isMulti)
            {
                foreach (MapItem selected in m_Canvas.SelectMapItems)
                {
                    if (selected != item)
                        selected.IsMainSelect = false;
                }
                m_Canvas.SelectMapItems.Clear();
            }
            // Clicking empty space, the background image or a non-editable item clears the
            // selection, the delete target and the drag; with Ctrl held, the current main item
            // stays marked.
            if (item == null || item == m_Canvas.BackImage || !item.IsCanEdit)
            {
                if (m_Canvas.SelectItem != null && !isMulti)
                    m_Canvas.SelectItem.IsMainSelect = false;
                m_Canvas.SelectItem = null;
                m_Canvas.DeleItem = null;
                m_Canvas.DragItem = null;
                return;
            }

            if (m_Canvas.SelectItem != null && m_Canvas.SelectItem != item && !isMulti)
                m_Canvas.SelectItem.IsMainSelect = false;
            if (!m_Canvas.SelectMapItems.Contains(item))
                m_Canvas.SelectMapItems.Add(item);
            m_Canvas.SelectItem = m_Canvas.DeleItem = m_Canvas.DragItem = item;
            item.IsMainSelect = true;
            // 记下按下点在图元内的偏移，拖动时图元不跳到鼠标处
            m_Canvas.DragSz = new Size(point.X - item.GetPoint().X, point.Y - item.GetPoint().Y);
            m_Canvas.MouseStartPoint = point;
        }

        public void OnMouseMove(object sender, MouseEventArgs e)
        {
            m_Canvas = (MapCanvas)sender;
            if (e.LeftButton != MouseButtonState.Pressed)
                return;
            Point point = e.GetPosition(m_Canvas);

            MapItemImage selectImage = m_Canvas.SelectItem as MapItemImage;
            if (selectImage != null && selectImage.SelectPointIndex >= 0)
            {
                selectImage.ChangeImageSize(point, selectImage.SelectPointIndex);
                selectImage.IsChange = true;
                return;
            }

            MapItem item = m_Canvas.DragItem;
            if (item == null)
                return;
            MapItemArea area = item as MapItemArea;
            if (area != null)
            {
                // Areas move by the delta since the previous move, so MouseStartPoint is advanced
                // each time to keep the deltas from adding up.
                area.MoveCanves(point - m_Canvas.MouseStartPoint);
                m_Canvas.MouseStartPoint = point;
            }
            else
            {
                // The item's top-left is the mouse minus the press offset: with DragSz (10, 10), a
                // mouse at (200, 80) puts the item at (190, 70).
                Point pt = new Point(point.X - m_Canvas.DragSz.Width, point.Y - m_Canvas.DragSz.Height);
                // 图元保持在画布范围内
                if (pt.X > m_Canvas.Bounds.Width - item.Width) pt.X = m_Canvas.Bounds.Width - item.Width;
                if (pt.Y > m_Canvas.Bounds.Height - item.Height) pt.Y = m_Canvas.Bounds.Height - item.Height;
                // The lower bounds are applied after the upper ones, so an item larger than the
                // canvas ends pinned at 0.
                if (pt.X < 0) pt.X = 0;
                if (pt.Y < 0) pt.Y = 0;
                item.SetPoint(pt, true);
            }
            item.IsChange = true;
        }

        public void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_Canvas = (MapCanvas)sender;
            MapItemImage selectImage = m_Canvas.SelectItem as MapItemImage;
            // Resetting the index to -1 ends resizing, and clearing DragItem ends a drag.
            if (selectImage != null && selectImage.SelectPointIndex >= 0)
                selectImage.SelectPointIndex = -1;
            m_Canvas.DragItem = null;
        }

        public void KeyDown(object sender, KeyEventArgs e)
        {
            // Only the item picked by the last press is deleted; it is also removed from the
            // selection list and from SelectItem.
            if (e.Key != System.Windows.Input.Key.Delete || m_Canvas.DeleItem == null)
                return;
            MapItem item = m_Canvas.DeleItem;
            m_Canvas.RemoveItem(item);
            m_Canvas.SelectMapItems.Remove(item);
            if (m_Canvas.SelectItem == item)
                m_Canvas.SelectItem = null;
            m_Canvas.DeleItem = null;
        }

        /// <summary>
        /// 所有图元都可编辑
        /// </summary>
        public void OperatingCanvas(object sender)
        {
            MapCanvas canvas = (MapCanvas)sender;
            for (int i = 0; i < canvas.Children.Count; i++)
            {
                MapItem item = canvas.Children[i] as MapItem;
                // The background image is left as it is, so it stays out of editing in this mode.
                if (item != null && item != canvas.BackImage)
                    item.IsCanEdit = true;
            }
        }

        public IMouseAction Clone()
        {
            // Returns a fresh edit action on the current canvas; no selection state is copied,
            // since that state lives on the canvas.
            return new MapEditItem(m_Canvas);
        }
    }
}
