/*
 * Accepts named-pipe connections on a background thread and wraps each in a TClient built from the
 * accepted NamedPipeServerStream, keeping live clients in a list. A client is added before
 * ClientConnected is raised and Open starts its reading, and its own Disconnected event removes it
 * again; Stop ends accepting and disposes every listed client.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Reflection;
using System.Threading;

namespace WelneTro.Communication.Pipes
{
    /// <summary>
    /// 接入的一端
    /// </summary>
    public class ClientConnectedEventArgs<TClient> : EventArgs
    {
        public ClientConnectedEventArgs(TClient client)
        {
            this.Client = client;
        }

        public TClient Client { get; private set; }
    }

    /// <summary>
    /// 命名管道消息服务端: 每接入一个连接, 用 TClient 的管道流构造函数包装它并开始读
    /// </summary>
    public class NamePipeServer<THead, TBag, TClient>
        where THead : MessageBagHead
        where TBag : MessageBag<THead>
        where TClient : NamePipeClient<THead, TBag>
    {
        /// <summary>
        /// Passed as the maximum number of server instances for this pipe name.
        /// </summary>
        private readonly int m_BackBlog;
        private volatile bool m_IsStarted = false;
        private NamedPipeServerStream m_WaitingStream;
        private readonly List<TClient> m_ClientList = new List<TClient>();
        private readonly object m_ClientListLock = new object();

        public NamePipeServer(string pipeName, int backBlog)
        {
            this.PipeName = pipeName;
            m_BackBlog = backBlog;
        }

        public string PipeName { get; private set; }

        public event EventHandler<ClientConnectedEventArgs<TClient>> ClientConnected;

        public void Start()
        {
            // Repeated calls while running are ignored, so only one accept thread runs.
            if (m_IsStarted)
            {
                return;
            }
            m_IsStarted = true;
            Thread thread = new Thread(AcceptLoop);
            thread.IsBackground = true;
            thread.Start();
        }

        private void AcceptLoop()
        {
            while (m_IsStarted)
            {
                try
                {
                    NamedPipeServerStream stream = new NamedPipeServerStream(PipeName, PipeDirection.InOut, m_BackBlog, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                    // Kept so Stop can close the instance still waiting; closing it makes
                    // WaitForConnection throw.
                    m_WaitingStream = stream;
                    stream.WaitForConnection();
                    // Reflection finds TClient's constructor taking the stream, public or not; a
                    // TClient without one throws, and the failure is logged below.
                    TClient client = (TClient)Activator.CreateInstance(typeof(TClient), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { stream }, null);
                    // Subscribed before Open so a client that drops at once is still removed from
                    // the list.
                    client.Disconnected += (sender, e) =>
                    {
                        lock (m_ClientListLock)
                        {
                            m_ClientList.Remove(client);
                        }
                    };
                    lock (m_ClientListLock)
                    {
                        m_ClientList.Add(client);
                    }
                    // Raised before Open so handlers can attach MessageBagReceived before any
                    // packet is read.
                    if (ClientConnected != null)
                    {
                        ClientConnected(this, new ClientConnectedEventArgs<TClient>(client));
                    }
                    client.Open();
                }
                catch (Exception ex)
                {
                    // After Stop the exception from the closed waiting stream is expected and the
                    // loop just exits; otherwise the error is logged and the loop waits 1 second
                    // before accepting again.
                    if (m_IsStarted)
                    {
                        TestHelper.OutputMsg(string.Format("命名管道服务({0})接入失败: {1}", PipeName, ex.Message), true);
                        Thread.Sleep(1000);
                    }
                }
            }
        }

        public void Stop()
        {
            m_IsStarted = false;
            try
            {
                if (m_WaitingStream != null)
                {
                    m_WaitingStream.Close();
                }
            }
            catch
            {
            }
            lock (m_ClientListLock)
            {
                foreach (TClient client in m_ClientList)
                {
                    client.Dispose();
                }
                m_ClientList.Clear();
            }
        }
    }
}
