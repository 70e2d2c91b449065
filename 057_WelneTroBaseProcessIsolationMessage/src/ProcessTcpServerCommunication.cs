/*
 * Listens on a TCP port for peer-process connections, parses each connection's incoming bytes into
 * ProcessMessageBag objects and raises MessageBagReceived with the bag and the socket it came
 * from. SendMessage writes a bag to a given socket and returns false until StartListern has
 * succeeded.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using WelneTro.TCPCommunication;

namespace WelneTro.BaseProcessIsolationMessage
{
    /// <summary>
    /// 辅助进程一侧的进程消息TCP服务端
    /// </summary>
    public class ProcessTcpServerCommunication
    {
        private TCPServer m_Server = null;

        public event EventHandler<NetEventArgs> NewConnected;
        public event EventHandler<NetEventArgs> Disconnected;
        public event EventHandler<ReceiveMessageBagEventArgs> MessageBagReceived;

        /// <summary>
        /// 开始监听; 随机端口时端口被占用就往上试下一个. 返回实际端口, 失败返回-1
        /// </summary>
        public int StartListern(int port, bool isRandomPort)
        {
            // Example: StartListern(5000, true) with 5000 in use logs the failure and tries 5001;
            // the first port that listens is returned. A starting port outside 1 to 65535, or
            // failing at 65535, gives -1; with isRandomPort false the first failure returns -1.
            for (; port > 0 && port <= 65535; port++)
            {
                TCPServer server = new TCPServer();
                server.Port = port;
                try
                {
                    server.StartListern();
                }
                catch (SocketException ex)
                {
                    TestHelper.OutputMsg(string.Format("监听端口{0}失败，原因：{1}", port, ex.Message), true);
                    if (isRandomPort)
                    {
                        continue;
                    }
                    return -1;
                }
                // Handlers are attached only to the server that listened; servers that failed are
                // dropped.
                server.NewConnected += new EventHandler<NetEventArgs>(m_Server_NewConnected);
                server.DisConnected += new EventHandler<NetEventArgs>(m_Server_DisConnected);
                server.ReceiveMessage += new EventHandler<NetEventArgs>(m_Server_ReceiveMessage);
                m_Server = server;
                return port;
            }
            return -1;
        }

        public bool SendMessage(ProcessMessageBag bag, Socket socket)
        {
            if (m_Server == null || bag == null || socket == null)
            {
                return false;
            }
            return m_Server.SendMessage(socket, ProcessMessageParserManager.SingleInstance.ToBytes(bag));
        }

        void m_Server_NewConnected(object sender, NetEventArgs e)
        {
            if (NewConnected != null)
            {
                NewConnected(this, e);
            }
        }

        void m_Server_DisConnected(object sender, NetEventArgs e)
        {
            if (Disconnected != null)
            {
                Disconnected(this, e);
            }
        }

        void m_Server_ReceiveMessage(object sender, NetEventArgs e)
        {
            List<ProcessMessageBag> bags = new List<ProcessMessageBag>();
            // Locking e.Data serializes parsing of one connection's receive buffer while other
            // connections parse independently; events are raised after the lock is released.
            lock (e.Data)
            {
                ProcessMessageBag bag;
                while (ProcessMessageParserManager.SingleInstance.AnalyseData(e.Data.ReceiveDataList, out bag))
                {
                    if (bag != null)
                    {
                        bags.Add(bag);
                    }
                }
            }
            foreach (ProcessMessageBag bag in bags)
            {
                if (MessageBagReceived != null)
                {
                    // The socket goes along so a handler can reply on that same connection through
                    // SendMessage.
                    MessageBagReceived(this, new ReceiveMessageBagEventArgs(bag, e.Data.WorkSocket));
                }
            }
        }
    }
}
