/*
 * Handles a left-button press on a map canvas. It hit-tests at the pointer, brings the first hit
 * map item other than the background image to the front, and makes it the selected and dragged
 * item. It also records where inside that item the press landed. The other input and persistence
 * members are empty, and SaveData and LoadData throw NotSupportedException. Clone returns a fresh
 * instance bound to the same canvas.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 绘制基础
    /// </summary>
    public class MapCanvasSizeChange : MapItem, IMouseAction
    {
        #region 事件
        public event MouseButtonEventHandler OnMouseButtonDown;
        public event MouseButtonEventHandler OnMouseButtonUp;
        public event MouseEventHandler OnMouseButtonMove;
        #endregion

        #region 构造

        public MapCanvasSizeChange(MapCanvas canvas)
            :base(canvas)
        {
        }
        #endregion

        #region 接口方法

        public void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        public void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The sender is cast rather than using a stored canvas, so the handler must be
            // attached to a MapCanvas; the cast throws otherwise. The canvas is kept in m_Canvas
            // for Clone.
            m_Canvas = (MapCanvas)sender;
            // 如果按下的是左键
            if (e.ChangedButton == MouseButton.Left)
            {
                Point pt = e.GetPosition((IInputElement)sender);

                // 使用VisualTreeHelper类进行命中测试

                m_Canvas.HitResultList.Clear();
                // The shared HitResultList is cleared just before this call, so only this press's
                // hits are collected; the filter and result callbacks are the canvas's own.
                VisualTreeHelper.HitTest(m_Canvas, new HitTestFilterCallback(m_Canvas.HitTestFilterNoMapItem), new HitTestResultCallback(m_Canvas.GetHitTestResultList), new PointHitTestParameters(pt));
                if (m_Canvas.HitResultList.Count > 0)
                {
                    // 获取自定义地图绘制对象
                    MapItem mapItem = m_Canvas.HitResultList[0] as MapItem;
                    // The background image is itself a MapItem, so it is excluded explicitly to
                    // keep it from being selected or moved to the front.
                    if (mapItem != null && mapItem != m_Canvas.BackImage)
                    {
                        // 置为最上层显示
                        int visString = this.m_Canvas.Children.IndexOf(mapItem);
                        // Removing and re-adding places the item last in Children, which draws it
                        // above its siblings. This relies on the hit item being a direct child of
                        // Children.
                        this.m_Canvas.Children.RemoveAt(visString);
                        this.m_Canvas.Children.Add(mapItem);

                        // 是否原先已选择元素，取消之
                        if (m_Canvas.SelectItem != mapItem && m_Canvas.SelectItem != null)
                        {
                            // The previous main selection is cleared only when it is a different
                            // item; re-pressing the same item keeps its flag set.
                            m_Canvas.SelectItem.IsMainSelect = false;
                        }

                        // 设置拖动来源元素和选择元素
                        m_Canvas.SelectItem = m_Canvas.DragItem = mapItem;
                        m_Canvas.SelectItem.IsMainSelect = true;

                        // DragSz is the pointer's offset from the item's origin. For example, a
                        // press at (150,80) on an item at (100,50) gives (50,30), which keeps the
                        // grab point fixed while dragging.
                        m_Canvas.DragSz = new Size(
                            pt.X - mapItem.GetPoint().X,
                            pt.Y - mapItem.GetPoint().Y
                        );
                    }
                }
            }
        }

        public void OnMouseMove(object sender, MouseEventArgs e)
        {
        }

        public IMouseAction Clone()
        {
            return new MapCanvasSizeChange(this.m_Canvas);
        }

        public void KeyDown(object sender, KeyEventArgs e)
        {
        }

        public void OperatingCanvas(object sender)
        {
        }

        public void SaveData(object sender, MemoryStream stream)
        {
            throw new NotSupportedException();
        }

        public void LoadData(byte[] bytes)
        {
            throw new NotSupportedException();
        }

        #endregion
      }
    }
