/*
 * Provides the context-menu actions for a Modbus TCP device node in the device tree. When the menu
 * opens, the code fetches the device object and enables or disables the cascade item based on a
 * bit in the device model's flags. Most actions resolve the server communicator from the focused
 * node and then open a dialog directly. The parameter-sync and password actions first fetch the
 * device object, then give its dialog the device type, a MAC string and the network address. Map
 * export requests the device with a GetObject message and saves the current map as a template tied
 * to the device's class and subclass.
 */
using VCom.Windows.Common;
using System.Collections.Generic;
using System;
using System.Windows;
using SyvoRo.Common.NameObjectViewAbout;
using SyvoRo.Common.DeviceSettingAbout;
using WelneTro.Tree;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using System.Windows.Controls;
using VCom.Windows;
using WelneTro.MessageCommonStruct;
using WelneTro.Common;
using WelneTro.Windows.DockingLibrary;
using SyvoRo.MapControl;
using System.Windows.Forms;
using DialogResult = System.Windows.Forms.DialogResult;
using SyvoRo.Data;
using SyvoRo.DevicePointConverterLib;
using MenuItem = System.Windows.Controls.MenuItem;
using ContextMenu = System.Windows.Controls.ContextMenu;

namespace SyvoRo.WorkStation.DeviceManager
{
    public class UiModbusTcpDeviceShowObjectType : BaseDeviceShowObjectType
    {
        /// <summary>
        /// A bit mask tested against DeviceModelInfo.Flag. 64 is 0x40, a single bit. For example, a
        /// flag of 0x41 gives 0x41 &amp; 64 = 64, which keeps the item enabled. A flag of 0x01
        /// gives 0, which disables it.
        /// </summary>
        private const int SupportModbusCascadeFlag = 64;

