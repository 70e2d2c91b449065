/*
 * Map editor around the map canvas, with tool selection, right-click menus and saving. Canvas
 * events record edits: newly drawn items get IndexID 0 and are marked changed, and deleting an
 * item with IndexID above 0 queues it in m_DeleteItems. SaveMap combines the canvas's changed data
 * with the queued deletions. SaveCell then sends them one message at a time, each send starting
 * from the previous reply. When the chain ends, change flags and deletions are cleared and
 * Finish(true) runs; a failure stops the chain and shows the error. LoadEnd discards queued
 * deletions after a load.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using VCom.Windows;
using WelneTro.MapCtrl;
using WelneTro.MessageCommonStruct;
using WelneTro.Tree;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// 地图编辑控件：工具栏选择绘图工具，右键弹出图元菜单，保存时把改动和删除的图元发给服务器。
    /// </summary>
    public partial class EditeMapControl : UserControl
    {
        /// <summary>
        /// The current tool is kept so LoadEnd can apply it again after loading.
        /// </summary>
        private ShowModel m_Tool = ShowModel.EditItemModel;
        private bool m_IsCanEdit = true;
        // 删除的已保存图元（IndexID 大于 0）
        private List<GraphicItem> m_DeleteItems = new List<GraphicItem>();

        public EditeMapControl()
        {
            InitializeComponent();
            MapCanvas canvas = mMapCtrl.UiMapCanvas;
            canvas.DrawOver += canvas_DrawOver;
            canvas.DeleteingItem += canvas_DeleteingItem;
            canvas.MouseRightButtonUp += canvas_MouseRightButtonUp;
        }

        /// <summary>
        /// 编辑的地图对象在树中的节点
        /// </summary>
        public UiTreeDataNode TabTreeData { get; set; }

        /// <summary>
        /// 保存或取消后调用，参数为是否已保存
        /// </summary>
        public Action<bool> Finish { get; set; }

        /// <summary>
        /// 当前选中的图元
        /// </summary>
        public MapItem SelectItem
        {
            get { return mMapCtrl.UiMapCanvas.SelectItem; }
        }

        /// <summary>
        /// 右键点中的图元在画布子项中的位置，没有为 -1
        /// </summary>
        public int MapItemIndex { get; private set; } = -1;

        /// <summary>
        /// 是否可编辑（加载中不可编辑）
        /// </summary>
        public bool IsCanEdit
        {
            get { return m_IsCanEdit; }
            set
            {
                m_IsCanEdit = value;
                toolBar.IsEnabled = value;
                mMapCtrl.UiMapCanvas.IsEnabled = value;
            }
        }

        public MapCtrlEx GetMapCtrl()
        {
            return mMapCtrl;
        }

        /// <summary>
        /// 地图加载完成：已加载的图元不算改动，恢复当前工具
        /// </summary>
        public void LoadEnd()
        {
            m_DeleteItems.Clear();
            mMapCtrl.UiMapCanvas.UseDrawMethods(m_Tool);
        }

        private void Tool_Click(object sender, RoutedEventArgs e)
        {
            // Each toolbar button's Tag must be a ShowModel name, otherwise Enum.Parse throws.
            m_Tool = (ShowModel)Enum.Parse(typeof(ShowModel), (string)((FrameworkElement)sender).Tag);
            mMapCtrl.UiMapCanvas.UseDrawMethods(m_Tool);
        }

        /// <summary>
        /// 新画的图元编号为 0，保存时由服务器分配
        /// </summary>
        private void canvas_DrawOver(IMouseAction mouseAction)
        {
            MapItem item = mouseAction as MapItem;
            if (item != null)
            {
                // IndexID 0 marks an item not yet stored. Deleting such an item queues nothing,
                // because only IndexID above 0 is recorded.
                item.IndexID = 0;
                item.IsChange = true;
            }
        }

        private void canvas_DeleteingItem(GraphicItem item)
        {
            if (item.IndexID > 0)
            {
                m_DeleteItems.Add(item);
            }
        }

        private void canvas_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            MapCanvas canvas = mMapCtrl.UiMapCanvas;
            MapItem item = canvas.HitItem;
            // The index is a position in canvas.Children, or -1 when the click hit no item.
            MapItemIndex = item == null ? -1 : canvas.Children.IndexOf(item);
            ContextMenu menu;
            // With several items selected, the batch menu wins over the item under the mouse.
            if (canvas.SelectMapItems.Count > 1)
            {
                menu = ManagerMapMenu.GetSingleObject().GetBatchSetMapitemMenu(this);
            }
            else if (item != null)
            {
                canvas.SelectItem = item;
                // The menu builder can swap the item through ref. When it does, the selection and
                // MapItemIndex follow the returned item.
                menu = ManagerMapMenu.GetSingleObject().GetMapItemContextMenu(this, ref item);
                if (item != canvas.SelectItem)
                {
                    canvas.SelectItem = item;
                    MapItemIndex = canvas.Children.IndexOf(item);
                }
            }
            else
            {
                // A right-click on empty canvas with at most one selected item shows no menu and
                // leaves the event unhandled.
                return;
            }
            if (menu != null)
            {
                menu.PlacementTarget = canvas;
                menu.IsOpen = true;
                // Marking the event handled keeps the right-button-up from being processed further
                // after the menu opens.
                e.Handled = true;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            SaveMap();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (Finish != null)
            {
                Finish(false);
            }
        }

        /// <summary>
        /// 把改动的图元逐个发给服务器（PREDEFINED_GROUP_SAVE_CELLS：地图类型、编号、图元编号头、图元数据），
        /// 删除的已保存图元以空数据发送；全部成功后调用 Finish(true)
        /// </summary>
        public void SaveMap()
        {
            // The connection is found from TabTreeData. A missing node or connection reports an
            // invalid object and ends with Finish(false).
            UiServerTcpCommunication com = TabTreeData == null ? null : UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(TabTreeData);
            if (com == null)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("EditeMapControl.SelectedObjectInvalid", this));
                if (Finish != null)
                {
                    Finish(false);
                }
                return;
            }
            // Each entry is a pair: element 0 is the item's index header and element 1 its data,
            // as SaveCell sends them.
            List<List<byte[]>> cells = mMapCtrl.UiMapCanvas.SaveChangeData();
            foreach (GraphicItem item in m_DeleteItems)
            {
                GraphicItem deleted = item;
                // A deletion is sent as the item's index header with DateLength 0, followed by an
                // empty payload.
                deleted.DateLength = 0;
                cells.Add(new List<byte[]>() { deleted.GetIndexBytes(true), new byte[0] });
            }
            // Save stays disabled until the chain ends, so saves cannot overlap. It is re-enabled
            // both on completion and on failure.
            btnSave.IsEnabled = false;
            // Starts at 0. An empty list goes straight to the completion branch.
            SaveCell(com, cells, 0);
        }

        private void SaveCell(UiServerTcpCommunication com, List<List<byte[]>> cells, int index)
        {
            if (index >= cells.Count)
            {
                // Completion is usually reached from a network callback, so UI state is touched
                // through the Dispatcher.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    btnSave.IsEnabled = true;
                    foreach (Visual visual in mMapCtrl.UiMapCanvas.Children)
                    {
                        MapItem item = visual as MapItem;
                        if (item != null)
                        {
                            item.IsChange = false;
                        }
                    }
                    m_DeleteItems.Clear();
                    if (Finish != null)
                    {
                        Finish(true);
                    }
                }));
                return;
            }
            // Message fields: map class id, map id, item index header, item data.
            UiMessageBag msg = new UiMessageBag(WorkStationMsgId.PREDEFINED_GROUP_SAVE_CELLS, com.TopLevelServerNO, MsgProperty.None, false);
            msg.MessageData.Add((int)TabTreeData.ObjectInfo.ObjectClassId);
            msg.MessageData.Add(TabTreeData.ObjectInfo.Id);
            msg.MessageData.Add(cells[index][0]);
            msg.MessageData.Add(cells[index][1]);
            com.SendMessageBag(msg, (subcom, responseMsg, requestMsg) =>
            {
                if (responseMsg == null || !ResultCodeEnumJudgeHelper.IsSucceeded(responseMsg.Head.ErrorCode))
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        btnSave.IsEnabled = true;
                        // A missing reply shows a generic read error; otherwise the text for the
                        // returned error code is shown.
                        UiMessageBox.ShowDialog(responseMsg == null ? MultiLanguageHelper.GetMultiLanguage("EditeMapControl.ReadElementError", this) : WelneTro.Utility.MultiLanguage.Services.GetText(responseMsg.Head.ErrorCode));
                    }));
                    return;
                }
                // The next cell goes out only after this one succeeds, so cells are sent strictly
                // in order. After a failure, earlier cells are already stored, later ones are not
                // sent, and every IsChange flag stays set.
                SaveCell(com, cells, index + 1);
            });
        }
    }
}
