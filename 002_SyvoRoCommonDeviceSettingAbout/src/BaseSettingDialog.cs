using VCom.DeviceAPI;
using VCom.Windows;

namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// 设备设置向导的基类: 按型号配置和搜索到的设备信息初始化, 页面由子类加入,
    /// 完成时(Finished)把数据写入设备
    /// </summary>
    public abstract class BaseSettingDialog : BaseWizardWindow
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="configInfo">设备设置配置信息</param>
        /// <param name="deviceInfo">设备信息</param>
        /// <param name="settingData">从设备读出的设置数据</param>
        public abstract void Init(DeviceSettingConfigInfo configInfo, SearchNetworkDeviceInfo deviceInfo, byte[] settingData);
    }
}
