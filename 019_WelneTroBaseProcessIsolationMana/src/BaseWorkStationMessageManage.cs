using System;
using System.Collections.Generic;
using System.Diagnostics;

using WelneTro.BaseProcessIsolationMessage;
using System.IO;

using System.Timers;
using System.Xml.Linq;

namespace WelneTro.BaseProcessIsolationManage
{
    public class BaseWorkStationMessageManage
    {
        /// <summary>
        /// Set by Dispose; every reconnect path checks it and does nothing once it is true.
        /// </summary>
        private bool m_IsDispose = false;
        /// <summary>
        /// Becomes true in Opened and false on disconnect, connect failure or Dispose; while it is
        /// false, Init queues callbacks instead of answering them at once.
        /// </summary>
        private bool m_IsInit = false;
        private System.Timers.Timer m_KeepAliveTimer;
        private int m_ProcessId = 0;
        /// <summary>
        /// True from the start of Init until the connection fails or drops, so repeated Init calls
        /// during connecting only queue their callbacks and do not launch again.
        /// </summary>
        private bool m_IsStartInit = false;
        private string m_ProcessPath = "";
        /// <summary>
        /// Default port only; Init overwrites it, and so does the saved port file when IsRandomPort
        /// is true.
        /// </summary>
        private int m_ListenPort = 22000;
        private int m_CloseTime = 30;

        private ProcessTcpClientCommunication m_Communication = new ProcessTcpClientCommunication(); //TCP通讯

        /// <summary>
        /// Callbacks waiting for the connection; Opened runs each one with true and then clears the
        /// list.
        /// </summary>
        private List<Action<bool>> m_InitActionList = new List<Action<bool>>();
        private readonly object m_InitActionListLock = new object();


        public BaseWorkStationMessageManage()
        {
            m_KeepAliveTimer = new System.Timers.Timer();
            m_KeepAliveTimer.Elapsed += new ElapsedEventHandler(m_KeepAliveTimer_Elapsed);
            // Opened starts the timer, and the handler stops it on each tick, so at most one
            // keep-alive is outstanding at a time.
            m_KeepAliveTimer.Interval = 5000;
        }

        
        void m_KeepAliveTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping before sending prevents a second keep-alive while a reply is still pending;
            // a non-null reply restarts the timer.
            m_KeepAliveTimer.Stop();

