/*
 * Adds server-node actions to the device tree, each driven by the focused tree node and the server
 * communicator found for it. Setting fetches the full server object before opening its property
 * dialog and writes the edited object back to the node. SearchDevice keeps its search state in
 * closures that live as long as the dialog. Name searches are matched locally. IP and MAC searches
 * go through FocusTreeNode, which visits the cached device nodes one at a time, waiting for each
 * device lookup to return before moving to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelneTro.Tree;
using WelneTro.UiObject;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;
using VCom.Windows;
using WelneTro.UiMessageCommonStruct;
using System.Windows;
using SyvoRo.Data;
using System.Windows.Controls;
using SyvoRo.WorkStation.DeviceManager.Dialog;

namespace SyvoRo.WorkStation.DeviceManager
{
    public class ServerShowObjectType : BaseShowObjectType
    {
        /// <summary>
        /// 设置
        /// </summary>
        public void Setting()
        {
            UiTreeNode node = TreeView.FocusedNode;

            // The chain of null checks and the class id test make sure the action only runs on a
            // server node that has object info.
            if (node != null && node.DataNode != null && node.DataNode.ObjectInfo != null && node.DataNode.ObjectInfo.ObjectClassId == UiClassID.UiServer)
            {
                UiTreeDataNode serverNode = node.DataNode;
                UiTreeServerDataNode treeServerDataNode = serverNode as UiTreeServerDataNode;
                // Both the typed server node and a communicator are needed; if either is missing,
                // nothing is sent and no dialog opens.
                UiServerTcpCommunication communicator = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(node);

                if (treeServerDataNode != null && communicator != null)
                {
                    UiServer uiServer = treeServerDataNode.UiServer;//服务器信息；

                    // Asks the server for one object with save mode Alls, identified by a single
                    // class id and id pair taken from the cached server info.
                    UiMessageBag msgSnd0 = new UiMessageBag(UiMessageType.OrderGetOneObject, uiServer.ServerNO, MsgProperty.Null, false);
                    msgSnd0.MessageData.Add(UiObjectSaveMode.Alls);

                    List<UiObjectIdentity> idList = new List<UiObjectIdentity>();
                    idList.Add(new UiObjectIdentity(uiServer.ObjectClassId, uiServer.Id));

                    msgSnd0.MessageData.Add(idList);

                    communicator.SendMessageBag(msgSnd0, delegate(UiServerTcpCommunication comm, UiMessageBag msgRnd, UiMessageBag msgRst)
                    {
                        // The reply must succeed and carry at least two entries, because the
                        // object list is read from index 1.
                        if (ResultCodeEnumJudgeHelper.IsSucceeded(msgRnd.Head.ErrorCode) && msgRnd.MessageData.Count >= 2)
                        {
                            List<UiNameObject> listNameObject = msgRnd.MessageData[1] as List<UiNameObject>;

                            if (listNameObject != null && listNameObject.Count > 0)
                            {
                                //服务器类型获取成功；
                                ServerPropertySettingDialog dialog = new ServerPropertySettingDialog(node.DataNode.ServerNO);
                                dialog.Communicator = communicator;
                                // Only the first object of the returned list is used, so the
                                // dialog edits freshly fetched data rather than the tree's cached
                                // copy.
                                dialog.UiServer = listNameObject[0] as UiServer;
                                dialog.IsTopServer = treeServerDataNode.IsTopLevelServerNode;
                                dialog.ShowDialog(delegate(object senderX, UiWindowStateChangedEventArgs eX)
                                    {
                                        // The tree node keeps its old server object unless the
                                        // dialog closes with Yes.
                                        if (dialog.DialogResult == DialogResult.Yes)
                                        {
                                            treeServerDataNode.UiServer = dialog.UiServer;
                                        }
                                    }, false, false);
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// 添加设备组
        /// </summary>
        public void AddDeviceGroup()
        {
            if (TreeView.FocusedNode != null)
            {
                UiServerTcpCommunication communication = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(TreeView.FocusedNode.DataNode);

                if (communication != null)
                {
                    // The focused node's object class and id are passed along with the server
                    // number and the link-group class.
                    DeviceGroupManagerDialog dialog = new DeviceGroupManagerDialog(communication, TreeView.FocusedNode.DataNode.ServerNO, UiClassID.UiDeviceLinkGroup, -1,
                                            TreeView.FocusedNode.DataNode.ObjectInfo.ObjectClassId, TreeView.FocusedNode.DataNode.ObjectInfo.Id);

                    dialog.ShowDialog(null, false, false);
                }
            }
        }
        public void SearchDevice()
        {
            if (TreeView.FocusedNode != null)
            {
                UiServerTcpCommunication communication = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(TreeView.FocusedNode.DataNode);//通讯

                if (communication != null)
                {
                    SearchDeviceDialog dialog = new SearchDeviceDialog();

                    // These locals are captured by the callback below, so they persist across
                    // repeated search requests from the same dialog.
                    List<UiTreeNode> deviceTreeNodeList = new List<UiTreeNode>();
                    List<UiTreeNode> searchDevice = new List<UiTreeNode>();
                    UiTreeDataNode selectNode = null;
                    string searchKey = string.Empty;
                    int focuIndex = 0;

                    dialog.m_FindTVFocus = (type, value) =>
                    {
                        // The device node list is built only on the first request and reused
                        // afterwards, so nodes added to the tree later are not seen by this
                        // dialog.
                        if (deviceTreeNodeList.Count == 0)
                        {
                            // Walks the view subtree under the top-level server. The predicate
                            // returns false for every node and is used only to collect nodes whose
                            // class derives from UiObject.
                            TreeView.GetViewNodeByDataNode(TreeView.FocusedNode.DataNode.TopLevelServerNode).Find(node =>
                            {
                                if (UiNameObject.IsDerivedFrom(node.DataNode.ObjectInfo.ObjectClassId, UiClassID.UiObject))
                                {
                                    deviceTreeNodeList.Add(node);
                                }

                                return false;
                            });
                        }

                        // Steps through the current matches. The first call focuses match 0; each
                        // later call advances focuIndex and wraps around, for example from 2 to 3
                        // to 0 with three matches. Nothing happens when there are no matches.
                        Action complateAction = () =>
                        {
                            if (searchDevice.Count > 0)
                            {
                                if (selectNode == null)
                                {
                                    selectNode = searchDevice[0].DataNode;
                                    TreeView.BringTreeNodeIntoView(selectNode);
                                    searchDevice[0].IsActive = true;
                                    searchDevice[0].IsExpanded = true;
                                }
                                else
                                {
                                    focuIndex++;

                                    if (focuIndex >= searchDevice.Count)
                                    {
                                        focuIndex = 0;
                                    }

                                    // With a single match the index always wraps back to the same
                                    // node, so focusing is not repeated.
                                    if (selectNode != searchDevice[focuIndex].DataNode)
                                    {
                                        selectNode = searchDevice[focuIndex].DataNode;
                                        TreeView.BringTreeNodeIntoView(selectNode);
                                        searchDevice[focuIndex].IsActive = true;
                                        searchDevice[focuIndex].IsExpanded = true;
                                    }
                                }
                            }
                        };

                        // A changed key resets the match list and cursor. The same key again only
                        // advances to the next match.
                        if (searchKey != value)
                        {
                            searchKey = value;
                            selectNode = null;
                            focuIndex = 0;
                            searchDevice = new List<UiTreeNode>();

                            if (type == SearchType.DName)
                            {
                                for (int i = 0; i < deviceTreeNodeList.Count; i++)
                                {
                                    // Device name search is a substring match on FullName that is
                                    // case-sensitive and runs synchronously.
                                    if (deviceTreeNodeList[i].DataNode.ObjectInfo.FullName.IndexOf(value) >= 0)
                                    {
                                        searchDevice.Add(deviceTreeNodeList[i]);
                                    }
                                }

                                complateAction();
                            }
                            else
                            {
                                // IP and MAC searches need device data from the server, so
                                // matching is delegated to the asynchronous recursive walk, which
                                // calls complateAction when it finishes.
                                FocusTreeNode(0, deviceTreeNodeList, communication, type, value, searchDevice, complateAction);
                            }
                        }
                        else
                        {
                            complateAction();
                        }
                    };

                    dialog.ShowDialog(null, false, false);
                }
            }
        }
        /// <summary>
        /// Checks node at index and recurses to index + 1 from inside the lookup callback, so only
        /// one request is outstanding at a time. Once the index passes the end of the list, or a
        /// null entry is reached, callback runs.
        /// </summary>
        public void FocusTreeNode(int index, List<UiTreeNode> nodes, UiServerTcpCommunication communication, SearchType type, string value, List<UiTreeNode> searchDevice, Action callback)
        {
            if (index >= nodes.Count)
            {
                callback();
            }
            else
            {
                UiTreeNode node = nodes[index];

                if (node == null)
                {
                    callback();
                }
                else
                {
                    // Captured per node, so it only prevents focusing the same node twice within
                    // one callback.
                    UiTreeDataNode treeNode = null;

                    // The lookup result arrives in the lambda; device may be null, in which case
                    // the walk simply continues.
                    UiNameObjectInfoManager.GetNameObjectInfoManager().GetNameObject<UiModbusTcpDeviceBase>(communication, communication.TopLevelServerNO, node.DataNode.ObjectInfo.ObjectClassId, node.DataNode.ObjectInfo.Id, device =>
                    {
                        bool isConteans = false;
                        if (device != null)
                        {
                            switch (type)
                            {
                                case SearchType.IP:
                                    // IP matches are substring matches. They are collected and
                                    // focused later by callback.
                                    if (device.NetAddress.Contains(value))
                                    {
                                        searchDevice.Add(node);
                                    }
                                    break;
                                case SearchType.MAC:
                                    // Reverses the byte order of the address before hex
                                    // formatting. On a little-endian machine, 0x0000AABBCCDDEEFF
                                    // becomes "ffeeddccbbaa0000".
                                    byte[] bteMac = BitConverter.GetBytes(device.MACAddress);
                                    Array.Reverse(bteMac);
                                    string mac = Convert.ToString(BitConverter.ToInt64(bteMac, 0), 16).ToLower();
                                    // Pads the hex text to 16 digits, and both sides are
                                    // lowercased, so the match ignores case and leading zeros are
                                    // kept.
                                    mac = mac.PadLeft(16, '0');

                                    if (mac.Contains(value.ToLower()))
                                    {
                                        // A MAC match focuses the node directly instead of adding
                                        // it to searchDevice, and isConteans stops the walk at
                                        // that node without calling callback.
                                        if (treeNode != node.DataNode)
                                        {
                                            treeNode = node.DataNode;
                                            TreeView.BringTreeNodeIntoView(node);
                                            node.IsActive = true;
                                            node.IsExpanded = true;
                                            isConteans = true;
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }

                        // The walk continues after IP checks and non-matching MAC checks.
                        if (isConteans == false)
                        {
                            index++;
                            FocusTreeNode(index, nodes, communication, type, value, searchDevice, callback);
                        }
                    },
                    UiObjectSaveMode.Alls, false);
                }
            }
        }
    }
}
