/*
 * A mouse tool that pans the view by left-dragging and also drives the time axis of a MapCurveView
 * under the pointer. Each handler takes the canvas from sender and keeps the drag state on it.
 * OnMouseDown sets IsMove and stores the starting pointer position and zoom-pan offsets.
 * OnMouseMove recomputes the offsets from these while the left button is held, and OnMouseUp
 * clears IsMove and the cursor. When no pan is running, OnMouseMove hit-tests under the pointer,
 * records the hit items and marks hit area items as selected. Press, move and release on a curve
 * view are forwarded as StartMoveTimeAxis, MoveTimeAxis and EndMoveTimeAxis.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
namespace WelneTro.MapCtrl
{
    // 游标平移操作
    public class MapShowTime : MapItem, IMouseAction
    {
        public MapShowTime(MapCanvas canvas)
            : base(canvas)
        {

        }
        public void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The canvas is reassigned from sender on every event, so the tool follows whichever
            // canvas raises the event.
            m_Canvas = (MapCanvas)sender;
            m_Canvas.Cursor = null;
            if (m_Canvas.IsMove)
            {
                m_Canvas.IsMove = false;
                this.ClearValue(System.Windows.FrameworkElement.CursorProperty);
                m_Canvas.ReleaseMouseCapture();
            }
            // The time-axis drag on a curve view is ended even when no pan was in progress.
            if (m_Canvas.HitItem != null)
            {
                MapCurveView mapview = m_Canvas.HitItem as MapCurveView;
                if (mapview != null)
                    mapview.EndMoveTimeAxis();
            }
        }

        public void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            m_Canvas = (MapCanvas)sender;
            MapItem mapitem = m_Canvas.HitItem;
            //鼠标按下在移动后的状态机制
            if (e.ChangedButton == MouseButton.Left && !m_Canvas.IsMove&&m_Canvas.MapControl!=null)
            {
                // A pan starts only for the left button, when none is already running and a map
                // control exists. The starting content offsets and the pointer position relative
                // to the root are stored, so each move is measured from the press point.
                m_Canvas.IsMove = true;
                m_Canvas.Cursor = m_Canvas.HoldCur;
                m_Canvas.MoveoffsetZoomPanPt = new Point(m_Canvas.MapControl.mZoomPanControl.ContentOffsetX, m_Canvas.MapControl.mZoomPanControl.ContentOffsetY);
                m_Canvas.MoveoffsetPt = e.GetPosition(null);
            }
            // This is forwarded for any button, so a left press on a curve view both starts a pan
            // and starts moving its time axis.
            MapCurveView mapview = mapitem as MapCurveView;
            if (mapview != null)
                mapview.StartMoveTimeAxis(e.GetPosition(m_Canvas));
        }

        public void OnMouseMove(object sender, MouseEventArgs e)
        {
            m_Canvas = (MapCanvas)sender;
            if (m_Canvas.IsMove && e.LeftButton == MouseButtonState.Pressed && m_Canvas.MapControl != null)
            {
                var xypoint = e.GetPosition(null);
                // Pointer travel is divided by the content scale to get content units. A press at
                // x 500 moved to x 400 at scale 2, with a starting offset of 100, gives 100 / 2 +
                // 100 = 150. Dragging right lowers the offset, so the content follows the pointer.
                m_Canvas.MapControl.mZoomPanControl.ContentOffsetX =(m_Canvas.MoveoffsetPt.X - xypoint.X)/ m_Canvas.MapControl.mZoomPanControl.ContentScale + m_Canvas.MoveoffsetZoomPanPt.X;
                m_Canvas.MapControl.mZoomPanControl.ContentOffsetY = (m_Canvas.MoveoffsetPt.Y - xypoint.Y)/ m_Canvas.MapControl.mZoomPanControl.ContentScale + m_Canvas.MoveoffsetZoomPanPt.Y;
            }
            else
            {
                Point point = e.GetPosition(m_Canvas);
                // The canvas hit-test callback appends into HitResultList, so the list is emptied
                // before and after each test. HitItems keeps this move's MapItem hits afterwards.
                m_Canvas.HitResultList.Clear();
                VisualTreeHelper.HitTest(m_Canvas, new HitTestFilterCallback(m_Canvas.HitTestFilterNoAreaItem), new HitTestResultCallback(m_Canvas.GetHitTestResultList), new PointHitTestParameters(point));
                m_Canvas.HitItems = new System.Collections.Generic.List<MapItem>();
                foreach (DependencyObject item in m_Canvas.HitResultList)
                {
                    MapItem mapItem = item as MapItem;
                    if (mapItem != null)
                        m_Canvas.HitItems.Add(mapItem);
                }
                 //判断当前选中的元素加载如果有的话直接弹出面板否则就将其隐藏
                if (m_Canvas.HitResultList.Count > 0)
                {
                    // The first result, which is the topmost hit, becomes the selected item; the
                    // cast assumes that result is a MapItem.
                    m_Canvas.SelectItem = (MapItem)m_Canvas.HitResultList[0];
                    // Areas that were selected but are no longer under the pointer are deselected.
                    // Areas still hit are re-added and set as selected again in the next loop.
                    for (int i = 0; i < m_Canvas.SelectAreaList.Count; i++)
                    {
                        if (!m_Canvas.HitResultList.Contains(m_Canvas.SelectAreaList[i]))
                            m_Canvas.SelectAreaList[i].IsMainSelect = false;
                    }
                    m_Canvas.SelectAreaList.Clear();

                    for (int i = 0; i < m_Canvas.HitResultList.Count; i++)
                    {
                        MapItemArea item = m_Canvas.HitResultList[i] as MapItemArea;
                        if (item != null)
                        {
                            item.IsMainSelect = true;
                            m_Canvas.SelectAreaList.Add(item);
                        }
                    }
                }
                else
                {
                    // With nothing under the pointer, every selected area is deselected and
                    // SelectItem is reset.
                    for (int i = 0; i < m_Canvas.SelectAreaList.Count; i++)
                    {
                        m_Canvas.SelectAreaList[i].IsMainSelect = false;
                    }
                    m_Canvas.SelectAreaList.Clear();
                    m_Canvas.SelectItem = null;
                }
                m_Canvas.HitResultList.Clear();
            }
            // Runs whether or not a pan is active, moving the curve view's time axis to the
            // pointer while the left button is held.
            if (e.LeftButton == MouseButtonState.Pressed && m_Canvas.HitItem != null)
            {
                MapCurveView mapview = m_Canvas.HitItem as MapCurveView;
                if (mapview != null)
                    mapview.MoveTimeAxis(e.GetPosition(m_Canvas));
            }
        }

        public IMouseAction Clone()
        {
            // Returns a fresh tool bound to the same canvas. The drag state lives on the canvas,
            // so nothing else needs copying.
            return new MapShowTime(m_Canvas);
        }


        public void KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Any key removes the canvas's pending DeleItem; which key was pressed is not checked.
            if (m_Canvas.DeleItem != null)
                m_Canvas.RemoveItem(m_Canvas.DeleItem);
        }
        public MapCanvas CanvanProperty { get { return m_Canvas; } set { m_Canvas = value; } }

        public void OperatingCanvas(object sender)
        {
            if (sender is MapCanvas)
            {
                MapCanvas canvas = (MapCanvas)sender;

                // Turns editing off for every MapItem child and redraws each one so the change
                // shows; other children are left untouched.
                for (int i = 0; i < canvas.Children.Count; i++)
                {
                    if (canvas.Children[i] is MapItem)
                    {
                        ((MapItem)canvas.Children[i]).IsCanEdit = false;
                        ((MapItem)canvas.Children[i]).ReDraw();
                    }
                }
            }
        }

        #region IMouseAction 成员

        public event MouseButtonEventHandler OnMouseButtonDown;

        public event MouseButtonEventHandler OnMouseButtonUp;

        public event MouseEventHandler OnMouseButtonMove;

        #endregion
    }
}