        /// <summary>
        /// Runs each time the menu is shown. It only acts on nodes whose class derives from
        /// MODBUSTCPDEVICE. The device is loaded asynchronously through the top-level server
        /// number, so the item's enabled state changes only after the lookup's callback runs.
        /// </summary>
        protected override void OnShowMenu()
        {
            if (TreeView.FocusedNode != null)
            {
                UiTreeDataNode treeNode = ((TreeDataViewNode)TreeView.FocusedNode).DataNode as UiTreeDataNode;
                if (treeNode != null && UiNameObject.IsDerivedFrom(treeNode.ObjectInfo.ObjectClassId, UiClassID.MODBUSTCPDEVICE))
                {
                    UiServerTcpCommunication communication = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(treeNode);
                    if (communication != null)
                    {
                        UiNameObjectInfoManager.GetNameObjectInfoManager().GetNameObject<UiModbusTcpDeviceBase>(communication,
                            communication.TopLevelServerNO, treeNode.ObjectInfo.ObjectClassId, treeNode.ObjectInfo.Id, modbusDeviceBase =>
                            {
                                if (modbusDeviceBase != null)
                                {
                                    MenuItem item = null;
                                    // Finds the menu item by its Name "AddCascadeDevice" and stops
                                    // at the first match. If the menu is not a ContextMenu or has
                                    // no such item, nothing is changed.
                                    ContextMenu menu = GetMenus() as ContextMenu;
                                    if (menu != null)
                                    {
                                        foreach (object obj in menu.Items)
                                        {
                                            MenuItem menuItem = obj as MenuItem;
                                            if (menuItem != null)
                                            {
                                                if (menuItem.Name == "AddCascadeDevice")
                                                {
                                                    item = menuItem;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    DeviceModelInfo deviceModel;
                                    if (item != null)
                                    {
                                        deviceModel = DeviceModelManager.Single.GetDeviceModelInfo(modbusDeviceBase.DeviceType);
                                        // The item is disabled only when a model is found and its
                                        // cascade bit is clear. A device type with no registered
                                        // model leaves the item enabled.
                                        if (deviceModel != null && (deviceModel.Flag & SupportModbusCascadeFlag) == 0)
                                        {
                                            item.IsEnabled = false;
                                        }
                                        else
                                        {
                                            item.IsEnabled = true;
                                        }
                                    }
                                }
                            });
                    }
                }
            }
        }
        /// <summary>
        /// Only the exact class id MODBUSTCPDEVICE opens the edit dialog. This differs from
        /// OnShowMenu, which accepts derived classes. Any other class id falls through the switch
        /// and nothing opens.
        /// </summary>
        public override void Setting()         
        {
            if (TreeView.FocusedNode != null)
            {
                UiTreeDataNode nodePing = ((TreeDataViewNode)TreeView.FocusedNode).DataNode;
                if (nodePing != null)
                {
                    UiServerTcpCommunication communication = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(nodePing);
                    if (communication != null)
                    {
                        switch (nodePing.ObjectInfo.ObjectClassId)
                        {
                            case UiClassID.MODBUSTCPDEVICE:
                                // This constructor receives the existing node's object info rather
                                // than a parent class and id. The as-cast gives null when the info
                                // is not an ItemNameObjectDisplayer.
                                ModbusDeviceManagerDialog modbusTcpDeviceManagerDialog = new ModbusDeviceManagerDialog(communication,
                                    nodePing.ServerNO, nodePing.ObjectInfo as ItemNameObjectDisplayer, true);
                                // The size is fixed at 450 by 450 before the modal dialog is
                                // shown.
                                modbusTcpDeviceManagerDialog.Width = 450; modbusTcpDeviceManagerDialog.Height = 450;
                                modbusTcpDeviceManagerDialog.ShowDialog();
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Adds a point group under the focused device. The child class is MODBUSTCPDEVPOINTGROUP,
        /// the container kind is Containers.Comprise, and the focused device is the parent.
        /// </summary>
        public void AddSubDevice()
        {
            if (TreeView.FocusedNode != null)
            {
                UiServerTcpCommunication communication = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(((TreeDataViewNode)TreeView.FocusedNode).DataNode);
                if (communication != null)
                {
                    SubDeviceManagerDialog subDeviceManagerDialog = new SubDeviceManagerDialog(communication, ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ServerNO,
                        UiClassID.MODBUSTCPDEVPOINTGROUP, -1, ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ObjectInfo.ObjectClassId, ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ObjectInfo.Id,
                        Containers.Comprise);
                    subDeviceManagerDialog.Width = 450; subDeviceManagerDialog.Height = 450;
                    subDeviceManagerDialog.ShowDialog();
                }
            }
        }
        /// <summary>
        /// The "AddCascadeDevice" menu item (enabled in OnShowMenu for models with the cascade
        /// flag): adds a cascaded device under the focused Modbus device, with no serial port row.
        /// </summary>
        public void AddCascadeDevice()
        {
            if (TreeView.FocusedNode != null)
            {
                UiTreeDataNode node = ((TreeDataViewNode)TreeView.FocusedNode).DataNode;
                UiServerTcpCommunication communication = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(node);
                if (communication != null)
                {
                    // Uses the same child class and parent as AddSubDevice, but passes
                    // Containers.CascadeServer and keeps the dialog's default size.
                    SubDeviceManagerDialog dialog = new SubDeviceManagerDialog(communication, node.ServerNO, UiClassID.MODBUSTCPDEVPOINTGROUP, -1,
                        node.ObjectInfo.ObjectClassId, node.ObjectInfo.Id, Containers.CascadeServer);
                    dialog.ShowDialog();
                }
            }
        }
        /// <summary>
        /// Needs a DeviceManagerTabWindow tab form. It passes that window and the focused view node
        /// itself, not its data node, to SettingMapDialog.
        /// </summary>
        public void SetMap()
        {
            DeviceManagerTabWindow currentTabWindow = TabForm as DeviceManagerTabWindow;
            if (currentTabWindow != null)
            {
                if (TreeView.FocusedNode != null)
                {
                    SettingMapDialog dialog = new SettingMapDialog(currentTabWindow, TreeView.FocusedNode);
                    dialog.ShowDialog();
                }
            }
        }
        /// <summary>
        /// Has the same preconditions as the group export. However, it fetches the device with a
        /// GetObject message addressed to the node's own server number, and saves the template with
        /// the device's class and subclass instead of as an area template.
        /// </summary>
        public void ExportMap()
        {
            DeviceManagerTabWindow currentTabWindow = TabForm as DeviceManagerTabWindow;
            if (TreeView != null && TreeView.FocusedNode != null && currentTabWindow != null)
            {
                ShowMapControl mapControl = currentTabWindow.GetCurrentViewMapControl();
                if (mapControl == null)
                {
                    return;
                }
                if (!mapControl.IsSetBackground())
                {
                    UiMessageBox.ShowDialog("未设置组态，请设置后再导出！");
                    return;
                }

                UiTreeDataNode treeNode = ((TreeDataViewNode)TreeView.FocusedNode).DataNode;
                UiServerTcpCommunication commu = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(treeNode);
                if (commu == null)
                {
                    return;
                }
                // The request data has two entries: index 0 holds the save-mode flags (display,
                // communication, point view), and index 1 holds a one-element list with this
                // node's identity. The reply is read the same way, with the object list at index
                // 1.
                UiMessageBag bag = new UiMessageBag((ushort)(CommunicatorMessageCode.GetObject), treeNode.ServerNO, 0, false);
                bag.MessageData = new List<object>();
                bag.MessageData.Add(UiObjectSaveMode.NetDisplay | UiObjectSaveMode.NetComm | UiObjectSaveMode.NetPointView);
                List<UiObjectIdentity> oids = new List<UiObjectIdentity>();
                oids.Add(new UiObjectIdentity(treeNode.ObjectInfo.ObjectClassId, treeNode.ObjectInfo.Id));
                bag.MessageData.Add(oids);
                commu.SendMessageBag(bag, SendCallBackRecvRemoteGetObjectHandler);
                void SendCallBackRecvRemoteGetObjectHandler(UiServerTcpCommunication com, UiMessageBag msgResponse, UiMessageBag msgRequest)
                {
                    // The reply must have at least two data entries. Only the first returned
                    // object is used, and only if it is a UiDeviceBase; otherwise the export ends
                    // with no message.
                    if (msgResponse != null && msgResponse.MessageData.Count > 1)
                    {
                        List<UiNameObject> objects = msgResponse.MessageData[1] as List<UiNameObject>;
                        if (objects != null && objects.Count > 0)
                        {
                            UiDeviceBase device = objects[0] as UiDeviceBase;
                            if (device != null)
                            {
                                ExportMapTemeplate exportMapTemeplate = new ExportMapTemeplate();
                                SaveFileDialog saveFileDialog = new SaveFileDialog
                                {
                                    AddExtension = true,
                                    DefaultExt = ".MapTemeplate",
                                    Filter = "组态模板文件|*.MapTemeplate"
                                };
                                if (saveFileDialog.ShowDialog() == DialogResult.OK && saveFileDialog.FileName != "")
                                {
                                    // The class id is cast to int and passed with the subclass id,
                                    // so the saved template carries the kind of device the map was
                                    // built for.
                                    bool success = exportMapTemeplate.SaveDeviceMapTemplateFile(mapControl.MapCtrl.UiMapCanvas, saveFileDialog.FileName, commu, (int)device.ObjectClassId, device.ObjectSubClassID);
                                    if (!success)
                                    {
                                        UiMessageBox.ShowDialog("导出组态出错");
                                        return;
                                    }
                                    UiMessageBox.ShowDialog("导出成功!");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the device with GetNameObject, then asks DeviceSettingManager for its setting
        /// bytes. The lookup key is the device type, a MAC string and the network address. If no
        /// bytes come back, a message says the parameters cannot be obtained and no dialog opens.
        /// </summary>
        public void SyncDeviceParam()
        {
            if (TreeView.FocusedNode != null)
            {
                UiServerTcpCommunication communication = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(((TreeDataViewNode)TreeView.FocusedNode).DataNode);
                if (communication != null)
                {
                    int nId = ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ObjectInfo.Id;
                    UiClassID nClassID = ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ObjectInfo.ObjectClassId;
                    GetNameObject(nId, nClassID, communication, obj =>
                    {
                        if (obj != null)
                        {
                            UiModbusTcpDeviceBase modbusDevice = obj as UiModbusTcpDeviceBase;
                            if (modbusDevice != null)
                            {
                                // BitConverter.GetBytes lays out MACAddress in the machine's byte
                                // order, so on little-endian hardware the least significant byte
                                // comes first. BytesToMACString then formats those bytes. The
                                // password actions build the MAC string in the same way.
                                byte[] deviceParam = DeviceSettingManager.Single.GetNetWorkDeviceSettingData(modbusDevice.DeviceType, DeviceDataParse.BytesToMACString(BitConverter.GetBytes(modbusDevice.MACAddress)), modbusDevice.NetAddress);
                                if (deviceParam != null)
                                {
                                    SyncDeviceParamDialog syncDeivceParamDialog = new SyncDeviceParamDialog(communication, modbusDevice, deviceParam);
                                    syncDeivceParamDialog.ShowDialog();
                                }
                                else
                                {
                                    UiMessageBox.ShowDialog("无法获取设备的参数!");
                                }
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Sends GetObject for a single identity to the top-level server number and passes the
        /// first returned object to the action. The action is also called with null when the error
        /// code is not a success or the list is empty, so callers must check for null, as
        /// SyncDeviceParam does.
        /// </summary>
        private void GetNameObject(int nId, UiClassID nClassID, UiServerTcpCommunication communication, Action<UiNameObject> action)
        {
            UiMessageBag messageBag = new UiMessageBag((ushort)CommunicatorMessageCode.GetObject, communication.TopLevelServerNO, 0, false);
            messageBag.MessageData.Add(UiObjectSaveMode.NetDisplay | UiObjectSaveMode.NetComm | UiObjectSaveMode.NetPointView);
            messageBag.MessageData.Add(new List<UiObjectIdentity> { new UiObjectIdentity(nClassID, nId) });
            communication.SendMessageBag(messageBag, ReceiveNameObjectHandler);
            void ReceiveNameObjectHandler(UiServerTcpCommunication comm, UiMessageBag msgRnd, UiMessageBag rstMsg)
            {
                UiNameObject retNameObject = null;
                // The error code is checked before MessageData[1] is read, so a failed reply is
                // never parsed as an object list.
                if (ResultCodeEnumJudgeHelper.IsSucceeded(msgRnd.Head.ErrorCode))
                {
                    List<UiNameObject> objs = msgRnd.MessageData[1] as List<UiNameObject>;
                    if (objs != null && objs.Count > 0)
                        retNameObject = objs[0];
                }
                if (action != null)
                    action.Invoke(retNameObject);
            }
        }

        /// <summary>
        /// Fetches the device through UiNameObjectManager and acts only on a UiModbusTcpDeviceBase.
        /// The dialog receives the device type, MAC string and network address, but not the
        /// communicator.
        /// </summary>
        public void SettingDevicePassword()
        {
            if (TreeView.FocusedNode != null)
            {
                UiServerTcpCommunication communication = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(((TreeDataViewNode)TreeView.FocusedNode).DataNode);
                if (communication != null)
                {
                    UiNameObjectManager.Single.GetNameObject(communication, ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ObjectInfo.Id, ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ObjectInfo.ObjectClassId, obj =>
                    {
                        if (obj != null)
                        {
                            UiModbusTcpDeviceBase modbusDevice = obj as UiModbusTcpDeviceBase;
                            if (modbusDevice != null)
                            {
                                SettingDevicePasswordDialog settingDevicePasswordDialog = new SettingDevicePasswordDialog(modbusDevice.DeviceType, DeviceDataParse.BytesToMACString(BitConverter.GetBytes(modbusDevice.MACAddress)), modbusDevice.NetAddress);
                                settingDevicePasswordDialog.ShowDialog();
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Uses the same lookup and the same device identification as SettingDevicePassword, but
        /// opens the clear-password dialog.
        /// </summary>
        public void ClearDevicePassword()
        {
            if (TreeView.FocusedNode != null)
            {
                UiServerTcpCommunication communication = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(((TreeDataViewNode)TreeView.FocusedNode).DataNode);
                if (communication != null)
                {
                    UiNameObjectManager.Single.GetNameObject(communication, ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ObjectInfo.Id, ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ObjectInfo.ObjectClassId, obj =>
                    {
                        if (obj != null)
                        {
                            UiModbusTcpDeviceBase modbusDevice = obj as UiModbusTcpDeviceBase;
                            if (modbusDevice != null)
                            {
                                ClearDevicePasswordDialog clearDevicePasswordDialog = new ClearDevicePasswordDialog(modbusDevice.DeviceType, DeviceDataParse.BytesToMACString(BitConverter.GetBytes(modbusDevice.MACAddress)), modbusDevice.NetAddress);
                                clearDevicePasswordDialog.ShowDialog();
                            }
                        }
                    });
                }
            }
        }
    }
}
