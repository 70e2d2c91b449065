namespace WelneTro.ProcessWatcher.Communication
{
    /// <summary>
    /// 消息ID
    /// </summary>
    public class PWMessageID
    {
        /// <summary> 请求
        /// </summary>
        public const int REQUEST_HEAD = 0x00000000;
        /// <summary> 响应
        /// </summary>
        public const int RESPONSE_HEAD = 0x00010000;
        /// <summary> 窗口状态的改变
        /// </summary>
        public const int PWM_0x00000001 = 0x00000001; //0001
        /// <summary>
        /// 窗口状态改变的响应
        /// </summary>
        public const int PWM_0x00010001 = 0x00010001; //0001
        /// <summary> 本机ProcessWatcher发生重启
        /// </summary>
        public const int PWM_0x00000002 = 0x00000002; //0002
        /// <summary>
        /// 本机ProcessWatcher发生重启响应
        /// </summary>
        public const int PWM_0x00010002 = 0x00010002; //0002
        /// <summary> 更新进程信息
        /// </summary>
        public const int PWM_0x00000003 = 0x00000003; //0003
        /// <summary>
        /// 更新进程信息响应
        /// </summary>
        public const int PWM_0x00010003 = 0x00010003; //0003
        /// <summary> 通知重新安装Hook
        /// </summary>
        public const int PWM_0x00000004 = 0x00000004; //0004
        /// <summary>
        /// 通知重新安装Hook响应
        /// </summary>
        public const int PWM_0x00010004 = 0x00010004; //0004
    }
}
