/*
 * Implements a wizard page that handles no data. Entering and leaving always return true, and the
 * parameter object is neither read nor changed, so the page never blocks navigation.
 */
using System.Windows.Controls;
using VCom.Windows;

namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// 4G通讯模块的WIFI参数页
    /// 4G设置结构中没有WIFI参数的位置, 本页不读写设备参数
    /// </summary>
    public class Device4GIOWIFIInfoSettingPage : UserControl, IWizardContent
    {
        public string WizardContentTitle { get; set; }

        public bool EnterPage(object initiator)
        {
            return true;
        }

        public bool ExitPage(object dataAccepter)
        {
            return true;
        }
    }
}
