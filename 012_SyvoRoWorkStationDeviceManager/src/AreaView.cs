using WelneTro.MessageCommonStruct;
using WelneTro.Tree;
using WelneTro.UiObject;
using VCom.Windows;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// Questions about where a device stands in the object tree.
    /// </summary>
    public static class AreaView
    {
        /// <summary>
        /// Whether the device is an alarm device or controller, or sits below one.
        /// </summary>
        public static bool IsAlarmControlOrSubDevice(int topLevelServerNodeID, UiObjectIdentity identity)
        {
            UiTreeDataNode node = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetDeviceNode(topLevelServerNodeID, identity.Id);
            for (; node != null && node.ObjectInfo != null; node = node.ParentNode)
            {
                if (UiNameObject.IsDerivedFrom(node.ObjectInfo.ObjectClassId, UiClassID.AlarmDevice)
                    || UiNameObject.IsDerivedFrom(node.ObjectInfo.ObjectClassId, UiClassID.DeviceController))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
