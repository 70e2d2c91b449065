namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// Attribute ids of a device point (class UiDevicePoint). 0x0700A002 (shown) is the id the
    /// point editors set; the others follow it as the next flags.
    /// </summary>
    public static class ObjectPointAttributeDefine
    {
        /// <summary>
        /// 显示
        /// </summary>
        public const int IsShowContent = 0x0700A002;

        /// <summary>
        /// 保存到数据库
        /// </summary>
        public const int SaveToDB = 0x0700A008;

        /// <summary>
        /// 数字低低(使用脉冲长度)
        /// </summary>
        public const int IsUsePulseLength = 0x0700A010;
    }
}
