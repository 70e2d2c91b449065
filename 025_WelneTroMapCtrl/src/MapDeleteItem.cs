/*
 * A map tool that tracks which map items lie under the pointer and deletes one on a press.
 * OnMouseMove pans the zoom control while the canvas is in move mode with the left button held. It
 * then hit-tests the pointer and rebuilds the canvas's SelectAreaList, flagging each hit item with
 * IsMainSelect. OnMouseDown takes the first entry of that list and removes it from the canvas
 * children, so a delete acts on whatever the last move selected. The selection state lives on the
 * shared MapCanvas, not in this object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Ink;

using WelneTro.FlashControl;

namespace WelneTro.MapCtrl
{
    public class MapDeleteItem : MapItem, IMouseAction
    {
        public event MouseButtonEventHandler OnMouseButtonDown;
        public event MouseButtonEventHandler OnMouseButtonUp;
        public event MouseEventHandler OnMouseButtonMove;

        public MapDeleteItem(MapCanvas canvas)
            : base(canvas)
        {
        }

        #region IMouseDrawing Members

        public void OnMouseUp(object sender, MouseButtonEventArgs e)
        {

        }

        public void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The canvas comes from the sender on each press and is kept in m_Canvas, which Clone
            // passes to the copy.
            m_Canvas = (MapCanvas)sender;
            if (m_Canvas.SelectAreaList.Count>0)
            {
                // Only the first selected item is removed from Children; it stays in
                // SelectAreaList until the next move rebuilds the list.
                MapItem mapItem = m_Canvas.SelectAreaList[0];
                m_Canvas.Children.Remove(mapItem);
            }
            
        }

        public void OnMouseMove(object sender, MouseEventArgs e)
        {
            MapCanvas canvasin = (MapCanvas)sender;
            if (canvasin.IsMove)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    if (canvasin.MapControl != null)
                    {
                        Point ptNow = e.GetPosition(null);
                        // Offset = (press point − current point) / scale + offset at press.
                        // Example: press X 500, now 400, scale 2, start offset 100 gives 100 / 2 +
                        // 100 = 150, so moving the pointer 100 pixels left raises the offset by
                        // 50.
                        canvasin.MapControl.mZoomPanControl.ContentOffsetX = (canvasin.MoveoffsetPt.X - ptNow.X) / canvasin.MapControl.mZoomPanControl.ContentScale + canvasin.MoveoffsetZoomPanPt.X;
                        canvasin.MapControl.mZoomPanControl.ContentOffsetY = (canvasin.MoveoffsetPt.Y - ptNow.Y) / canvasin.MapControl.mZoomPanControl.ContentScale + canvasin.MoveoffsetZoomPanPt.Y;
                    }
                }
            }
            Point nowPoint = e.GetPosition(canvasin);
            // Cleared first because the hit-test callback appends to this list.
            canvasin.HitResultList.Clear();
            VisualTreeHelper.HitTest(canvasin, new HitTestFilterCallback(canvasin.HitTestFilterNoAreaItem), new HitTestResultCallback(canvasin.GetHitTestResultList), new PointHitTestParameters(nowPoint));
            if (canvasin.HitResultList.Count > 0)
            {
                // Items that were selected but are no longer under the pointer lose IsMainSelect
                // before the list is rebuilt.
                for (int i = 0; i < canvasin.SelectAreaList.Count; i++)
                {
                    if (!canvasin.HitResultList.Contains(canvasin.SelectAreaList[i]))
                    {
                        canvasin.SelectAreaList[i].IsMainSelect = false;
                    }
                }
                canvasin.SelectAreaList.Clear();
                for (int i = 0; i < canvasin.HitResultList.Count; i++)
                {
                    // Hits that are not a MapItem are skipped, so SelectAreaList holds only map
                    // items.
                    MapItem mapitem = canvasin.HitResultList[i] as MapItem;
                    if (mapitem != null)
                    {
                        mapitem.IsMainSelect = true;
                        canvasin.SelectAreaList.Add(mapitem);
                    }
                }
            }
            else
            {
                for (int i = 0; i < canvasin.SelectAreaList.Count; i++)
                {
                    canvasin.SelectAreaList[i].IsMainSelect = false;
                }
                canvasin.SelectAreaList.Clear();
            }
            // Cleared again so no hit results stay on the canvas between moves.
            canvasin.HitResultList.Clear();
        }


        #endregion

        #region IMouseAction Members

        public IMouseAction Clone()
        {
            MapDeleteItem machine = new MapDeleteItem(m_Canvas);

            return machine;
        }

        public void KeyDown(object sender, KeyEventArgs e)
        {

        }

        public void OperatingCanvas(object sender)
        {

            return;
        }

        #endregion

        #region IEditSaveAndLoadData Members

        public void SaveData(object sender, System.IO.MemoryStream stream)
        {
        }

        public void LoadData(byte[] bytes)
        {
        }

        #endregion
    }
}
