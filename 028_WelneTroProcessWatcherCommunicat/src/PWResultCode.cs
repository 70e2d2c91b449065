namespace WelneTro.ProcessWatcher.Communication
{
    /// <summary>
    /// PW Communicat的结果代码
    /// </summary>
    public enum PWResultCode : int
    {
        /// <summary>
        /// 超时
        /// </summary>
        Timeout = -1,
        /// <summary>
        /// OK
        /// </summary>
        OK = 0,
    }
}
