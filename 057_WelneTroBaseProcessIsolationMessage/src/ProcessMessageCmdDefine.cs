namespace WelneTro.BaseProcessIsolationMessage
{
    /// <summary>
    /// 进程间基础命令
    /// </summary>
    public enum ProcessMessageCmdDefine
    {
        /// <summary>
        /// 保活
        /// </summary>
        KEEP_ALIVE_CMD = 0x00000001,
    }

    /// <summary>
    /// 应答命令掩码: 应答命令 = 请求命令 | RESPONSE_MASK (0x50001 -> 0x60001)
    /// </summary>
    public enum ProcessMessageCmdResponseDefine
    {
        RESPONSE_MASK = 0x00010000,
    }
}
