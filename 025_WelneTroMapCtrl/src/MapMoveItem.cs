/*
 * Implements a pointer tool for a map canvas that keeps a hover selection, drags area and image
 * items, and pans the zoomed view. A press records the item to move, the start point and, for
 * images, the grab offset. A move pans, refreshes the hover selection, and shifts the recorded
 * item by the pointer delta. A release clears the hover selection. All of this state lives on the
 * shared MapCanvas, which the press and move handlers take from the event sender.
 */
namespace WelneTro.MapCtrl
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    public class MapMoveItem : MapItem, IMouseAction
    {
        public event MouseButtonEventHandler OnMouseButtonDown;

        public event MouseButtonEventHandler OnMouseButtonUp;

        public event MouseEventHandler OnMouseButtonMove;

        public MapMoveItem(MapCanvas canvas) : base(canvas)
        {
        }

        /// <summary>
        /// Drops the hover selection built by OnMouseMove and clears the main-select highlight of
        /// each entry.
        /// </summary>
        public void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            for (int i = 0; i < base.m_Canvas.SelectAreaList.Count; i++)
            {
                base.m_Canvas.SelectAreaList[i].IsMainSelect = false;
            }
            base.m_Canvas.SelectAreaList.Clear();
        }

        public void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            base.m_Canvas = (MapCanvas)sender;
            if (base.m_Canvas.SelectAreaList.Count > 0)
            {
                // Only the first entry of the hover selection is acted on.
                MapItem item = base.m_Canvas.SelectAreaList[0];
                // If the previously recorded item is an area, it is marked changed and loses its
                // change-item flag before another item can take its place.
                if ((base.m_Canvas.DeleItem != null) && (base.m_Canvas.DeleItem is MapItemArea))
                {
                    ((MapItemArea)base.m_Canvas.DeleItem).IsChange = true;
                    ((MapItemArea)base.m_Canvas.DeleItem).IsChangeItem = false;
                }
                // An area is picked only when StartPointInfo and SelectAreaPoint are both null.
                // The press position becomes the reference point for the incremental moves that
                // follow.
                if (((item is MapItemArea) && (base.m_Canvas.StartPointInfo == null)) && (base.m_Canvas.SelectAreaPoint == null))
                {
                    base.m_Canvas.MouseStartPoint = e.GetPosition((IInputElement)sender);
                    base.m_Canvas.MoveItem = item;
                    base.m_Canvas.DeleItem = base.m_Canvas.MoveItem;
                    ((MapItemArea)base.m_Canvas.DeleItem).IsChangeItem = true;
                }
                else if (((item is MapItemImage) && (base.m_Canvas.StartPointInfo == null)) && ((base.m_Canvas.SelectAreaPoint == null) && base.m_Canvas.SelectAreaList[0].IsCanEdit))
                {
                    Point position = e.GetPosition(base.m_Canvas);
                    // Removing the image and adding it back moves it to the end of Children, so it
                    // is drawn above its siblings.
                    int index = base.m_Canvas.Children.IndexOf(item);
                    base.m_Canvas.Children.RemoveAt(index);
                    base.m_Canvas.DeleItem = base.m_Canvas.MoveItem;
                    base.m_Canvas.Children.Add(item);
                    if ((base.m_Canvas.SelectItem != item) && (base.m_Canvas.SelectItem != null))
                    {
                        base.m_Canvas.SelectItem.IsMainSelect = false;
                    }
                    base.m_Canvas.MoveItem = base.m_Canvas.SelectItem = base.m_Canvas.DragItem = item;
                    base.m_Canvas.SelectItem.IsMainSelect = true;
                    // DragSz keeps the grab offset so the image does not jump to the pointer:
                    // pressing at (120, 80) on an image whose point is (100, 50) stores (20, 30).
                    base.m_Canvas.DragSz = new Size(position.X - item.GetPoint().X, position.Y - item.GetPoint().Y);
                    base.m_Canvas.DeleItem = base.m_Canvas.SelectItem;
                }
            }
        }

        public void OnMouseMove(object sender, MouseEventArgs e)
        {
            base.m_Canvas = (MapCanvas)sender;
            if (((base.m_Canvas.IsMove && (e.LeftButton == MouseButtonState.Pressed)) && (base.m_Canvas.MapControl != null)) && (base.m_Canvas.ChangePointInfo == null))
            {
                // The screen delta is divided by ContentScale to get content units. For example,
                // moving 50 pixels left of MoveoffsetPt at scale 2 gives a difference of 50, so
                // the offset becomes MoveoffsetZoomPanPt.X + 25.
                Point point = e.GetPosition(null);
                base.m_Canvas.MapControl.mZoomPanControl.ContentOffsetX = ((base.m_Canvas.MoveoffsetPt.X - point.X) / base.m_Canvas.MapControl.mZoomPanControl.ContentScale) + base.m_Canvas.MoveoffsetZoomPanPt.X;
                base.m_Canvas.MapControl.mZoomPanControl.ContentOffsetY = ((base.m_Canvas.MoveoffsetPt.Y - point.Y) / base.m_Canvas.MapControl.mZoomPanControl.ContentScale) + base.m_Canvas.MoveoffsetZoomPanPt.Y;
            }
            else if (base.m_Canvas.StartPointInfo == null)
            {
                Point point = e.GetPosition(base.m_Canvas);
                base.m_Canvas.HitResultList.Clear();
                // Rebuilds the hover selection from the hit test. Entries that are no longer hit
                // lose their highlight, and then only MapItemArea and MapItemImage hits are kept.
                VisualTreeHelper.HitTest(base.m_Canvas, new HitTestFilterCallback(base.m_Canvas.HitTestFilterNoAreaItem), new HitTestResultCallback(base.m_Canvas.GetHitTestResultList), new PointHitTestParameters(point));
                if (base.m_Canvas.HitResultList.Count > 0)
                {
                    int i;
                    for (i = 0; i < base.m_Canvas.SelectAreaList.Count; i++)
                    {
                        if ((!base.m_Canvas.HitResultList.Contains(base.m_Canvas.SelectAreaList[i]) && (base.m_Canvas.SelectAreaList[i] != null)))
                        {
                            base.m_Canvas.SelectAreaList[i].IsMainSelect = false;
                        }
                    }
                    base.m_Canvas.SelectAreaList.Clear();
                    for (i = 0; i < base.m_Canvas.HitResultList.Count; i++)
                    {
                        MapItemArea item = base.m_Canvas.HitResultList[i] as MapItemArea;
                        MapItemImage image = base.m_Canvas.HitResultList[i] as MapItemImage;
                        if (item != null)
                        {
                            base.m_Canvas.SelectAreaList.Add(item);
                        }
                        if (image != null)
                        {
                            base.m_Canvas.SelectAreaList.Add(image);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < base.m_Canvas.SelectAreaList.Count; i++)
                    {
                        base.m_Canvas.SelectAreaList[i].IsMainSelect = false;
                    }
                    base.m_Canvas.SelectAreaList.Clear();
                }
                base.m_Canvas.HitResultList.Clear();
            }
            // This block runs after either branch above rather than as an alternative to them.
            // Because each handled move advances MouseStartPoint, the vector is the delta since
            // the previous event, not since the press.
            if ((e.LeftButton == MouseButtonState.Pressed) && (base.m_Canvas.StartPointInfo == null))
            {
                Point point = e.GetPosition(sender as IInputElement);
                if (base.m_Canvas.MouseStartPoint != point)
                {
                    if (base.m_Canvas.MoveItem != null)
                    {
                        Vector vector = point - base.m_Canvas.MouseStartPoint;
                        if (base.m_Canvas.MoveItem is MapItemArea)
                        {
                            ((MapItemArea)base.m_Canvas.MoveItem).MoveCanves(vector);
                        }
                        else if (base.m_Canvas.MoveItem is MapItemImage)
                        {
                            base.m_Canvas.DragItem = base.m_Canvas.MoveItem;
                            if ((base.m_Canvas.DragItem != null) && (e.LeftButton == MouseButtonState.Pressed))
                            {
                                Point itemPoint = e.GetPosition(base.m_Canvas);
                                // Subtracting the grab offset and then clamping keeps the image
                                // inside the canvas bounds. For example, with a bounds width of
                                // 640, an image width of 100, a pointer x of 700 and an offset of
                                // 20, the result is 680, which exceeds 540 and is clamped to 540.
                                itemPoint.X -= base.m_Canvas.DragSz.Width;
                                itemPoint.Y -= base.m_Canvas.DragSz.Height;
                                if (itemPoint.X < 0.0)
                                {
                                    itemPoint.X = 0.0;
                                }
                                else if (itemPoint.X > (base.m_Canvas.Bounds.Width - base.m_Canvas.DragItem.Width))
                                {
                                    Rect bounds = base.m_Canvas.Bounds;
                                    itemPoint.X = bounds.Width - base.m_Canvas.DragItem.Width;
                                }
                                if (itemPoint.Y < 0.0)
                                {
                                    itemPoint.Y = 0.0;
                                }
                                else if (itemPoint.Y > (base.m_Canvas.Bounds.Height - base.m_Canvas.DragItem.Height))
                                {
                                    itemPoint.Y = base.m_Canvas.Bounds.Height - base.m_Canvas.DragItem.Height;
                                }
                                base.m_Canvas.DragItem.SetPoint(itemPoint, true);
                            }
                            else
                            {
                                base.m_Canvas.DragItem = null;
                                base.m_Canvas.DragSz = new Size(0.0, 0.0);
                            }
                        }
                    }
                    base.m_Canvas.MouseStartPoint = point;
                }
            }
        }

        /// <summary>
        /// Produces a fresh tool bound to the same canvas. No drag state is copied because all of
        /// it lives on the canvas.
        /// </summary>
        public IMouseAction Clone()
        {
            return new MapMoveItem(base.m_Canvas);
        }

        /// <summary>
        /// Key presses are ignored by this tool.
        /// </summary>
        public void KeyDown(object sender, KeyEventArgs e)
        {
        }

        public void OperatingCanvas(object sender)
        {
        }

        /// <summary>
        /// Writes nothing, so this tool adds no bytes to a saved stream.
        /// </summary>
        public void SaveData(object sender, MemoryStream stream)
        {
        }

        public void LoadData(byte[] bytes)
        {
        }
    }
}
