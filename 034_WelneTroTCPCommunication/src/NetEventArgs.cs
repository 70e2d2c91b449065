/*
 * Wraps a connection's StateObject so the client and server can pass it to event subscribers, and
 * ToString delegates to that state.
 */
namespace WelneTro.TCPCommunication
{
    using System;

    /// <summary>
    /// 网络事件参数
    /// </summary>
    public class NetEventArgs : EventArgs
    {
        /// <summary>
        /// 状态对象
        /// </summary>
        public StateObject Data { get; set; }

        /// <summary>
        /// 初始化网络事件参数
        /// </summary>
        /// <param name="eventArg">状态对象</param>
        public NetEventArgs(StateObject eventArg)
        {
            Data = eventArg;
        }

        /// <summary>
        /// A null Data yields an empty string instead of throwing.
        /// </summary>
        public override string ToString()
        {
            if (Data != null)
            {
                return Data.ToString();
            }
            return string.Empty;
        }
    }
}
