namespace SyvoRo.WorkStation.DeviceManager.Dialog
{
    /// <summary>
    /// Field a device search matches on; values start at 1.
    /// </summary>
    public enum SearchType
    {
        /// <summary>
        /// 设备名
        /// </summary>
        DName = 1,
        /// <summary>
        /// IP
        /// </summary>
        IP = 2,
        /// <summary>
        /// MAC
        /// </summary>
        MAC = 3
    }
}
