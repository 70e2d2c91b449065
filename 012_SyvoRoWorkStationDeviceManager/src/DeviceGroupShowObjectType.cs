/*
 * Provides the menu actions for a device group node in the device tree. Four add actions share one
 * flow: read the focused tree node, resolve its server communicator, and open a manager dialog
 * that is preset with a child class and with the group's class id and id as the parent. The export
 * and import actions work on the map shown in the current DeviceManagerTabWindow and move it to or
 * from a .MapTemeplate file. All state comes from the base class, mainly TreeView.FocusedNode and
 * TabForm. An action does nothing if no node is focused or no communicator is found.
 */
using VCom.Windows.Common;
using System;
using System.Windows;
using SyvoRo.Common.NameObjectViewAbout;
using WelneTro.Tree;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using System.Windows.Controls;
using VCom.Windows;
using WelneTro.Windows.DockingLibrary;

using SyvoRo.Data;
using SyvoRo.MapControl;
using WelneTro.MessageCommonStruct;
using System.Windows.Forms;
using DialogResult = System.Windows.Forms.DialogResult;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// 设备群节点
    /// </summary>
    public class DeviceGroupShowObjectType : BaseDeviceShowObjectType
    {
        /// <summary>
        /// Opens the collect-server dialog with COLLVCOMSERVER as the child class. Besides the
        /// child class, the dialog gets the group's server number, -1, and the group's class id and
        /// id. DeviceGroupShowObjectType's other add methods pass their arguments in the same
        /// order.
        /// </summary>
        public void AddCollectServer()
        {
            if (TreeView.FocusedNode != null)
            {
                // GetMainCommunicator resolves the communicator from the data node. A null result
                // is the only thing besides a missing focus that stops the dialog from opening.
                UiServerTcpCommunication communication = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(((TreeDataViewNode)TreeView.FocusedNode).DataNode);
                if (communication != null)
                {
                    CollectServerManagerDialog collectServerManagerDialog = new CollectServerManagerDialog(communication, ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ServerNO,
                        UiClassID.COLLVCOMSERVER, -1, ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ObjectInfo.ObjectClassId, ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ObjectInfo.Id);
                    collectServerManagerDialog.ShowDialog();
                }
            }

        }
        /// <summary>
        /// Same flow as AddCollectServer, but MODBUSTCPDEVICE is the child class, so a Modbus TCP
        /// device is created under the focused group.
        /// </summary>
        public void AddModbusDevice()
        {
            if (TreeView.FocusedNode != null)
            {
                UiServerTcpCommunication communication = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(((TreeDataViewNode)TreeView.FocusedNode).DataNode);
                if (communication != null)
                {
                    ModbusDeviceManagerDialog modbusTcpDeviceManagerDialog = new ModbusDeviceManagerDialog(communication, ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ServerNO,
                        UiClassID.MODBUSTCPDEVICE, -1, ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ObjectInfo.ObjectClassId,
                        ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ObjectInfo.Id);
                    modbusTcpDeviceManagerDialog.ShowDialog();
                }
            }

        }
        /// <summary>
        /// Same flow with VCOM_STATION as the child class. Of DeviceGroupShowObjectType's add
        /// methods, only this one also passes a Containers value, MoreDetach.
        /// </summary>
        public void AddSubDevice()
        {
            if (TreeView.FocusedNode != null)
            {
                UiServerTcpCommunication communication = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(((TreeDataViewNode)TreeView.FocusedNode).DataNode);
                if (communication != null)
                {
                    SubDeviceManagerDialog subDeviceManagerDialog = new SubDeviceManagerDialog(communication, ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ServerNO,
                       UiClassID.VCOM_STATION, -1, ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ObjectInfo.ObjectClassId, ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ObjectInfo.Id,
                       Containers.MoreDetach);
                    subDeviceManagerDialog.ShowDialog();
                }
            }
        }
        /// <summary>
        /// Same flow with DEVICEGROUP as the child class, so a new group is created under the
        /// focused group.
        /// </summary>
        public void AddDeviceGroup()
        {
            if (TreeView.FocusedNode != null)
            {
                UiServerTcpCommunication communication = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(((TreeDataViewNode)TreeView.FocusedNode).DataNode);
                if (communication != null)
                {
                    DeviceGroupManagerDialog addDeviceGroupDialog = new DeviceGroupManagerDialog(communication, ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ServerNO,
                        UiClassID.DEVICEGROUP, -1, ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ObjectInfo.ObjectClassId, ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ObjectInfo.Id);
                    addDeviceGroupDialog.ShowDialog();
                }
            }
        }
        /// <summary>
        /// Exports the map currently shown in the tab, not anything read from the tree node. It
        /// needs a tree, a focused node, and a tab form of type DeviceManagerTabWindow, and it
        /// silently does nothing if any of them is missing.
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
                // A map with no background is treated as having no configuration. A message asks
                // the user to set it up first, and the export stops.
                if (!mapControl.IsSetBackground())
                {
                    UiMessageBox.ShowDialog("未设置组态，请设置后再导出！");
                    return;
                }
                    UiTreeDataNode treeNode = ((TreeDataViewNode)TreeView.FocusedNode).DataNode;
                UiServerTcpCommunication communication = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(treeNode);
                // The name object is fetched asynchronously. The save dialog and the export run
                // inside the callback, and only when the object is a UiAreaGroup; any other type
                // ends the action with no message.
                if (communication != null)
                    UiNameObjectManager.Single.GetNameObject(communication, treeNode.ObjectInfo.Id, treeNode.ObjectInfo.ObjectClassId, obj =>
                    {
                        UiAreaGroup compreAreaGroup = obj as UiAreaGroup;
                        if (compreAreaGroup != null)
                        {
                            ExportMapTemeplate exportMapTemeplate = new ExportMapTemeplate();
                            SaveFileDialog saveFileDialog = new SaveFileDialog
                            {
                                AddExtension = true,
                                DefaultExt = ".MapTemeplate",
                                Filter = "组态模板文件|*.MapTemeplate"
                            };
                            // If the dialog is cancelled or returns an empty file name, the action
                            // ends without a message.
                            if (saveFileDialog.ShowDialog() == DialogResult.OK && saveFileDialog.FileName != "")
                            {
                                // SaveAreaMapTemplateFile writes the current map control's canvas
                                // to the chosen path. If it returns false, an error message is
                                // shown and the success message is skipped.
                                bool success = exportMapTemeplate.SaveAreaMapTemplateFile(mapControl.MapCtrl.UiMapCanvas, saveFileDialog.FileName, communication);
                                if (!success)
                                {
                                    UiMessageBox.ShowDialog("导出组态出错");
                                    return;
                                }
                                UiMessageBox.ShowDialog("导出成功!");
                            }
                        }
                    });
            }
        }
        /// <summary>
        /// Imports a .MapTemeplate file into the current tab's map view for the focused node. The
        /// file's contents are applied by MapTemplateManager, not here.
        /// </summary>
        public void ImportMap()
        {
            // The data node must exist, because it supplies the communicator and is also the
            // target passed to ImportMapTemplate.
            if (TreeView.FocusedNode != null && ((TreeDataViewNode)TreeView.FocusedNode).DataNode != null)
            {
                UiServerTcpCommunication communication = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(((TreeDataViewNode)TreeView.FocusedNode).DataNode);
                if (communication != null)
                {
                    DeviceManagerTabWindow currentTabWindow = TabForm as DeviceManagerTabWindow;
                    if (TreeView != null && TreeView.FocusedNode != null && currentTabWindow != null)
                    {
                        OpenFileDialog saveFileDialog = new OpenFileDialog
                        {
                            AddExtension = true,
                            Filter = "组态文件|*.MapTemeplate"
                        };
                        if (saveFileDialog.ShowDialog() == DialogResult.OK && saveFileDialog.FileName != "")
                        {
                            // Only the file path is set on the config info before it is passed to
                            // the template manager.
                            MapTemplateConfigInfo mapTemplateConfigInfo = new MapTemplateConfigInfo();
                            mapTemplateConfigInfo.MapTemplateFile = saveFileDialog.FileName;
                            // The import target is whatever map control the tab is currently
                            // showing. The outcome arrives through the callback: true shows a
                            // success message and false shows a failure message.
                            MapTemplateManager.Single.ImportMapTemplate(currentTabWindow.GetCurrentViewMapControl(), ((TreeDataViewNode)TreeView.FocusedNode).DataNode, mapTemplateConfigInfo, false,
                                result =>
                                {
                                    if (result)
                                        UiMessageBox.ShowDialog("导入成功!");
                                    else
                                        UiMessageBox.ShowDialog("导入失败!");
                                });
                        }
                    }
                }
            }
        }
    }
}
