/*
 * Connects a TCPClient to a peer process, turns received bytes into ProcessMessageBag objects and
 * routes each one either to the callback registered when its request was sent or to
 * MessageBagReceived. SendMessage stores a callback under the bag's TransactionNo. ReceiveBack
 * takes that entry out when a bag with the same number arrives. A 200 ms timer removes entries
 * older than 20 seconds and calls their callbacks with null. m_IsOpen is set by the client's
 * connect events and cleared by CloseClient; set IPAddress and Port before StartConnect, which
 * copies them into the new client.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using WelneTro.TCPCommunication;

namespace WelneTro.BaseProcessIsolationMessage
{
    /// <summary>
    /// 主程序一侧的进程消息TCP客户端: 应答按序列号交给发送时的回调(20秒无应答回调null), 其余消息走 MessageBagReceived
    /// </summary>
    public class ProcessTcpClientCommunication
    {
        private class MessageArgs
        {
            public DateTime SendTime = DateTime.Now;
            public Action<ProcessMessageBag> SendBackAction;
        }

        private TCPClient m_Client = null;
        private readonly object m_ClientLock = new object();
        private readonly object m_ReceiveLock = new object();
        /// <summary>
        /// volatile because TCPClient event threads write it and SendMessage callers read it
        /// without a lock.
        /// </summary>
        private volatile bool m_IsOpen = false;

        /// <summary>
        /// Keyed by TransactionNo and guarded by m_MessageActionListLock; an entry lives until a
        /// reply or the 20-second timeout removes it.
        /// </summary>
        private readonly Dictionary<int, MessageArgs> m_MessageActionList = new Dictionary<int, MessageArgs>();
        private readonly object m_MessageActionListLock = new object();
        private readonly System.Timers.Timer m_TimeOutTimer = new System.Timers.Timer();

        public event EventHandler<EventArgs> Opened;
        public event EventHandler<EventArgs> Disconnected;
        public event EventHandler<EventArgs> ConnectFailed;
        public event EventHandler<ProcessMessageBagEventArgs> MessageBagReceived;

        public ProcessTcpClientCommunication()
        {
            IPAddress = "127.0.0.1";
            // The timer polls from construction on, connected or not, so a callback times out at
            // most about 200 ms after its 20 seconds pass.
            m_TimeOutTimer.Interval = 200;
            m_TimeOutTimer.Elapsed += new ElapsedEventHandler(m_TimeOutTimer_Elapsed);
            m_TimeOutTimer.Start();
        }

        public string IPAddress { get; set; }

        public int Port { get; set; }

        public bool IsOpen
        {
            get { return m_IsOpen; }
        }

        public void StartConnect()
        {
            lock (m_ClientLock)
            {
                // The previous client is unsubscribed and stopped first, so calling StartConnect
                // again replaces the connection rather than adding a second one.
                CloseClient();
                m_Client = new TCPClient();
                m_Client.ServerAddress = IPAddress;
                m_Client.Port = Port;
                m_Client.ConnectSucceed += new EventHandler<EventArgs>(m_Client_ConnectSucceed);
                m_Client.ConnectFail += new EventHandler<EventArgs>(m_Client_ConnectFail);
                m_Client.DisConnected += new EventHandler<NetEventArgs>(m_Client_DisConnected);
                m_Client.ReceiveMessage += new EventHandler<NetEventArgs>(m_Client_ReceiveMessage);
                m_Client.StartConnect();
            }
        }

        public void StopConnect()
        {
            lock (m_ClientLock)
            {
                CloseClient();
            }
        }

        /// <summary>
        /// 旧连接的事件先退订, 关闭它不会再报断开
        /// </summary>
        private void CloseClient()
        {
            m_IsOpen = false;
            if (m_Client != null)
            {
                m_Client.ConnectSucceed -= new EventHandler<EventArgs>(m_Client_ConnectSucceed);
                m_Client.ConnectFail -= new EventHandler<EventArgs>(m_Client_ConnectFail);
                m_Client.DisConnected -= new EventHandler<NetEventArgs>(m_Client_DisConnected);
                m_Client.ReceiveMessage -= new EventHandler<NetEventArgs>(m_Client_ReceiveMessage);
                m_Client.StopConnect();
                m_Client = null;
            }
        }

        /// <summary>
        /// 发送消息; 未连接时回调立即得到null
        /// </summary>
        public void SendMessage(ProcessMessageBag bag, Action<ProcessMessageBag> action)
        {
            // Reading m_Client once keeps this call on one client even if StartConnect or
            // StopConnect swap the field meanwhile, since this method does not take m_ClientLock.
            TCPClient client = m_Client;
            if (!m_IsOpen || client == null)
            {
                if (action != null)
                {
                    action(null);
                }
                return;
            }

            byte[] bytes = ProcessMessageParserManager.SingleInstance.ToBytes(bag);
            if (action != null)
            {
                lock (m_MessageActionListLock)
                {
                    // With a duplicate TransactionNo the earlier callback stays registered and
                    // this action is not stored, so the reply goes to the earlier one.
                    if (!m_MessageActionList.ContainsKey(bag.Head.TransactionNo))
                    {
                        MessageArgs args = new MessageArgs();
                        args.SendBackAction = action;
                        m_MessageActionList.Add(bag.Head.TransactionNo, args);
                    }
                }
            }
            // The callback is registered before the bytes go out so that a reply arriving quickly
            // still finds its entry.
            client.SendMessage(bytes);
        }

        void m_Client_ConnectSucceed(object sender, EventArgs e)
        {
            m_IsOpen = true;
            if (Opened != null)
            {
                Opened(this, e);
            }
        }

        void m_Client_ConnectFail(object sender, EventArgs e)
        {
            m_IsOpen = false;
            if (ConnectFailed != null)
            {
                ConnectFailed(this, e);
            }
        }

        void m_Client_DisConnected(object sender, NetEventArgs e)
        {
            // Disconnected is raised at most once per successful connection; a drop before
            // ConnectSucceed, or after CloseClient cleared the flag, is ignored.
            if (!m_IsOpen)
            {
                return;
            }
            m_IsOpen = false;
            if (Disconnected != null)
            {
                Disconnected(this, e);
            }
        }

        void m_Client_ReceiveMessage(object sender, NetEventArgs e)
        {
            List<ProcessMessageBag> bags = new List<ProcessMessageBag>();
            // AnalyseData is called on the shared receive buffer until it reports no further
            // complete message; a true result with a null bag is skipped. Bags are dispatched
            // after the lock is released.
            lock (m_ReceiveLock)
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
                ReceiveBack(bag);
            }
        }

        private void ReceiveBack(ProcessMessageBag bag)
        {
            // Each bag is handled on a thread-pool thread, so handlers do not block the receive
            // thread, but several bags may be handled concurrently and in any order.
            ThreadPool.QueueUserWorkItem(obj =>
            {
                MessageArgs args = null;
                lock (m_MessageActionListLock)
                {
                    // Removing the entry under the lock means a reply and the timeout cannot both
                    // take the same callback; whichever removes it first invokes it.
                    if (m_MessageActionList.TryGetValue(bag.Head.TransactionNo, out args))
                    {
                        m_MessageActionList.Remove(bag.Head.TransactionNo);
                    }
                }
                if (args != null)
                {
                    args.SendBackAction(bag);
                }
                else if (MessageBagReceived != null)
                {
                    MessageBagReceived(this, new ProcessMessageBagEventArgs(bag));
                }
            });
        }

        void m_TimeOutTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping the timer during the scan and restarting it in finally keeps Elapsed calls
            // from overlapping when callbacks are slow.
            m_TimeOutTimer.Stop();
            try
            {
                List<MessageArgs> timeOutList = new List<MessageArgs>();
                lock (m_MessageActionListLock)
                {
                    List<int> removeList = new List<int>();
                    foreach (KeyValuePair<int, MessageArgs> kv in m_MessageActionList)
                    {
                        // Example: a request sent at 10.0 s is still pending at a 30.1 s tick;
                        // 20.1 exceeds 20, so it is removed and its callback gets null.
                        if ((DateTime.Now - kv.Value.SendTime).TotalSeconds > 20)
                        {
                            removeList.Add(kv.Key);
                            timeOutList.Add(kv.Value);
                        }
                    }
                    foreach (int key in removeList)
                    {
                        m_MessageActionList.Remove(key);
                    }
                }
                // Callbacks run outside the lock, each in its own try, so one that throws does not
                // stop the others or the timer restart.
                foreach (MessageArgs args in timeOutList)
                {
                    try
                    {
                        args.SendBackAction(null);
                    }
                    catch (Exception ex)
                    {
                        TestHelper.OutputMsg(ex.ToString(), true);
                    }
                }
            }
            finally
            {
                m_TimeOutTimer.Start();
            }
        }
    }
}
