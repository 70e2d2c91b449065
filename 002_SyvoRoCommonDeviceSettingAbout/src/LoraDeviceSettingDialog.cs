/*
 * Reuses the one-page wizard of DeviceCom140SettingDialog unchanged except for its page:
 * CreateDeviceInfoPage returns a LoraDeviceInfoSettingPage under the same title.
 */
using System.Windows.Controls;

namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// 新LORA设备的设置向导: 只有LORA参数一页
    /// </summary>
    public class LoraDeviceSettingDialog : DeviceCom140SettingDialog
    {
        protected override UserControl CreateDeviceInfoPage(DeviceSettingConfigInfo configInfo)
        {
            LoraDeviceInfoSettingPage page = new LoraDeviceInfoSettingPage(configInfo);
            page.WizardContentTitle = "设备参数";
            return page;
        }
    }
}
