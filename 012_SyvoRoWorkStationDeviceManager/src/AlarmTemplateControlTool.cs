using System.Collections.Generic;
using WelneTro.Tree;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// Makes the editor of an alarm template's arguments for the custom alarm condition dialogs.
    /// </summary>
    public static class AlarmTemplateControlTool
    {
        public static UCAlarmTemplateBase GetControl(int alarmTemplateId, int alarmConditionId, UiTreeDataNode dataNode, List<string> alarmTemplateArgs, bool isShowDevicePanel)
        {
            UCAlarmTemplateEdit control = new UCAlarmTemplateEdit();
            control.ObjectNode = dataNode;
            control.AlarmConditionID = alarmConditionId;
            control.IsShowDevicePanel = isShowDevicePanel;
            control.AlarmTemplateArgs = alarmTemplateArgs;
            if (!isShowDevicePanel && dataNode != null)
            {
                // Without the device panel the alarm comes from the device of the tree node.
                control.DeviceID.Add(dataNode.ObjectInfo.Id);
            }
            return control;
        }
    }
}
