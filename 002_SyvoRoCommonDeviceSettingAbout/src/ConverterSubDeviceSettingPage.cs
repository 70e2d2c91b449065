/*
 * Provides the protocol converter's sub-device page, which reuses ComInfoSettingPage unchanged
 * with the same config.
 */
namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// 协议转换器的级联设备参数页: 按配置的级联部分读写级联设备数据块
    /// </summary>
    public class ConverterSubDeviceSettingPage : ComInfoSettingPage
    {
        public ConverterSubDeviceSettingPage(DeviceSettingConfigInfo configInfo)
            : base(configInfo)
        {
        }
    }
}
