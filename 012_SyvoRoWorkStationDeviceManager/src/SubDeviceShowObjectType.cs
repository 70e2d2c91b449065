/*
 * Sub-device versions of the device tree actions, plus map configuration and map template export.
 * Setting replaces the base version without calling it and opens the sub-device dialog in a
 * container mode chosen from the parent node's class. SetMap and ExportMap both need the hosting
 * tab to be a DeviceManagerTabWindow. ExportMap first checks that the current map view has a
 * background, then asks the server for the focused object. Only when the reply carries a device
 * does it prompt for a file path and write the map canvas as a template. Apart from the
 * missing-background message, every early exit before the save dialog returns silently.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using VCom.Windows;

using WelneTro.Services;
using WelneTro.Tree;
using WelneTro.UiMessage;
using WelneTro.Utility.MultiLanguage;
using WelneTro.UiObject;
using WelneTro.Common;
using WelneTro.MessageCommonStruct;
using SyvoRo.MapControl;
using SyvoRo.Common.NameObjectViewAbout;
using System.Windows.Forms;
using SyvoRo.DevicePointConverterLib;

namespace SyvoRo.WorkStation.DeviceManager
{
    public class SubDeviceShowObjectType : BaseDeviceShowObjectType
    {
        public override void Setting()
        {
            if (TreeView.FocusedNode == null)
            {
                return;
            }

            UiTreeDataNode currentNode = (TreeView.FocusedNode as TreeDataViewNode).DataNode;
            if (currentNode == null)
            {
                return;
            }

            UiServerTcpCommunication com = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(currentNode);
            if (com == null)
            {
                return;
            }

            // Only SubDevice nodes are handled; because the base Setting is not called, a
            // DeviceGroup node does nothing here.
            switch (currentNode.ObjectInfo.ObjectClassId)
            {
                case UiClassID.SubDevice:
                    {
                        // With no parent the defaults are DeviceController and -1, and the branch
                        // tests below read these values.
                        UiTreeDataNode SubNode = currentNode.ParentNode;

                        UiClassID parentID = UiClassID.DeviceController;
                        int parentNum = -1;
                        if (SubNode != null)
                        {
                            parentID = SubNode.ObjectInfo.ObjectClassId;
                            parentNum = SubNode.ObjectInfo.Id;
                        }

                        SubDeviceManagerDialog dialog = null;

                        // The container mode follows the parent's class: a DeviceController parent
                        // (or no parent) gives Comprise, and a DetachDevice parent gives Detach.
                        // Any other parent class, for example one with Id 7, gives MoreDetach with
                        // parentNum 7. All three branches pass the same trailing true.
                        if (parentID == UiClassID.DeviceController)
                        {
                            dialog = new SubDeviceManagerDialog(com, currentNode.ServerNO, currentNode.ObjectInfo as ItemNameObjectDisplayer,
                            parentID, parentNum, Containers.Comprise, true);
                        }
                        else if (parentID == UiClassID.DetachDevice)
                        {
                            dialog = new SubDeviceManagerDialog(com, currentNode.ServerNO, currentNode.ObjectInfo as ItemNameObjectDisplayer,
                            parentID, parentNum, Containers.Detach, true);
                        }
                        else
                        {
                            dialog = new SubDeviceManagerDialog(com, currentNode.ServerNO, currentNode.ObjectInfo as ItemNameObjectDisplayer,
                            parentID, parentNum, Containers.MoreDetach, true);
                        }
                        // The 450 by 450 size is set after construction and before the modal show,
                        // so it applies in every container mode.
                        dialog.Width = 450;
                        dialog.Height = 450;
                        dialog.ShowDialog();
                        break;
                    }
            }
        }

        public void SetMap()
        {
            // The map dialog receives the window and the focused view node, not its data node.
            DeviceManagerTabWindow parentWnd = TabForm as DeviceManagerTabWindow;
            if (parentWnd == null || TreeView.FocusedNode == null)
            {
                return;
            }

            SettingMapDialog settingMapDialog = new SettingMapDialog(parentWnd, TreeView.FocusedNode);
            settingMapDialog.ShowDialog();
        }

        public void ExportMap()
        {
            DeviceManagerTabWindow parentWnd = TabForm as DeviceManagerTabWindow;
            if (TreeView != null && TreeView.FocusedNode != null && parentWnd != null)
            {
                // The map control taken here is captured by the reply callback below, so the
                // export writes whatever that control's canvas holds when the reply arrives.
                ShowMapControl mapControl = parentWnd.GetCurrentViewMapControl();
                if (mapControl == null)
                {
                    return;
                }
                // A missing background is the only early exit that shows a message.
                if (mapControl.IsSetBackground() == false)
                {
                    UiMessageBox.ShowDialog("未设置组态，请设置后再导出！");
                    return;
                }

                UiTreeDataNode findedObj = (TreeView.FocusedNode as TreeDataViewNode).DataNode;
                UiServerTcpCommunication commu = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(findedObj);
                if (commu == null)
                {
                    return;
                }
                // A GetObject request is sent to the node's own server number. Its data holds a
                // save-mode value first and then a list with one identity for the focused object.
                UiMessageBag msgBag = new UiMessageBag(CommNO.GetObject, findedObj.ServerNO,
                    default(MsgProperty), false);
                msgBag.MessageData = new List<Object>();
                msgBag.MessageData.Add((UiObjectSaveMode)0x00ffffff);
                List<UiObjectIdentity> findObjs = new List<UiObjectIdentity>();
                findObjs.Add(new UiObjectIdentity(findedObj.ObjectInfo.ObjectClassId, findedObj.ObjectInfo.Id));
                msgBag.MessageData.Add(findObjs);
                commu.SendMessageBag(msgBag,
                    (com, msgResponse, msgRequest) =>
                    {
                        // The reply must carry at least two data entries because the object list
                        // is read from index 1; index 0 is not read.
                        if (msgResponse != null && msgResponse != null && msgResponse.MessageData.Count > 1)
                        {
                            List<UiNameObject> objs = msgResponse.MessageData[1] as List<UiNameObject>;
                            if (objs != null && objs.Count > 0)
                            {
                                // Only the first returned object is used, and only if it is a
                                // UiDeviceBase; otherwise nothing is saved and no message appears.
                                UiDeviceBase devObj = objs[0] as UiDeviceBase;
                                if (devObj != null)
                                {
                                    ExportMapTemeplate mapTemplate = new ExportMapTemeplate();
                                    // The WinForms save dialog filters to the template extension
                                    // and appends it when the user leaves it off.
                                    SaveFileDialog saveFile = new SaveFileDialog();
                                    saveFile.AddExtension = true;
                                    saveFile.DefaultExt = ".MapTemeplate";
                                    saveFile.Filter = "组态模板文件|*.MapTemeplate";
                                    if (saveFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                    {
                                        if (saveFile.FileName != "")
                                        {
                                            // Writes the map canvas to the chosen file, passing
                                            // the communicator and the class id (as int) and
                                            // sub-class id taken from the server's reply object
                                            // rather than from the tree node.
                                            bool isSuc = mapTemplate.SaveDeviceMapTemplateFile(mapControl.MapCtrl.UiMapCanvas, saveFile.FileName,
                                                commu, (int)devObj.ObjectClassId, devObj.ObjectSubClassID);
                                            if (isSuc == false)
                                            {
                                                UiMessageBox.ShowDialog("导出组态出错");
                                                // This return only leaves the reply callback,
                                                // skipping the success message.
                                                return;
                                            }
                                            UiMessageBox.ShowDialog("导出成功!");
                                        }
                                    }
                                }
                            }
                        }
                    }
                );
            }
        }
    }
}
