/*
 * Supervises one external process through two small shared-memory maps, restarting it when it
 * exits or its heartbeat stalls. After Start, a 3-second timer reads an 8-byte counter the target
 * writes and writes a rising counter of its own for the target. A 5-second timer counts stale
 * reads and, once enough pile up, first reopens the read map and on a second stall kills and
 * relaunches the target. A 30-second timer kills stray error-reporting processes. Every restart
 * path launches a new copy and then ends this watcher process through Close.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using WelneTro.ProcessWatcher.Communication;
using System.Diagnostics;
using System.IO;
using System.Windows.Interop;
using System.Timers;
using System.Management;
using Timer = System.Timers.Timer;

namespace WelneTro.ProcessWatcher
{
    /// <summary>
    /// Process-wide singleton: the constructor is private, so callers reach it only through
    /// Instance.
    /// </summary>
    public class ProcessHelper
    {
        public static object m_lock = new object();
        private static ProcessHelper m_Single;
        public static ProcessHelper Instance
        {
            // The null check and creation both run under m_lock, so concurrent first calls still
            // build exactly one instance.
            get { lock (m_lock) { if (m_Single == null) m_Single = new ProcessHelper(); } return m_Single; }
        }

        /// <summary>
        /// All three are System.Timers.Timer, so Elapsed runs on thread-pool threads, not the
        /// caller's thread.
        /// </summary>
        Timer m_TimeOutTimer = new Timer();
        Timer m_heartTimer = new Timer();
        Timer m_errTimer = new Timer();

        bool m_isStart = false;
        int m_overtime = 15;

        #region 通讯

        PwNewClient m_PwNewClient = null;
        PwNewServer m_PwNewServer = null;
        FileMapServer m_serverMap = null;
        FileMapClient m_clientMap = null;
        /// <summary>
        /// Eight bytes is exactly one Int64, which the heartbeat code converts with BitConverter in
        /// both directions.
        /// </summary>
        int m_maplenth = 8;
        #endregion
        #region 参数

        int m_processid = 0;
        Process m_process = null;
        DateTime m_time = DateTime.Now;
        string m_fileName = string.Empty;
        string m_arguments = string.Empty;
        /// <summary>
        /// Set once a changed heartbeat is read; until then the timeout check never restarts the
        /// target.
        /// </summary>
        bool m_recieved = false;
        /// <summary>
        /// Shared by the exit and timeout paths so only the first of them relaunches the target and
        /// closes.
        /// </summary>
        bool m_needclose = false;
        /// <summary>
        /// Allows exactly one reopen of the read map before a stall leads to a kill.
        /// </summary>
        bool m_isRestartMemory = false;
        #endregion

        #region 参数2

        /// <summary>
        /// Last counter value read from the target; a repeat of it counts as a stale beat.
        /// </summary>
        private long m_heartdata = 0;
        private int m_trytimeCount = 5;
        /// <summary>
        /// Consecutive stale or failed reads, reset to zero by any changed value.
        /// </summary>
        private int m_trytime = 0;
        /// <summary>
        /// Counter this watcher writes on each heartbeat tick so the target can see the watcher is
        /// alive.
        /// </summary>
        private long m_outputheartdata = 0;
        string m_Name;

        /// <summary>
        /// Kept so ReInitMemory can reopen the read map without Start's arguments.
        /// </summary>
        string m_clientpipeName = "";

        

        #endregion

        /// <summary>
        /// Only sets intervals and handlers; no timer runs until Start.
        /// </summary>
        private ProcessHelper()
        {
            m_TimeOutTimer.Interval = 5000;
            m_TimeOutTimer.Elapsed += new ElapsedEventHandler(m_TimeOutTimer_Elapsed);

            m_heartTimer.Interval = 3000;
            m_heartTimer.Elapsed += new ElapsedEventHandler(m_heartTimer_Elapsed);

            m_errTimer.Interval = 30 * 1000;
            m_errTimer.Elapsed += new ElapsedEventHandler(m_errTimer_Elapsed);
        }

        public void Start(string pipename, string pipename2, string filename, Process process)
        {
            Start(pipename, pipename2, filename, process, "");
        }

        /// <summary>
        /// Hooks Exited and records the target's file name and arguments for relaunching, then
        /// opens both maps before starting the timers, so the first ticks find the maps ready. The
        /// target is read from the pipename map and written through pipename2.
        /// </summary>
        public void Start(string pipename, string pipename2, string filename, Process process, string arguments)
        {
            m_process = process;
            m_fileName = filename;
            m_arguments = arguments;
            // The Exited event fires only with EnableRaisingEvents on.
            process.EnableRaisingEvents = true;
            process.Exited += new EventHandler(process_Exited);
            m_processid = m_process.Id;
            m_Name = m_process.ProcessName;
            TestHelper.OutputMsg(pipename + " " + pipename2, true);


            m_clientpipeName = pipename;
            InitMemory(pipename, pipename2);
            m_heartTimer.Start();

            m_TimeOutTimer.Start();
            m_errTimer.Start();
        }

        /// <summary>
        /// Runs when the target exits by any means; unless a restart is already under way, it
        /// launches a new copy and then ends this process.
        /// </summary>
        void process_Exited(object sender, EventArgs e)
        {
            try
            {
                if (!m_needclose)
                {
                    m_needclose = true;
                    TestHelper.OutputMsg(string.Format("启动程序:{0}", m_Name), true);
                    StartProcess();
                    Close();
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg(ex.ToString(), true);
            }
        }

        /// <summary>
        /// The timer is stopped while the handler runs and restarted at the end, so a slow read or
        /// write never overlaps the next tick.
        /// </summary>
        void m_heartTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            m_heartTimer.Stop();

            if (m_clientMap != null)
            {
                long data = 0;
                try
                {
                    byte[] buffer = m_clientMap.ReadByte();
                    data = BitConverter.ToInt64(buffer, 0);
                    // Example: reads of 41, 41, 41 leave m_heartdata at 41 and raise m_trytime to
                    // 2; a following 42 resets it to 0.
                    if (m_heartdata == data)
                    {
                        TestHelper.OutputMsg(string.Format("心跳数相同:{0} ,数据 {1}", m_Name, data), true);
                        m_trytime++;
                    }
                    else
                    {
                        m_trytime = 0;
                        m_heartdata = data;
                        m_recieved = true;
                        TestHelper.OutputMsg(string.Format("读取心跳数:{0} ,数据 {1}", m_Name, data), true);
                    }
                }
                catch (Exception ex)
                {
                    TestHelper.OutputMsg(ex.ToString(), true);
                    // A failed read counts the same as an unchanged value.
                    m_trytime++;
                }
            }

            if (m_serverMap != null)
            {
                try
                {
                    // The counter is incremented before being written, so the first value sent is
                    // 1.
                    byte[] buffer = BitConverter.GetBytes(m_outputheartdata += 1);
                    m_serverMap.WriteByte(buffer);
                    TestHelper.OutputMsg(string.Format("发送心跳数:{0},数据 {1}", m_Name, m_outputheartdata), true);
                }
                catch (Exception ex)
                {
                    TestHelper.OutputMsg(ex.ToString(), true);
                }
            }


            m_heartTimer.Start();

        }

        /// <summary>
        /// Decides whether a stalled target gets a map reopen or a kill and relaunch; every path
        /// that does not close restarts the timer.
        /// </summary>
        void m_TimeOutTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            m_TimeOutTimer.Stop();
            try
            {
                if (!m_isStart)
                {
                    if (m_process != null && !m_process.HasExited)
                    {
                        // The count must exceed 5, so six stale reads are needed, about 18 seconds
                        // at the 3-second heartbeat.
                        if (m_trytime > m_trytimeCount)
                        {

                            // A target that has never changed its counter is never killed here.
                            if (!m_needclose && m_recieved)
                            {
                                // The first stall only reopens the read map and clears the count;
                                // the flag stays set, so the next stall goes on to kill.
                                if (!m_isRestartMemory)
                                {
                                    TestHelper.OutputMsg("重新初始化获取内存", true);
                                    ReInitMemory();
                                    m_trytime = 0;
                                    m_isRestartMemory = true;
                                    m_TimeOutTimer.Start();
                                    return;
                                }


                                m_needclose = true;
                                TestHelper.OutputMsg(string.Format("超时启动:{0}", m_Name), true);
                                KillProcess(m_processid);
                                StartProcess();
                                Close();
                                // No timer restart here, since Close ends the process.
                                return;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg(ex.ToString(), true);
            }
            m_TimeOutTimer.Start();

        }

        /// <summary>
        /// Stopped during the scan so a slow WMI query never overlaps the next tick.
        /// </summary>
        void m_errTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            m_errTimer.Stop();
            KillErrProcess();
            m_errTimer.Start();
        }

        /// <summary>
        /// Disposes any earlier map before creating a new one, so repeated calls do not keep old
        /// handles open.
        /// </summary>
        private void InitMemory(string pipename, string pipename2)
        {

            if (m_serverMap!=null)
            {
                m_serverMap.Dispose();
                m_serverMap = null;
            }
            m_serverMap = new FileMapServer();
            m_serverMap.Init(pipename2, m_maplenth);


            if (m_clientMap != null)
            {
                m_clientMap.Dispose();
                m_clientMap = null;
            }
            m_clientMap = new FileMapClient();
            m_clientMap.Init(pipename, m_maplenth);
        }

        /// <summary>
        /// Reopens only the read side; the write map and its counter are left as they are.
        /// </summary>
        private void ReInitMemory()
        {
            if (m_clientMap != null)
            {
                m_clientMap.Dispose();
                m_clientMap = null;
            }
            m_clientMap = new FileMapClient();
            m_clientMap.Init(m_clientpipeName, m_maplenth);
        }
        private void InitPipe(string pipename, string pipename2)
        {
            if (m_PwNewClient != null)
            {
                m_PwNewClient.Dispose();
                m_PwNewClient = null;
            }

            m_PwNewClient = new PwNewClient();
            m_PwNewClient.Init(pipename);

            if (m_PwNewServer != null)
            {
                m_PwNewServer.Dispose();

                m_PwNewServer.MessageBagReceived -= new EventHandler<PwNewProcessMessageBagEventArgs>(m_PwNewClient_MessageBagReceived);
                m_PwNewServer = null;
            }
            m_PwNewServer = new PwNewServer();


            m_PwNewServer.MessageBagReceived += new EventHandler<PwNewProcessMessageBagEventArgs>(m_PwNewClient_MessageBagReceived);
            m_PwNewServer.Init(pipename2);

        }

        void m_PwNewClient_MessageBagReceived(object sender, PwNewProcessMessageBagEventArgs e)
        {
            if (e.MessageBag != null)
            {
                switch (e.MessageBag.CmdID)
                {
                    case 65538:
                        m_time = DateTime.Now;
                        m_recieved = true;
                        TestHelper.OutputMsg(string.Format("收到心跳回复:{0}", m_Name), true);
                        break;
                    case 3:
                        PWM_0x00000003(e.MessageBag);
                        break;
                    default:
                        break;
                }
            }
        }

        private void PWM_0x00000003(PwNewProcessMessageBag bag)
        {
            try
            {
                m_needclose = true;
                TestHelper.OutputMsg(string.Format("正常退出:{0}", m_Name), true);

                PwNewProcessMessageBag b = new PwNewProcessMessageBag(65539);
                b.Head.TransactionNo = bag.Head.TransactionNo;

                m_PwNewClient.SendMessage(b, null);

                Close();

            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg(ex.ToString(), true);
            }
        }

        /// <summary>
        /// Setting m_isStart first stops the timeout handler from acting while the new copy is
        /// launched.
        /// </summary>
        private void StartProcess()
        {
            m_isStart = true;
            // If the file is missing, nothing is launched, yet callers still go on to close the
            // watcher.
            if (File.Exists(m_fileName))
            {
                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = m_fileName;
                if (!string.IsNullOrEmpty(m_arguments))
                {
                    info.Arguments = m_arguments;
                }

                Process t = Process.Start(info);
                int i = 0;
                // Process.Start can return null without throwing; this retries up to three more
                // times, 200 ms apart.
                while (t == null && i < 3)
                {
                    t = Process.Start(info);
                    i++;
                    Thread.Sleep(200);
                }


            }
        }

        /// <summary>
        /// Failures such as the process having already exited are logged and swallowed so callers
        /// continue.
        /// </summary>
        private void KillProcess(int processID)
        {
            try
            {
                Process process = Process.GetProcessById(processID);
                if (process != null)
                {
                    process.Kill();
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg(string.Format("结束进程[id: {0}]失败, 原因: {1}", processID, ex.Message), true);
            }
        }

        /// <summary>
        /// Stops the heartbeat and timeout timers and frees both maps, then always ends the whole
        /// watcher process with exit code 99, even if cleanup threw.
        /// </summary>
        private void Close()
        {
            try
            {
                m_TimeOutTimer.Close();
                m_TimeOutTimer.Dispose();

                m_heartTimer.Close();
                m_heartTimer.Dispose();


                if (m_serverMap != null)
                {
                    m_serverMap.Dispose();
                    m_serverMap = null;
                }

                if (m_clientMap != null)
                {
                    m_clientMap.Dispose();
                    m_clientMap = null;
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg(ex.ToString(), true);
            }
            Environment.Exit(99);
        }


        /// <summary>
        /// Queries Win32_Process through WMI for the named Windows error-reporting executables and
        /// kills each match by its process id.
        /// </summary>
        private void KillErrProcess()
        {
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from Win32_Process Where Name='WerFault.exe' or Name='DW20.exe' or Name='dwwin.exe'");
                ManagementObjectCollection mocProcesss = searcher.Get();
                foreach (ManagementBaseObject mo in mocProcesss)
                {
                    int id = Convert.ToInt32(mo["ProcessId"]);
                    KillProcess(id);
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg(string.Format("查询WerFault.exe进程失败, 原因: {0}", ex.Message), true);
            }
        }

    }
}
