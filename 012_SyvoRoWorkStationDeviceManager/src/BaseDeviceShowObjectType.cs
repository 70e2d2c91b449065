/*
 * Actions on the focused device tree node: each method takes the focused node of the tree view,
 * gets its data node and, for most actions, the main server communicator, then opens a modal
 * dialog or sends a request. If any link in that chain is missing (no focus, no data node, no
 * communicator), the method returns without telling the user. Setting, Delete and
 * ManageDevicePoint are virtual, so derived show-object types can replace them. Delete asks for
 * confirmation first and reports only failures that the server sends back. ManageCustomAlarm needs
 * no communicator and passes the data node straight to its dialog.
 */
using System.Windows;
using SyvoRo.Windows.Controls;
using VCom.Windows;
using WelneTro.Tree;
using WelneTro.UiObject;
using WelneTro.Common;
using WelneTro.UiMessage;
using WelneTro.Utility.MultiLanguage;
using SyvoRo.Common.DeviceSettingAbout;
using WelneTro.MessageCommonStruct;

namespace SyvoRo.WorkStation.DeviceManager
{
    public class BaseDeviceShowObjectType : BaseShowObjectType
    {
        public virtual void Setting()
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
            // Only DeviceGroup nodes open a dialog; any other class id matches no case, so the
            // call does nothing.
            switch (currentNode.ObjectInfo.ObjectClassId)
            {
                case UiClassID.DeviceGroup:
                    {
                        ItemNameObjectDisplayer deviceInfo = currentNode.ObjectInfo as ItemNameObjectDisplayer;

                        // The group dialog gets the node's own server number, not the top-level
                        // server number that Delete uses.
                        DeviceGroupManagerDialog dialog = new DeviceGroupManagerDialog(com, currentNode.ServerNO, deviceInfo);
                        dialog.ShowDialog();
                        break;
                    }
            }
        }

        public virtual void Delete()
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

            // The display text is read once here and reused in both the confirmation prompt and
            // any later failure message.
            string strObjectName = currentNode.DisplayText;
            // The prompt offers OK and Cancel, and the delete request is built only inside the
            // callback when OK is chosen, so Cancel sends nothing.
            UiMessageBox.ShowDialog(string.Format("是否删除[{0}]?", strObjectName), "提示", UiMessageButtons.OKAndCanel, r =>
                {
                    if (r == DialogResult.OK)
                    {
                        // The delete goes to the communicator's top-level server number with a
                        // default message property, and the target is named by a single
                        // class-id/id identity in the message data.
                        UiMessageBag msgBag = new UiMessageBag(MsgOperator.DeleteNameObject, com.TopLevelServerNO,
                            default(MsgProperty), false);
                        msgBag.MessageData.Add(new UiObjectIdentity(currentNode.ObjectInfo.ObjectClassId, currentNode.ObjectInfo.Id));
                        com.SendMessageBag(msgBag,
                            (comm, rndMsg, sndMsg) =>
                            {
                                // A successful reply and a null reply both pass silently; only a
                                // reply whose error code is judged failed shows a message with the
                                // localized error text.
                                if (rndMsg != null && ResultCodeEnumJudgeHelper.IsFailed(rndMsg.Head.ErrorCode))
                                {
                                    UiMessageBox.ShowDialog(string.Format("删除[{0}]失败,原因:{1}",
                                    strObjectName, Services.GetText(rndMsg.Head.ErrorCode)));
                                }
                            });
                    }
                }
            );
        }

        /// <summary>
        /// Unlike the other actions, this one also reads the node through TabForm.TreeView, and it
        /// passes the view node itself, not its data node, to GetMainCommunicator and to the
        /// editor.
        /// </summary>
        public virtual void ManageDevicePoint()
        {
            if (TreeView.FocusedNode == null)
            {
                return;
            }
            TreeDataViewNode focusedDataViewNode = TabForm.TreeView.FocusedNode as TreeDataViewNode;
            if (focusedDataViewNode == null || focusedDataViewNode.DataNode == null)
            {
                return;
            }
            UiServerTcpCommunication com = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(TreeView.FocusedNode);
            if (com == null)
            {
                return;
            }
            // The device point editor is hosted in a generic popup sized 650 wide by 500 high,
            // with a header looked up by a multi-language key.
            BasePopupDialog dialog = new BasePopupDialog();
            // The node is read through TabForm.TreeView rather than TreeView, so both must point
            // at the same focused node.
            EditDevicePoint devicePointSetting = new EditDevicePoint(com,
                (TabForm.TreeView.FocusedNode as TreeDataViewNode).DataNode.ObjectInfo,
                (TabForm.TreeView.FocusedNode as TreeDataViewNode).DataNode.ServerNO, TreeView.FocusedNode);

            dialog.Height = 500;
            dialog.Width = 650;
            dialog.Header = MultiLanguageHelper.GetMultiLanguage("BaseDeviceShowObjectType.ManageDevicePoint", this);
            dialog.Content = devicePointSetting;
            dialog.ShowDialog();
        }

        /// <summary>
        /// Not virtual and needs no communicator: the alarm condition dialog gets only the data
        /// node.
        /// </summary>
        public void ManageCustomAlarm()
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

            CustomAlarmConditionList dialog = new CustomAlarmConditionList(currentNode);
            dialog.ShowDialog();
        }

        public void ManageCustomLinkage()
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

            // The linkage dialog receives the communicator and the whole data node, not a server
            // number and object info as the group dialog does.
            CustomLinkageManagerDialog dialog = new CustomLinkageManagerDialog(com, currentNode);
            dialog.ShowDialog();
        }
    }
}
