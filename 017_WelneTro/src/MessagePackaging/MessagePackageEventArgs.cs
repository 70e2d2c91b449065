/*
 * Carries a failure description and an integer code to packaging-failure handlers; MessagePackager
 * only ever constructs it with zero as the code.
 */
using System;

namespace WelneTro.MessagePackaging
{
    /// <summary>
    /// 消息打包事件参数
    /// </summary>
    public class MessagePackageEventArgs : EventArgs
    {
        public int ErrorCode;
        public string PackageLog;

        /// <summary>
        /// 消息打包事件参数
        /// </summary>
        /// <param name="packageLog"></param>
        /// <param name="errorCode"></param>
        public MessagePackageEventArgs(string packageLog, int errorCode)
        {
            PackageLog = packageLog;
            ErrorCode = errorCode;
        }
    }
}
