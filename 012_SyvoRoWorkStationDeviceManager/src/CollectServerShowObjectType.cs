/*
 * Opens management dialogs for the node focused in TreeView. Each method reads the focused node's
 * data node, gets a UiServerTcpCommunication for it through UiTreeNodeHelper.GetMainCommunicator,
 * and shows a dialog built from that communicator, the node's ServerNO and its object info. A
 * method does nothing when no node is focused or no communicator is found. Setting opens the
 * collect-server dialog. AddModbusDevice and AddSubDevice open the Modbus-device or sub-device
 * dialog and also pass -1 and the focused node's class id and Id.
 */
using WelneTro.UiObject;
using WelneTro.UiMessage;

using VCom.Windows;
using WelneTro.WindowsAPI;
using WelneTro.Tree;
using WelneTro.Common;
using System.Windows;

namespace SyvoRo.WorkStation.DeviceManager
{ 
    /// <summary>
    /// TreeView、MapCtrl上显示设备对象时，该对象表示设备对象的显示方式
    /// 只在窗体或用户控件上显示设备对象时使用，代码范例是在右键菜单或双击事件中
    /// 设备对象的ObjectID和ClassID均只能在此类型的类或其子类中修改
    /// 不能在使用该类的类中修改，该类是UiSys的核心类不可更改
    /// </summary>
    public class CollectServerShowObjectType : BaseDeviceShowObjectType
    {
        public override void Setting()
        {
            if (TreeView.FocusedNode != null)
            {
                // The cast assumes the focused node is a TreeDataViewNode; any other node type
                // throws InvalidCastException here, while a node whose DataNode is null is
                // silently ignored.
                UiTreeDataNode dataNode = ((TreeDataViewNode)TreeView.FocusedNode).DataNode;//当前选中节点
                if (null != dataNode)
                {
                    UiServerTcpCommunication serverTcp = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(dataNode);
                    if (null != serverTcp)
                    {
                        // Only L2CollectServerClassID opens a dialog; every other class id falls
                        // through the switch and nothing is shown.
                        switch (dataNode.ObjectInfo.ObjectClassId)
                        {
                            case UiClassID.L2CollectServerClassID:
                                CollectServerManagerDialog dialog1 = new CollectServerManagerDialog(serverTcp, dataNode.ServerNO, dataNode.ObjectInfo as ItemNameObjectDisplayer);
                                dialog1.ShowDialog(null, false, false);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 增加采集设备
        /// </summary>
        public void AddModbusDevice()
        {
            if (TreeView.FocusedNode != null)
            {
                UiServerTcpCommunication serverTcp = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(((TreeDataViewNode)TreeView.FocusedNode).DataNode);//当前选中节点
                if (null != serverTcp)
                {
                    // Every argument after the communicator is read again from the focused node at
                    // call time: ServerNO, the Modbus manage class id, -1 as it stands, then the
                    // node's own class id and Id.
                    ModbusDeviceManagerDialog dialog = new ModbusDeviceManagerDialog(serverTcp, ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ServerNO, UiClassID.L2ModbusDeviceManageClassID, -1, ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ObjectInfo.ObjectClassId, ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ObjectInfo.Id);
                    // The size is fixed at 450 by 450 before ShowDialog, so the dialog opens at
                    // that size.
                    dialog.Width = 450;
                    dialog.Height = 450;
                    dialog.ShowDialog(null, false, false);
                }
            }
        }

        /// <summary>
        /// 增加从属设备
        /// </summary>
        public void AddSubDevice()
        {
            if (TreeView.FocusedNode != null)
            {
                UiServerTcpCommunication serverTcp = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(((TreeDataViewNode)TreeView.FocusedNode).DataNode);//当前选中节点
                if (null != serverTcp)
                {
                    // Same argument order as AddModbusDevice, but with the sub-device manage class
                    // id and an extra Containers.Detach argument at the end.
                    SubDeviceManagerDialog dialog = new SubDeviceManagerDialog(serverTcp, ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ServerNO, UiClassID.L2SubDeviceManageClassID, -1, ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ObjectInfo.ObjectClassId, ((TreeDataViewNode)TreeView.FocusedNode).DataNode.ObjectInfo.Id,Containers.Detach);
                    dialog.Width = 450;
                    dialog.Height = 450;
                    dialog.ShowDialog(null, false, false);
                }
            }
        }
    }
}
