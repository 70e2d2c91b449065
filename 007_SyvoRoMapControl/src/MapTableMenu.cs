/*
 * Provides the context menu of a table item in the map editor. Each public method acts on the item
 * currently selected in the EditeMapControl held in Data[0], and does nothing unless that item is
 * a MapTable. Two methods open dialogs, one for cell content and one for the table's layout and
 * style. One binds an object to the selected cell, and one clears all cell data after a
 * confirmation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelneTro.MapCtrl;
using VCom.Windows;
using System.Windows.Controls;
using SyvoRo.Windows.Controls;
using WelneTro.MessageCommonStruct;
using Point = System.Windows.Point;
using System.Windows;
using WelneTro.Tree;

namespace SyvoRo.MapControl
{
    public class MapTableMenu : MapCustomizeMenu
    {
        public MapTableMenu(object baseControl)
            : base(baseControl)
        {
            // The base menu's items are cleared and rebuilt from the definition named MapTableMenu
            // for this type.
            this.Items.Clear();
            this.GetMenu("MapTableMenu", this.GetType());
        }

        public void SetMapTableCell()
        {
            // Data[0] must be the EditeMapControl; any other value makes the cast throw.
            EditeMapControl editMapControl = (EditeMapControl)Data[0];
            MapTable mapTable = editMapControl.SelectItem as MapTable;
            if (mapTable != null)
            {
                ManagerMapTableCell.GetSingleObject().ShowSetCellContent(mapTable);
            }
        }

        /// <summary>
        /// Binds an object to the selected cell and does nothing if no cell is selected. On OK, a
        /// new item for the chosen object is placed at the cell's point, sized to one column width
        /// by one row height, and grouped with the table through AddCombination.
        /// </summary>
        public void SetMapTableCellBinding()
        {
            EditeMapControl mapControl = (EditeMapControl)Data[0];
            MapTable maptable = mapControl.SelectItem as MapTable;
            if (maptable != null)
            {
                Tuple<int, int> cell = maptable.SelectCell;
                if (cell != null)
                {
                    MapBindingWin bindingWin = new MapBindingWin();
                    bindingWin.TabTreeData = mapControl.TabTreeData;
                    bindingWin.Finish += delegate(bool isok)
                    {
                        if (isok)
                        {
                            UiTreeNode node = bindingWin.FocuseNode;
                            UiObjectIdentity identity = bindingWin.SelectObjectIdentity;

                            Point point = maptable.GetCellPoint(cell);

                            MapItem item = ManagerObjectRelativeCell.GetSingleObject().GetMapItem(identity, node, mapControl.mMapCtrl);
                            item.SetPoint(point, true);
                            item.SetSize(new System.Windows.Size(maptable.ColumnWidth, maptable.RowHeight), true);
                            bindingWin.Close();
                            List<MapItem> items = new List<MapItem>();
                            items.Add(maptable);
                            items.Add(item);
                            mapControl.mMapCtrl.UiMapCanvas.AddCombination(items);
                            mapControl.mMapCtrl.UiMapCanvas.UseDrawMethods(ShowModel.All);
                        }
                    };
                    bindingWin.ShowDialog(null, false, false);
                }
            }
        }

        /// <summary>
        /// Copies the five layout and style values back to the table only when the dialog closes
        /// with OK.
        /// </summary>
        public void SetMapTable()
        {
            EditeMapControl mapControl = (EditeMapControl)Data[0];
            MapTable maptable = mapControl.SelectItem as MapTable;
            if (maptable != null)
            {
                UiMapTableSetingDiaglog tableSettingDiaglog = new UiMapTableSetingDiaglog(maptable);
                tableSettingDiaglog.ShowDialog(delegate(object sender, UiWindowStateChangedEventArgs even)
                {
                    if (tableSettingDiaglog.DialogResult == DialogResult.OK)
                    {
                        maptable.ColumnCount = tableSettingDiaglog.ColumnCount;
                        maptable.RowCount = tableSettingDiaglog.RowCount;
                        maptable.BorderThickness = tableSettingDiaglog.BorderThickness;
                        maptable.BorderBrush = tableSettingDiaglog.BorderBrush;
                        maptable.BackGroundBrush = tableSettingDiaglog.BackGroundBrush;
                    }
                }, false, false);
            }
        }

        /// <summary>
        /// Clears every cell only after the user confirms with OK in the message box.
        /// </summary>
        public void ClearAllData()
        {
            EditeMapControl mapControl = (EditeMapControl)Data[0];
            MapTable maptable = mapControl.SelectItem as MapTable;
            if (maptable != null)
            {
                UiMessageBox.ShowDialog("是否清除表格中的所有数据", "提示", UiMessageButtons.OKCancel, delegate(DialogResult obj)
                {
                    if (obj == DialogResult.OK)
                    {
                        maptable.ClearAllCellData();
                    }
                });
            }
        }
    }
}
