/*
 * Exposes model numbers as static properties that look each value up by model name through
 * DeviceModel.GetModelId on every read, rather than holding constants.
 */
using VCom.Windows.Common;

namespace SyvoRo.Common.DeviceSettingAbout
{
    /// <summary>
    /// 常量
    /// </summary>
    public static class ConstValue
    {
        /// <summary>
        /// 设备型号号码(按型号名称从型号配置中取得, 配置中没有时为-1)
        /// </summary>
        public static class DeviceModelID
        {
            public static int N7821
            {
                get { return DeviceModel.GetModelId("N7821"); }
            }

            public static int N7822
            {
                get { return DeviceModel.GetModelId("N7822"); }
            }
        }
    }
}
