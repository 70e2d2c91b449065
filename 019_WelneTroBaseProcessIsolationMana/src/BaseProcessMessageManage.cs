/*
 * Runs the TCP server inside the child process and shuts that process down when it is left idle.
 * StartListen binds a port, optionally scanning upward from the requested one for a free port,
 * subscribes to connect, disconnect and message events, and starts a 2-second timer. Connected
 * sockets are kept in m_ClientList under m_ClientListLock, which the event handlers and the timer
 * share. The timer kills the process once no client has been connected for longer than the close
 * time. Keep-alive commands are answered here; other messages go to the overridable
 * ProcessMessage, whose callback replies with the request's transaction number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelneTro.BaseProcessIsolationMessage;
using WelneTro.TCPCommunication;
using System.Net.Sockets;
using System.Timers;
using System.Threading;
using System.Diagnostics;

using System.Net.NetworkInformation;
using System.Net;

namespace WelneTro.BaseProcessIsolationManage
{
    public class BaseProcessMessageManage
    {

        ProcessTcpServerCommunication m_Communication = new ProcessTcpServerCommunication();

        /// <summary>
        /// Sockets currently connected. Connection events add and remove entries, and the timer
        /// reads the list; an empty list is what starts the idle countdown.
        /// </summary>
        List<Socket> m_ClientList = new List<Socket>();
        readonly object m_ClientListLock = new object();

        /// <summary>
        /// Initialised when the object is created, so the idle countdown also covers the time
        /// before the first client connects; each timer tick that finds clients moves it forward.
        /// </summary>
        DateTime m_LastConnectTime = DateTime.Now;

        /// <summary>
        /// Idle limit in seconds; StartListen overwrites it.
        /// </summary>
        int m_CloseTime = 30;

        /// <summary>
        /// 开启监听
        /// </summary>
        /// <param name="listenPort">监听端口,出参</param>
        /// <param name="closeTime">闲置时间</param>
        /// <param name="isRandomPort">是否随机端口</param>
        /// <returns></returns>
        public bool StartListen(ref int listenPort,int closeTime = 30,bool isRandomPort = false)
        {
            try
            {
                // A port of zero or below returns false without trying to listen.
                if (listenPort > 0)
                {
                    int newPort = listenPort;
                    if (isRandomPort)
                    {
                        // Walks upward to the first port with no active TCP listener; for example,
                        // if 22000 is taken and 22001 is free, 22001 is tried.
                        for (; newPort <= 65535; newPort++)
                        {
                            if (!PortInUse(newPort)) break;
                        }
                    }
                    // Returns the bound port, or a value of zero or below on failure; handlers and
                    // the timer are set up only after a successful bind.
                    int realPort = m_Communication.StartListern(newPort, isRandomPort);

                    if (realPort > 0)
                    {
                        m_Communication.MessageBagReceived += new EventHandler<ReceiveMessageBagEventArgs>(m_Communication_MessageBagReceived);
                        m_Communication.NewConnected += new EventHandler<NetEventArgs>(m_Communication_NewConnected);
                        m_Communication.Disconnected += new EventHandler<NetEventArgs>(m_Communication_Disconnected);

                        m_CloseTime = closeTime;


                        // Ticks every 2 seconds on a thread-pool thread; with closeTime 30,
                        // shutdown comes between 30 and 32 seconds after the last tick that saw a
                        // client.
                        System.Timers.Timer timer = new System.Timers.Timer();
                        timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
                        timer.Interval = 2000;
                        timer.Start();

                        listenPort = realPort;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch { return false;  }
            

        }

        /// <summary>
        /// Compares only port numbers, across listeners on every local address; if the system query
        /// throws, the port is reported as free.
        /// </summary>
        private bool PortInUse(int port)
        {
            bool inUse = false;

            try
            {
                IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
                IPEndPoint[] ipEndPoints = ipGlobalProperties.GetActiveTcpListeners();

                foreach (IPEndPoint endPoint in ipEndPoints)
                {
                    if (endPoint.Port == port)
                    {
                        inUse = true;
                        break;
                    }
                }
            }
            catch
            { 
            
            }


            return inUse;
        }

        void timer_Elapsed(object sender, ElapsedEventArgs e)
        {

            lock (m_ClientListLock)
            {
                if (m_ClientList.Count == 0)
                {
                    TimeSpan ts = DateTime.Now - this.m_LastConnectTime;
                    // Kill ends the process at once, so no shutdown handlers or OnExit code run.
                    if (ts.TotalSeconds > m_CloseTime)
                    {
                        TestHelper.OutputMsg("超时关闭！", true);
                        Process p = Process.GetCurrentProcess();
                        p.Kill();
                    }
                }
                else
                {
                    this.m_LastConnectTime = DateTime.Now;
                }
            }
        }

        void m_Communication_Disconnected(object sender, NetEventArgs e)
        {
            lock (m_ClientListLock)
            {
                // The Contains checks here and in NewConnected keep each socket in the list at
                // most once.
                if (m_ClientList.Contains(e.Data.WorkSocket))
                {
                    m_ClientList.Remove(e.Data.WorkSocket);
                }
            }
        }

        void m_Communication_NewConnected(object sender, NetEventArgs e)
        {
            lock (m_ClientListLock)
            {
                if (!m_ClientList.Contains(e.Data.WorkSocket))
                {
                    m_ClientList.Add(e.Data.WorkSocket);
                }
            }
        }

        void m_Communication_MessageBagReceived(object sender, ReceiveMessageBagEventArgs e)
        {
            if (e.MessageBag != null)
            {
                // Keep-alives are answered directly and never reach ProcessMessage.
                if (e.MessageBag.Head.CmdID == (int)ProcessMessageCmdDefine.KEEP_ALIVE_CMD)
                {
                    if (e.WorkSocket != null)
                    { 
                        // The reply id is RESPONSE_MASK OR'd with the command id. The transaction
                        // number is copied so the client can match the reply to its request.
                        ProcessMessageBag backBag = new ProcessMessageBag((int)ProcessMessageCmdResponseDefine.RESPONSE_MASK | (int)ProcessMessageCmdDefine.KEEP_ALIVE_CMD);
                        backBag.Head.TransactionNo = e.MessageBag.Head.TransactionNo;
                        m_Communication.SendMessage(backBag, e.WorkSocket);
                    }                   
                }
                else
                {
                    // The callback may run later, from any thread; a null reply, or a missing
                    // socket, sends nothing.
                    this.ProcessMessage(e.MessageBag, (backMsg) =>
                    {
                        if (backMsg != null)
                        {
                            if (e.WorkSocket != null)
                            {
                                backMsg.Head.TransactionNo = e.MessageBag.Head.TransactionNo;
                                m_Communication.SendMessage(backMsg, e.WorkSocket);
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// 接收主程序消息并处理
        /// </summary>
        /// <param name="receiveMsg"></param>
        /// <param name="action"></param>
        public virtual void ProcessMessage(ProcessMessageBag receiveMsg, Action<ProcessMessageBag> action)
        { 
        
        }

        /// <summary>
        /// 发送消息给主程序
        /// </summary>
        /// <param name="bag"></param>
        public void SendMessage(ProcessMessageBag bag)
        {
            // Sends the same bag to each connected client in turn; if none are connected, nothing
            // is sent.
            foreach (Socket client in m_ClientList)
            {
                m_Communication.SendMessage(bag, client);
            }
        }

    }
}
