/*
 * Shows the map items bound to device points and lets the user move selected bindings to another
 * device. On construction it collects every device-point key in the canvas's DicUiClassMapItem and
 * fetches those points from the server in one request. It then adds one row per bound map item to
 * m_devicePoints, which DataPresenter2 shows. The context menu opens a device picker, sends a
 * repoint request for the selected rows, and rewrites each affected map item's key from the
 * objects in the reply.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using VCom.Windows;

using WelneTro.UiObject;
using WelneTro.MapCtrl;
using WelneTro.UiMessage;
using WelneTro.UiMessageCommonStruct;
using WelneTro.MessageCommonStruct;
using VCom.Windows.Dialog;
using WelneTro.Tree;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// ManagerMapitem.xaml 的交互逻辑
    /// </summary>
    public partial class ManagerMapitem : BasePopupDialog
    {
        /// <summary>
        /// Canvas whose DicUiClassMapItem is read at load and rekeyed after a repoint.
        /// </summary>
        MapCanvas m_map;
        /// <summary>
        /// Connection that supplies the server number for both requests and the node id for tree
        /// lookups.
        /// </summary>
        UiServerTcpCommunication m_com;
        /// <summary>
        /// Rows for the bound device points, filled from the load reply.
        /// </summary>
        ObservableCollection<ItemData> m_devicePoints = new ObservableCollection<ItemData>();
        /// <summary>
        /// The setter replaces only the field. DataPresenter2 stays bound to the collection set in
        /// Init, so a replacement collection would not be shown.
        /// </summary>
        public ObservableCollection<ItemData> DevicePoints
        {
            get { return m_devicePoints; }
            set { m_devicePoints = value; }
        }
        ObservableCollection<ItemData> m_obejctItems = new ObservableCollection<ItemData>();
        public ObservableCollection<ItemData> ObejctItems
        {
            get { return m_obejctItems; }
            set { m_obejctItems = value; }
        }

        /// <summary>
        /// Init runs first so the grids are bound before the load request. Rows added later from
        /// the reply then show up through the bound ObservableCollection.
        /// </summary>
        public ManagerMapitem(MapCanvas map, UiServerTcpCommunication com)
        {
            InitializeComponent();
            m_map = map;
            m_com = com;
            Init();
            LoadBindMapitem();
        }

        /// <summary>
        /// Sends one FRAW_GET_NAMEOBJECT_BYID request for all device-point keys and skips keys of
        /// other classes. The request is sent even when no key matches.
        /// </summary>
        private void LoadBindMapitem()
        {
            UiMessageBag msg_Data = new UiMessageBag(MsgCommand.FRAW_GET_NAMEOBJECT_BYID, m_com.TopLevelServerNO, MsgProperty.Normal, false);
            msg_Data.MessageData = new List<object>();
            msg_Data.MessageData.Add(UiObjectSaveMode.Entirely);
            List<UiObjectIdentity> identitys = new List<UiObjectIdentity>();
            foreach (System.Collections.Generic.KeyValuePair<string, List<MapItem>> item in m_map.DicUiClassMapItem)
            {
                // Each dictionary key is the string form of a GraphicItem, and parsing it back
                // gives the class and id used for the identity.
                GraphicItem graItem = new GraphicItem();
                graItem.GetStringToStruct(item.Key);

                if (UiNameObject.IsDerivedFrom((UiClassID)graItem.ChildClassID, UiClassID.DevicePoint))
                {
                    identitys.Add(new UiObjectIdentity((UiClassID)graItem.ChildClassID, graItem.ChildID));
                }
            }
            msg_Data.MessageData.Add(identitys);
            m_com.SendMessageBag(msg_Data, (UiServerTcpCommunication comm, UiMessageBag msgResponse, UiMessageBag msg_request) =>
            {
                if (msgResponse != null && ResultCodeEnumJudgeHelper.IsSucceeded(msgResponse.Head.ErrorCode))
                {
                    List<UiNameObject> listobj = msgResponse.MessageData[1] as List<UiNameObject>;
                    if (listobj != null && listobj.Count > 0)
                    {
                        foreach (UiNameObject nameObj in listobj)
                        {
                            UiDevicePoint devicePoint = nameObj as UiDevicePoint;
                            if (devicePoint != null)
                            {
                                // Points whose parent device has no node in the server tree are
                                // skipped, since each row needs the node's FullPath.
                                UiTreeDataNode devicenode = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetDeviceNode(m_com.TopLevelServerNodeID, devicePoint.ParentDeviceID);
                                if (devicenode != null)
                                {
                                    // Rebuilds the key from the returned point's class id and id
                                    // so it matches the dictionary key it came from. Every map
                                    // item under that key gets its own row; for example, a point
                                    // shown by three items yields three rows with the same path,
                                    // name and index.
                                    GraphicItem graphitem = new GraphicItem();
                                    graphitem.ChildClassID = (int)devicePoint.ObjectClassId;
                                    graphitem.ChildID = devicePoint.Id;
                                    String devicepointstring = graphitem.GetStringKey();
                                    List<MapItem> list;
                                    if (m_map.DicUiClassMapItem.TryGetValue(devicepointstring, out list))
                                    {
                                        foreach (MapItem item in list)
                                        {
                                            ItemData itemdata=new ItemData();
                                            itemdata.ObjectPath = devicenode.FullPath;
                                            itemdata.ObjectName = devicePoint.FullName;
                                            itemdata.PointIndex = devicePoint.Index;
                                            itemdata.Item = item;
                                            m_devicePoints.Add(itemdata);
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }
            );
        }

        /// <summary>
        /// DataPresenter1 shows m_obejctItems and DataPresenter2 shows the device-point rows. Only
        /// DataPresenter2 gets the rebinding context menu.
        /// </summary>
        void Init()
        {
            DataPresenter1.ItemsSource = m_obejctItems;
            DataPresenter2.ItemsSource = m_devicePoints;

            ContextMenu menu = new ContextMenu();
            MenuItem setbindingobject = new MenuItem();
            setbindingobject.Header = "修改绑定对象";
            setbindingobject.Click += new RoutedEventHandler(setbindingobject_Click);
            menu.Items.Add(setbindingobject);
            DataPresenter2.ContextMenu = menu;
        }

        /// <summary>
        /// Rebinds the selected device-point rows to one device chosen in a single-select picker
        /// limited to devices.
        /// </summary>
        void setbindingobject_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataPresenter2.SelectedItems.Count == 0)
            {
                UiMessageBox.ShowDialog("请选择要修改绑定的项", null);
                return;
            }

            NameObjectSelectDialog selctdialog = new NameObjectSelectDialog();
            selctdialog.Selector.FilterForLoadData = new FilterItem[]
                { new FilterItem() { ClassaID = (int)UiClassID.Device, IsControlSubs = true, Enable = true } };
            selctdialog.Selector.MultiSelect = false;
            selctdialog.ShowDialog(new EventHandler<UiWindowStateChangedEventArgs>(
                (obj, even) =>
                {
                    if (selctdialog.DialogResult == DialogResult.OK)
                    {
                        System.Collections.Generic.List<UiTreeDataNode> selectList = selctdialog.Selector.SelectionTreeDataNode.ToList();
                        if (selectList.Count == 0)
                        {
                            UiMessageBox.ShowDialog("请选择一个要改变绑定的设备。", null);
                            return;
                        }

                        UiMessageBag rebindingMsg = new UiMessageBag(MsgCommand.WORKSTATION_TO_REPOINT, m_com.TopLevelServerNO, MsgProperty.Normal, false);
                        List<DevicePointMsg> bindobject = new List<DevicePointMsg>();
                        foreach (ItemData item in this.DataPresenter2.SelectedItems)
                        {
                            DevicePointMsg adddev = new DevicePointMsg();
                            // Every request entry uses the single selected device with the row's
                            // own point index and the VALUE mask, so each binding moves to the
                            // same index on the new device.
                            adddev.DeviceID = (uint)selectList[0].ObjectInfo.Id;
                            adddev.PointIndex = (uint)item.PointIndex;
                            adddev.Mask = (uint)UiDevicePointVariableMask.VALUE;
                            bindobject.Add(adddev);
                        }
                        rebindingMsg.MessageData.Add(bindobject);
                        m_com.SendMessageBag(rebindingMsg, (subcom, rndMsg, sndMsg) =>
                        {
                            if (ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode))
                            {
                                if (rndMsg.MessageData.Count > 0)
                                {
                                    // Pairs reply entry n with the n-th row of SelectedItems as
                                    // read at reply time. This relies on the reply keeping request
                                    // order and on the selection not changing while the request is
                                    // out.
                                    List<DevicePointMsgReturn> dpointMsgs = (List<DevicePointMsgReturn>)rndMsg.MessageData[0];
                                    for (int index = 0; index < dpointMsgs.Count; ++index)
                                    {
                                        var selectitem = this.DataPresenter2.SelectedItems[index] as ItemData;
                                        if (selectitem != null && dpointMsgs[index].NameObject != null)
                                        {
                                            GraphicItem graItem = new GraphicItem();
                                            graItem.ChildClassID = (int)dpointMsgs[index].NameObject.ObjectClassId;
                                            graItem.ChildID = dpointMsgs[index].NameObject.Id;
                                            // Only rows whose map item is a MapCustomizeCell are
                                            // rekeyed, and the key change is applied to the cell's
                                            // Parent.
                                            MapCustomizeCell customcell = selectitem.Item as MapCustomizeCell;
                                            if (customcell != null)
                                            {
                                                m_map.ChanageMapItemKey(customcell.Parent, graItem.GetStringKey(), null);
                                            }
                                        }
                                    }
                                }
                            }
                        });
                    }
                }), false, false);
        }
        

        /// <summary>
        /// Closes the dialog without undoing any repoint already sent.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
