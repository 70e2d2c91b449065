/*
 * Base type for the point-value editors: a subclass loads a device point into its inputs and
 * returns the edited value, which is null by default.
 */
using System.Windows.Controls;
using WelneTro.UiObject;

namespace SyvoRo.DevicePointControl
{
    /// <summary>
    /// 点值控制列表
    /// </summary>
    public class BaseDevicePointControl : UserControl
    {
        public virtual void SetDevicePointControlParam(UiDevicePoint devicePoint)
        {
        }

        public virtual object GetDevicePointValue()
        {
            return null;
        }
    }
}
