using System.Collections.Generic;
using System.Windows.Controls;
using WelneTro.Tree;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// Base of the alarm template editors the custom alarm condition dialogs host: the tree node
    /// and condition they edit for, the devices the alarm comes from and the template's arguments.
    /// </summary>
    public class UCAlarmTemplateBase : UserControl
    {
        /// <summary>The tree node of the device the condition belongs to.</summary>
        public UiTreeDataNode ObjectNode { get; set; }

        /// <summary>The id of the edited alarm condition, -1 for a new one.</summary>
        public int AlarmConditionID { get; set; }

        /// <summary>Whether the editor shows its device point panel.</summary>
        public bool IsShowDevicePanel { get; set; }

        public virtual List<int> DeviceID
        {
            get { return null; }
        }

        public virtual List<string> AlarmTemplateArgs
        {
            get { return null; }
            set { }
        }
    }
}
