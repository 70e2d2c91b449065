using System.Collections.Generic;
using System.Windows.Controls;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// Base of the alarm template editors the custom alarm condition dialogs host: the devices the
    /// alarm comes from and the template's arguments.
    /// </summary>
    public class UCAlarmTemplateBase : UserControl
    {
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