            if(!m_IsDispose && m_IsInit)
            {
                ProcessMessageBag keepAliveMsg = new ProcessMessageBag((int)ProcessMessageCmdDefine.KEEP_ALIVE_CMD);
                m_Communication.SendMessage(keepAliveMsg, (rndBag) =>
                {
                    if (rndBag != null)
                    {
                        m_KeepAliveTimer.Start();
                    }
                    else
                    {
                        try
                        {
                            FileInfo fi = new FileInfo(m_ProcessPath);
                            // Lowercases the name and strips the extension, so "Worker.EXE"
                            // becomes "worker", which matches Process.ProcessName. Only the
                            // process whose id matches m_ProcessId is killed, so other instances
                            // of the same executable survive.
                            string fileName = fi.Name.ToLower().Remove(fi.Name.ToLower().LastIndexOf('.'));
                            Process[] allProcess = Process.GetProcesses();
                            foreach (Process p in allProcess)
                            {
                                if (fileName == p.ProcessName.ToLower())
                                {
                                    if (m_ProcessId == p.Id)
                                    {
                                        p.Kill();
                                        break;
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }

                        // Clearing m_IsInit and m_IsStartInit makes the Init below run a full
                        // find-or-launch instead of answering true at once.
                        if (!m_IsDispose)
                        {
                            m_Communication.StopConnect();
                            m_IsInit = false;
                            m_IsStartInit = false;
                            m_ProcessId = 0;
                            // RestartProgramSuccess runs only once Opened reports the new
                            // connection, since that is the only place callbacks receive true.
                            Init(m_ProcessPath, m_ListenPort, m_CloseTime, (result) =>
                            {
                                if (result)
                                {
                                    RestartProgramSuccess();
                                }
                            });
                        }
                    }
                });
            }
        }

        public void Init(string processPath, int listenPort,int closeTime = 30, Action<bool> action = null)
        {
            // A missing or empty path reports false at once and leaves all state unchanged.
            if (string.IsNullOrEmpty(processPath) || !File.Exists(processPath))
            {
                if (action != null)
                {
                    action(false);
                }

                return;
            }

            if (!m_IsInit)
            {
                if (action != null)
                {
                    lock (m_InitActionListLock)
                    {
                        m_InitActionList.Add(action);
                    }
                }

                if (!m_IsStartInit)
                {
                    m_IsStartInit = true;

                    if (m_KeepAliveTimer != null)
                    {
                        m_KeepAliveTimer.Stop();
                    }

                    m_ProcessPath = processPath;
                    m_ListenPort = listenPort;
                    m_CloseTime = closeTime;

                    // Drops any old connection before finding or launching the process.
                    m_Communication.StopConnect();

                    InitProcess(processPath, listenPort,closeTime);


                    // Removing the handlers before adding them keeps repeated Init calls from
                    // attaching duplicates; removal works with new delegates because delegates to
                    // the same method and target compare equal.
                    m_Communication.ConnectFailed -= new EventHandler<EventArgs>(m_Communication_ConnectFailed);
                    m_Communication.Disconnected -= new EventHandler<EventArgs>(m_Communication_Disconnected);
                    m_Communication.Opened -= new EventHandler<EventArgs>(m_Communication_Opened);
                    m_Communication.MessageBagReceived -= new EventHandler<ProcessMessageBagEventArgs>(m_Communication_MessageBagReceived);
                    
                    // The file is read after InitProcess, whose 1-second wait gives a newly
                    // launched child time to write it; if the file is missing or unreadable, the
                    // port passed in is kept.
                    if (this.IsRandomPort)
                    {
                        LoadProgramListenPort(processPath);
                    }


                    m_Communication.ConnectFailed += new EventHandler<EventArgs>(m_Communication_ConnectFailed);
                    m_Communication.MessageBagReceived += new EventHandler<ProcessMessageBagEventArgs>(m_Communication_MessageBagReceived);
                    
                    m_Communication.Disconnected += new EventHandler<EventArgs>(m_Communication_Disconnected);
                    m_Communication.Opened += new EventHandler<EventArgs>(m_Communication_Opened);
                    
                    m_Communication.IPAddress = "127.0.0.1";
                    m_Communication.Port = m_ListenPort;
                    // Success arrives through Opened and failure through ConnectFailed, which
                    // retries Init.
                    m_Communication.StartConnect();
                    m_IsDispose = false;
                    m_IsInit = false;
                }
            }
            else
            {
                if (action != null)
                {
                    action(true);
                }
            }
        }

        /// <summary>
        /// 加载随机端口
        /// </summary>
        /// <param name="processPath"></param>
        private void LoadProgramListenPort(string processPath)
        {
            // Follows the same path rule as BaseProcessApplication.SaveListenPort, so
            // C:\App\Worker.exe reads C:\App\Config\Worker.xml. XElement.Load returns the root
            // Config element, so Element("Port") finds its child; any error leaves m_ListenPort
            // unchanged.
            try
            {
                FileInfo fi = new FileInfo(processPath);
                string path = fi.DirectoryName;
                string fileName = fi.Name;
                if (fileName.LastIndexOf('.') >= 0)
                {
                    fileName = fileName.Remove(fileName.LastIndexOf('.'));
                }

                fileName += ".xml";
                string fileFullName = System.IO.Path.Combine(path, "Config", fileName);
                if (System.IO.File.Exists(fileFullName))
                {
                    XElement element = XElement.Load(fileFullName);
                    if (element != null)
                    {
                        XElement portXelement = element.Element("Port");
                        if (portXelement != null)
                        {
                            int port = 0;
                            if (int.TryParse(portXelement.Value, out port))
                            {
                                m_ListenPort = port;
                            }
                        }
                    }
                }
            }
            catch
            { 
            
            }
        }

        public void Dispose()
        {
            // Marked disposed first so that keep-alive ticks and reconnect logic stop; the child
            // process is not killed.
            m_IsDispose = true;
            m_IsInit = false;
            m_Communication.ConnectFailed -= new EventHandler<EventArgs>(m_Communication_ConnectFailed);
            m_Communication.Disconnected -= new EventHandler<EventArgs>(m_Communication_Disconnected);
            m_Communication.Opened -= new EventHandler<EventArgs>(m_Communication_Opened);
            m_Communication.StopConnect();                        
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="bag"></param>
        /// <param name="action"></param>
        public void SendMessage(ProcessMessageBag bag, Action<ProcessMessageBag> action)
        {
            if (bag != null)
            {
                // When closed, Init reconnects and the send happens in its callback. That callback
                // ignores the result, so the send is also attempted when Init reports false.
                if (!m_Communication.IsOpen)
                {
                    Init(m_ProcessPath, m_ListenPort,m_CloseTime, (result) =>
                    {
                        m_Communication.SendMessage(bag, action);
                    });
                }
                else
                {
                    m_Communication.SendMessage(bag, action);
                }
            }
        }

        /// <summary>
        /// 重启进程
        /// </summary>
        public void RestartProgram()
        {
            // Only kills the child; the restart itself comes from the Disconnected or keep-alive
            // handler. GetProcessById throws if the process is already gone, and the catch absorbs
            // that.
            if (this.m_ProcessId > 0)
            {
                try
                {
                    Process p = Process.GetProcessById(this.m_ProcessId);
                    if (p != null)
                    {
                        p.Kill();
                    }
                }
                catch
                { 
                
                }
            }
        }

        /// <summary>
        /// 重启进程是否成功
        /// </summary>
        public virtual void RestartProgramSuccess()
        {
        }

        


        private void m_Communication_MessageBagReceived(object sender, ProcessMessageBagEventArgs e)
        {
            // Forwards every received bag to ReceivedMessage, which subclasses override.
            ReceivedMessage(e.MessageBag);
        }

        /// <summary>
        /// 接收除保活消息外的消息
        /// </summary>
        /// <param name="bag"></param>
        public virtual void ReceivedMessage(ProcessMessageBag bag)
        { 
        
        }

        /// <summary>
        /// 是否随机端口
        /// </summary>
        public virtual bool IsRandomPort
        {
            set;
            get;
        }

        /// <summary>
        /// Matches first by lowercased name and then by full path, so a same-named executable from
        /// another folder is not adopted. Adopting a running instance skips the launch, and its
        /// original arguments are kept.
        /// </summary>
        private void InitProcess(string processPath, int listenPort,int closeTime)
        {
            bool isFind = false;
            try
            {
                FileInfo fi = new FileInfo(processPath);
                // Remove throws if the name has no dot; the outer catch absorbs this and a new
                // process is launched.
                string fileName = fi.Name.ToLower().Remove(fi.Name.ToLower().LastIndexOf('.'));
                Process[] allProcess = Process.GetProcesses();
                foreach (Process p in allProcess)
                {
                    if (fileName == p.ProcessName.ToLower())
                    {
                        // Reading MainModule of another process can throw, for example on access
                        // denied; the catch skips that process.
                        try
                        {
                            if (p.MainModule != null && !string.IsNullOrEmpty(p.MainModule.FileName))
                            {
                                if (Path.GetFullPath(processPath).ToLower() == Path.GetFullPath(p.MainModule.FileName).ToLower())
                                {
                                    m_ProcessId = p.Id;
                                    isFind = true;
                                    break;
                                }
                            }
                        }
                        catch
                        { 
                        
                        }
                    }
                }
            }
            catch
            { 
            
            }

            if (!isFind)
            {
                // With the defaults this gives "22000 30 False", which
                // BaseProcessApplication.OnStartup parses in the same order.
                string arg = listenPort.ToString() + " " + closeTime.ToString() + " " + IsRandomPort.ToString();
                Process p = Process.Start(processPath, arg);
                m_ProcessId = p.Id;

                // The 1-second pause gives the child time to start listening, and to save its
                // port, before StartConnect.
                System.Threading.Thread.Sleep(1000);
            }

        }

        /// <summary>
        /// Callbacks run asynchronously on the thread pool so a slow caller cannot block the
        /// connection event while the lock is held.
        /// </summary>
        void m_Communication_Opened(object sender, EventArgs e)
        {
            // m_IsInit is set before the callbacks run, so a callback that calls SendMessage or
            // Init sees the connection as open.
            m_IsInit = true;
            lock (m_InitActionListLock)
            {
                foreach (Action<bool> action in m_InitActionList)
                {
                    if (action != null)
                    {
                        System.Threading.Tasks.Task.Run(() => action(true));
                    }
                }

                m_InitActionList.Clear();
            }

            // The keep-alive timer starts only after the queued callbacks have been scheduled.
            m_KeepAliveTimer.Start();
        }

        /// <summary>
        /// Because Init adopts a still-running child by path, a dropped connection reconnects to
        /// the same process rather than starting a duplicate.
        /// </summary>
        void m_Communication_Disconnected(object sender, EventArgs e)
        {
            m_IsInit = false;
            m_IsStartInit = false;
            m_ProcessId = 0;

            m_Communication.StopConnect();
            if (!m_IsDispose)
            {
                Init(m_ProcessPath, m_ListenPort,m_CloseTime, (result) =>
                {
                    if (result)
                    {
                        RestartProgramSuccess();
                    }
                });
            }
        }

        /// <summary>
        /// Retries with no callback of its own; callbacks already queued stay in m_InitActionList
        /// until a later Opened runs them.
        /// </summary>
        void m_Communication_ConnectFailed(object sender, EventArgs e)
        {
            m_IsInit = false;
            m_IsStartInit = false;
            m_ProcessId = 0;

            m_Communication.StopConnect();
            if (!m_IsDispose)
            {
                Init(m_ProcessPath, m_ListenPort,m_CloseTime, null);
            }
        }
    }
}
