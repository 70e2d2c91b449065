/*
 * Event data for a received bag. The server form also carries the socket the bag arrived on, which
 * identifies the connection.
 */
using System;
using System.Net.Sockets;

namespace WelneTro.BaseProcessIsolationMessage
{
    /// <summary>
    /// 客户端收到消息包
    /// </summary>
    public class ProcessMessageBagEventArgs : EventArgs
    {
        public ProcessMessageBagEventArgs(ProcessMessageBag bag)
        {
            this.MessageBag = bag;
        }

        public ProcessMessageBag MessageBag { get; set; }
    }

    /// <summary>
    /// 服务端收到消息包, 带来源连接
    /// </summary>
    public class ReceiveMessageBagEventArgs : EventArgs
    {
        public ReceiveMessageBagEventArgs(ProcessMessageBag bag, Socket workSocket)
        {
            this.MessageBag = bag;
            this.WorkSocket = workSocket;
        }

        public ProcessMessageBag MessageBag { get; set; }

        public Socket WorkSocket { get; set; }
    }
}
