/*
 * Keeps an external watcher executable running beside this WPF application and checks that it is
 * alive through two 8-byte shared-memory maps. A lazily created single instance starts two things
 * in its constructor: a 5-second timeout timer, and a background thread that every 3 seconds reads
 * the watcher's counter from the client map and writes an increasing counter of its own into the
 * server map. ConnectToPWatcher creates the server map under a fresh name, launches the executable
 * on a pool thread with both map names and this process id in its arguments, and then opens the
 * client map. The reader counts unchanged or unreadable counters in m_trytime, and the timer
 * relaunches the watcher once that count exceeds five; the Exited handler relaunches it unless it
 * exits with code 99. The application's Exit event sets m_isclose, which stops the loops, kills
 * the watcher and disposes the maps and timers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.IO;
using WelneTro.ProcessWatcher.Communication;
using System.Windows;
using System.Timers;
using System.Threading;


namespace WelneTro.ProcessWatcher.Dispatch
{
    /// <summary>
    /// 进程狗连接器
    /// </summary>
    public class PWatcherConnector
    {
        /// <summary>
        /// 单例
        /// </summary>
        private static PWatcherConnector s_pWatcherConnector;

        /// <summary>
        /// 进程狗名称
        /// </summary>
        private readonly string m_processWatcherFileName;

        /// <summary>
        /// 单例属性
        /// </summary>
        public static PWatcherConnector SingleInstance
        {
            get
            {
                // The first access runs the constructor, which at once starts the timeout timer
                // and the heartbeat thread, before any map exists.
                if (s_pWatcherConnector == null)
                {
                    s_pWatcherConnector = new PWatcherConnector();
                }
                return s_pWatcherConnector;
            }
        }

       /// <summary>
       /// Message-based server and client, referenced only by StartServer, StartClient and the
       /// heartbeat reply; the shared-memory maps below carry the heartbeat loop.
       /// </summary>
       private  PwNewServer m_pserver = null;
       private PwNewClient m_pclient = null;


        /// <summary>
        /// 进程对象
        /// </summary>
        private Process m_Process = null;

        /// <summary>
        /// 最后的通信时间
        /// </summary>
        DateTime m_lastTime = DateTime.Now;
        //超时检测加流数检测定时器
        private readonly System.Timers.Timer m_TimeOutTimer = new System.Timers.Timer();
        /// <summary>
        /// 服务端名称标识
        /// </summary>
        private string m_piename = string.Empty;

        /// <summary>
        /// 客户端端名称标识
        /// </summary>
        private string m_pienameClient = string.Empty;
        /// <summary>
        /// 启动参数
        /// </summary>
        private string m_argumentsClient = string.Empty;

        /// <summary>
        /// The server map is written with this process's counter and the client map is read for the
        /// watcher's counter. Both are created with m_maplenth bytes, which matches the 8 bytes of
        /// a long from BitConverter.
        /// </summary>
        private FileMapServer m_serverMap = null;
        private FileMapClient m_clientMap = null;

        private readonly int m_maplenth = 8;

        /// <summary>
        /// Its elapsed handler repeats one pass of WriteReadFileMap; Close disposes it together
        /// with the timeout timer.
        /// </summary>
        private readonly System.Timers.Timer m_FileMapTimer = new System.Timers.Timer();

        Thread m_FileMapThread = null;

        /// <summary>
        /// While this is true the timeout timer skips its restart check, so a relaunch already in
        /// progress is not doubled.
        /// </summary>
        private volatile bool m_isStart = false;


        /// <summary>
        /// Set only by Exit; the launch worker, the timeout handler and the heartbeat loop all
        /// check it and stop.
        /// </summary>
        private volatile bool m_isclose = false;
        //超时时间
        private readonly int m_overtime = 15;

        /// <summary>
        /// The last counter read from the client map; a later read equal to it counts as a missed
        /// beat.
        /// </summary>
        private long m_heartdata = 0; //监听到的心跳数

        /// <summary>
        /// The timeout check relaunches only once m_trytime is greater than this, that is after six
        /// consecutive misses.
        /// </summary>
        private readonly int m_trytimeCount = 5;   //超时次数

        /// <summary>
        /// Incremented and reset by the heartbeat thread, also reset by StartPWatcher, and read by
        /// the timeout timer thread.
        /// </summary>
        private int m_trytime = 0;  // 已超时次数
        /// <summary>
        /// Counter written to the server map; it is incremented before each write, so the first
        /// value sent is 1.
        /// </summary>
        private long m_outputheartdata = 0;
        /// <summary>
        /// 构造函数
        /// </summary>
        PWatcherConnector()
        {
            // A bare file name; StartPWatcher combines it with the application start-up folder.
            m_processWatcherFileName = "WelneTro.ProcessWatcher.exe";


            //启动超时检测
            m_TimeOutTimer.Interval = 5000;
            // Elapsed runs on a pool thread every 5 seconds; the handler stops and restarts the
            // timer so passes never overlap.
            m_TimeOutTimer.Elapsed += new ElapsedEventHandler(m_TimeOutTimer_Elapsed);
            m_TimeOutTimer.Start();


            //启动流记录线程
           m_FileMapThread = new Thread(WriteReadFileMap);
           // A background thread does not keep the process alive. Because it runs from
           // construction on, each 3-second pass logs that the map objects are null until
           // ConnectToPWatcher creates them.
           m_FileMapThread.Priority = ThreadPriority.Highest;
           m_FileMapThread.IsBackground = true;
           m_FileMapThread.Start();
           
         
        }

        /// <summary>
        /// 连接到进程狗   
        /// </summary>
        /// <param name="pwatcherName">
        /// 狗的名字
        /// </param>
        public void ConnectToPWatcher(string pwatcherName)
        {
            ConnectToPWatcher(pwatcherName, "", "");
        }


        /// <summary>
        /// Same as the three-argument overload with empty launch arguments.
        /// </summary>
        public void ConnectToPWatcher(string pwatcherName, string businessName)
        {
            ConnectToPWatcher(pwatcherName, businessName, "");
        }

        /// <summary>
        /// 连接到进程狗,并增加启动参数
        /// </summary>
        /// <param name="pwatcherName">狗的名字</param>
        /// <param name="arguments">
        /// 狗启动注入的参数
        /// </param>
        public void ConnectToPWatcher(string pwatcherName, string businessName, string arguments)
        {
            // 程序退出时，应该关闭进程

            Application appliaction = Application.Current;

            // Application.Current is null outside a WPF application; then Exit is never
            // subscribed, so no cleanup runs when the application exits.
            if (appliaction != null)
            {
                //先退订，再重新定阅，以防止后订阅的对象会覆盖先订阅的
                appliaction.Exit -= new ExitEventHandler(Exit); 
                // Removing first leaves exactly one Exit subscription when ConnectToPWatcher is
                // called repeatedly.
                appliaction.Exit += new ExitEventHandler(Exit);
            }

            // New names on every call, so a reconnect never reuses an old map. The "N" format
            // gives 32 hex digits with no hyphens or underscores. The timer and the Exited handler
            // relaunch with these same names.
            this.m_piename = Guid.NewGuid().ToString("N");
            this.m_pienameClient = Guid.NewGuid().ToString("N");

            // 管道未监视
            if (!IsBeingWatched)
            {
                // Order matters: the server map exists before the watcher starts, since its name
                // travels in the arguments. The launch itself is queued to a pool thread, so the
                // client map is opened right after queuing, possibly before the process runs.
                try
                {
                    // Null becomes empty, so the launch arguments then end in "_". The value is
                    // kept in a field because relaunches reuse it.
                    m_argumentsClient = arguments ?? "";
                    //开启服务器监视
                      StartServerMemory(m_piename);
                    //开启进程
                    StartPWatcher(m_piename, m_pienameClient);
                    //开启另一个客户端映射
                    StartClientMemory(m_pienameClient);
                 
                   
                }
                catch (Exception ex)
                {
                    // A failure in creating a map or queuing the launch is only logged, and the
                    // steps after the failing one are skipped.
                    TestHelper.OutputMsg("狗监视出错，原因：" + ex.Message, true);
                }

            }

        }

        /// <summary>
        /// 启动pwatcher
        /// </summary>
        /// <param name="pwatcherName">服务端映射名称</param>
        /// <param name="pwatcherName2">客户端映射名称</param>
        private void StartPWatcher(string pwatcherName, string pwatcherName2)
        {
            // m_isStart keeps a second caller from queuing another start loop while one is
            // running. It is cleared once Process.Start succeeds or throws.
            if (m_isStart)
            {
                return;
            }
            m_isStart = true;
            // Resets the miss count so the timeout check does not immediately relaunch the new
            // process.
            m_trytime = 0;
            // Kills and releases any earlier watcher first. CloseProcess unhooks Exited before
            // killing, so this kill does not re-enter StartPWatcher.
            CloseProcess();

            // The executable is looked for next to the application, not on PATH.
            string processWatcherFileName = Path.Combine(UiApplication.StartUpPath, m_processWatcherFileName);

           
            // Because the launch runs on a pool thread, the caller returns before the process
            // exists, and m_Process is set from that thread.
            ThreadPool.QueueUserWorkItem(delegate(object obj)
            {
               
                    while (true)
                    {
                        // After Exit, a pending launch is abandoned.
                        if (m_isclose)
                        {
                            //界面窗口都关闭了,应用程序已经退出..
                            return;
                        }
                        Process oProc = Process.GetCurrentProcess();
                      
                        // A missing executable ends the worker without any launch or retry.
                        if (File.Exists(processWatcherFileName))
                        {
                            // 开启进程
                            ProcessStartInfo startInfo = new ProcessStartInfo();
                            startInfo.FileName = processWatcherFileName;
                            // Example: names "a1" and "b2", process id 4321 and empty arguments
                            // give "a1_4321_b2_". GUID names contain no underscore, so the first
                            // three fields stay separable, while user arguments may themselves
                            // contain underscores.
                            startInfo.Arguments = string.Format("{0}_{1}_{2}_{3}", pwatcherName, oProc.Id, pwatcherName2, m_argumentsClient);
                            TestHelper.OutputMsg(startInfo.Arguments,true);
                            // With UseShellExecute true the file is started through the shell.
                            startInfo.UseShellExecute = true;
                            Process proc = new Process();
                            proc.StartInfo = startInfo;

                            bool ret = false;
                            try
                            {
                                // Start returns false when no new process was started. The loop
                                // then waits a second and tries again until a start succeeds,
                                // Start throws, or the application closes.
                                ret = proc.Start();
                            }
                            catch (Exception ex)
                            {
                                // The file cannot be started, e.g. it is not executable: the loop
                                // gives up without retrying, and m_isStart is cleared so that a
                                // later call can start again.
                                TestHelper.OutputMsg(ex.ToString(), true);
                                m_isStart = false;
                                return;
                            }

                            if (ret)
                            {

                                // Kept for CloseProcess, the timeout check and the exit-code test
                                // in m_Process_Exited.
                                m_Process = proc;
                                // Without EnableRaisingEvents the Exited event is never raised.
                                m_Process.EnableRaisingEvents = true;
                                m_Process.Exited += new EventHandler(m_Process_Exited);
                                m_isStart = false;
                                return;
                            }
                            else
                            {
                                Thread.Sleep(1000);
                            }
                        }
                        else
                        {
                            return;
                        }

                    }


               
            });
        }

        //超时检测：心跳数连续多次未变化时重启进程狗
        private void m_TimeOutTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first keeps a slow pass from overlapping the next tick; the finally block
            // re-arms it on every path.
            m_TimeOutTimer.Stop();
            try
            {
                if (m_isclose)
                {
                    //界面窗口都关闭了,应用程序已经退出..
                    return;
                }
                //重启进程代码
                if (!m_isStart)
                {
                    // Skipped while a launch is pending, and before the first launch has stored
                    // m_Process.
                    if (m_Process != null)
                    {
                        try
                        {
                            //判断是否崩溃
                            if (!m_Process.HasExited)
                            {
                                // Worked case: the heartbeat thread reads every 3 s, and six
                                // unchanged reads make m_trytime 6, which is greater than 5, so
                                // about 18 s without a new counter triggers a relaunch, which
                                // resets m_trytime to 0. A process that has exited is left to
                                // m_Process_Exited.
                                if (m_trytime > m_trytimeCount)
                                {
                                    StartPWatcher(m_piename, m_pienameClient);
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // HasExited throws when the Process object has no associated process;
                            // that case is treated like a crash and relaunched.
                            StartPWatcher(m_piename, m_pienameClient);
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                m_TimeOutTimer.Start();
            }
        }

        /// <summary>
        /// 启动监听服务端
        /// </summary>
        /// <param name="pwatcherName"></param>
        private void StartServerMemory(string pwatcherName)
        {
            // Any previous map is disposed before a new one is made under the new name.
            if (m_serverMap != null)
            {
                m_serverMap.Dispose();
                m_serverMap = null;
            }
            m_serverMap = new FileMapServer();
            m_serverMap.Init(pwatcherName, m_maplenth);
            // PWatcherLogined is raised synchronously here on the caller's thread, before the
            // watcher process has been launched.
            OnPWatcherLogined(new EventArgs());
        }

        private void StartClientMemory(string pwatcherName)
        {
            if (m_clientMap != null)
            {
                m_clientMap.Dispose();
                m_clientMap = null;
            }
            m_clientMap = new FileMapClient();

            // Same size as the server map, read as one Int64.
            m_clientMap.Init(pwatcherName, m_maplenth);
        }

        /// <summary>
        /// One pass of the same read, compare and write cycle as WriteReadFileMap, with the timer
        /// stopped during the pass.
        /// </summary>
        private void m_FileMapTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            m_FileMapTimer.Stop();
            try
            {
                if (m_clientMap != null)
                {
                    long data=0;
                    byte[] tempdata = m_clientMap.ReadByte();
                    try
                    {
                        // ToInt64 throws if the buffer is null or shorter than 8 bytes; the catch
                        // counts that as a miss, like an unchanged value.
                        data = BitConverter.ToInt64(tempdata, 0);

                        // An unchanged counter means the watcher wrote nothing new since the last
                        // read.
                        if (m_heartdata == data)
                        {
                            TestHelper.OutputMsg("心跳数相同:" + data, true);
                            m_trytime++;
                        }
                        else
                        {
                            m_trytime = 0;
                            m_heartdata = data;
                            TestHelper.OutputMsg("读取心跳数:" + data, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        TestHelper.OutputMsg(ex.ToString(), true);
                        m_trytime++;
                    }
                   

                }
                if (m_serverMap != null)
                {
                    try
                    {

                        // Increment first, then convert, so the watcher sees 1, 2, 3 and so on, in
                        // the machine's byte order.
                        byte[] m = BitConverter.GetBytes(m_outputheartdata += 1);
                        m_serverMap.WriteByte(m);

                        TestHelper.OutputMsg("发送心跳数:" + m_outputheartdata, true);
                    }
                    catch (Exception ex)
                    {
                        TestHelper.OutputMsg(ex.ToString(), true);
                    }
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg(ex.ToString(), true);
            }
            m_FileMapTimer.Start();
        }


        /// <summary>
        /// The heartbeat loop on the dedicated background thread. Each pass reads the watcher's
        /// counter, updates the miss count, writes the next counter of its own, then sleeps 3 s.
        /// </summary>
        private void WriteReadFileMap()
        {
            
            // m_isclose is volatile, so the flag set by Exit is seen here, and the loop ends
            // within one 3-second sleep.
            while (!m_isclose)
            {
                try
                {
                    
                    if (m_clientMap != null)
                    {

                        long data = 0;
                        byte[] tempdata = m_clientMap.ReadByte();
                        try
                        {
                             data = BitConverter.ToInt64(tempdata, 0);

                            // Example: reads of 7, 7, 8 make m_trytime 1 after the second read and
                            // 0 after the third, with m_heartdata becoming 8.
                            if (m_heartdata == data)
                            {
                                TestHelper.OutputMsg("心跳数相同:" + data, true);

                                m_trytime++;

                            }
                            else
                            {
                                m_trytime = 0;
                                m_heartdata = data;
                                TestHelper.OutputMsg("读取心跳数:" + data, true);

                            }
                        }
                        catch (Exception ex)
                        {
                            TestHelper.OutputMsg(ex.ToString(), true);
                            // Unreadable data counts as a miss, so a broken map also leads to a
                            // relaunch.
                            m_trytime++;
                        }
                       
                    }
                    else
                    {
                        TestHelper.OutputMsg("读取心跳数失败：对象为空" , true);
                    }
                    if (m_serverMap != null)
                    {
                        try
                        {

                            // Written even when the read failed, so this side keeps signalling
                            // whatever the watcher does.
                            byte[] m = BitConverter.GetBytes(m_outputheartdata += 1);
                            m_serverMap.WriteByte(m);

                            TestHelper.OutputMsg("发送心跳数:" + m_outputheartdata, true);

                        }
                        catch (Exception ex)
                        {
                            TestHelper.OutputMsg(ex.ToString(), true);
                        }
                    }
                    else
                    {
                        TestHelper.OutputMsg("发送心跳数失败：对象为空", true);
                    }
                }
                catch (Exception ex)
                {
                    // Catches anything else so the thread keeps running; the sleep below still
                    // follows.
                    TestHelper.OutputMsg(ex.ToString(), true);
                }

                //监听端
                Thread.Sleep(3000);
            }
        }

        /// <summary>
        /// 启动监听服务端
        /// </summary>
        /// <param name="pwatcherName"></param>
        private void StartServer(string pwatcherName)
        {
            // Message-based counterpart of StartServerMemory. The handler is unhooked from the old
            // server so it cannot fire twice, and PWatcherLogined is raised once Init returns.
            if (m_pserver != null)
            {
                m_pserver.MessageBagReceived -= new EventHandler<PwNewProcessMessageBagEventArgs>(m_pserver_MessageBagReceived);
                m_pserver.Dispose();
                m_pserver = null;
            }
            m_pserver = new PwNewServer();

            m_pserver.MessageBagReceived += new EventHandler<PwNewProcessMessageBagEventArgs>(m_pserver_MessageBagReceived);

            m_pserver.Init(pwatcherName);
            OnPWatcherLogined(new EventArgs());
        }

        /// <summary>
        /// 启动客户端
        /// </summary>
        /// <param name="pwatcherName"></param>
        private void StartClient(string pwatcherName)
        {
            if (m_pclient != null)
            {
                m_pclient.Dispose();
                m_pserver = null;

            }
            m_pclient = new PwNewClient();
            m_pclient.Init(pwatcherName);
        }


        /// <summary>
        /// 服务器接收消息后处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_pserver_MessageBagReceived(object sender, PwNewProcessMessageBagEventArgs e)
        {
            // Messages with any other CmdID are ignored.
            if (e.MessageBag != null)
            {
                switch (e.MessageBag.CmdID)
                {
                    // 心跳包
                    case 2:  //接收心跳
                        PWM_0x00000002(e.MessageBag);
                        break;
                }
            }
        }

        /// <summary>
        /// 处理心跳包,返回数据包
        /// </summary>
        /// <param name="bag"></param>
        private void PWM_0x00000002(PwNewProcessMessageBag bag)
        {
            try
            {

                // Records the time of the last heartbeat message.
                m_lastTime = DateTime.Now;
                Application app = Application.Current;// 这里的Application是Sytem.Windows提供的类， 在Winform中不能直接使用， 只能在wapf中使用， 

                if (app != null)
                {
                    // The reply goes out on the WPF dispatcher thread through BeginInvoke, so this
                    // handler returns before it is sent; without a current Application no reply is
                    // sent.
                    app.Dispatcher.BeginInvoke(new Action(delegate()
                    {
                        if (m_pserver != null)
                        {
                            // Reply command 0x00010002, whose low 16 bits equal the request's
                            // command 2.
                            PwNewProcessMessageBag retbag = new PwNewProcessMessageBag(0x00010002);
                            // Copying TransactionNo ties the reply to the request it answers.
                            retbag.Head.TransactionNo = bag.Head.TransactionNo;
                            m_pclient.SendMessage(retbag, null);
                        }
                    }));

                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg(ex.ToString(), true);
            }

        }


        /// <summary>
        /// 关闭进程
        /// </summary>
        private void CloseProcess()
        {
            try
            {
                // 关闭原有进程对象
                if (m_Process != null)
                {
                    // Unhooking before Kill stops the resulting Exited event from running
                    // m_Process_Exited, which would start another watcher.
                    m_Process.Exited -= new EventHandler(m_Process_Exited);


                    // Kill only a process that is still running; Close then frees the handle in
                    // both cases.
                    if (!m_Process.HasExited)
                    {
                        // 此方法是真正杀死进程
                        m_Process.Kill();
                    }

                    m_Process.Close();
                    m_Process = null;
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg(ex.ToString(), true);
            }
        }

        /// <summary>
        /// 进程退出事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void m_Process_Exited(object sender, EventArgs e)
        {
            // Raised on a pool thread once the watcher ends, because EnableRaisingEvents was set
            // at launch.
            try
            {
                // 判断进程退出码
                if (m_Process.ExitCode != 99)
                {
                    // Any exit code other than 99 counts as unexpected and relaunches with the
                    // same map names and arguments; 99 only releases the process object.
                    StartPWatcher(m_piename, m_pienameClient);
                }
                else
                {
                    CloseProcess();
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg(ex.ToString(), true);
            }
        }

        /// <summary>
        /// 程序退出时，应该关闭进程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Exit(object sender, ExitEventArgs e)
        {
            TestHelper.OutputMsg("程序触发退出事件", true);
            // Set before cleanup so the heartbeat thread, the timeout handler and any pending
            // launch loop stop instead of restarting the watcher being killed.
            m_isclose = true;
            // Kills the watcher first, then disposes the maps and timers.
            CloseProcess();
            Close();
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        private void Close()
        {
            try
            {
             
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

                if (m_FileMapTimer != null)
                {
                    m_FileMapTimer.Close();
                    m_FileMapTimer.Dispose();
                }

                if (m_TimeOutTimer != null)
                {
                    m_TimeOutTimer.Close();
                    m_TimeOutTimer.Dispose();
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg(ex.ToString(), true);
            }
        }

        #region 事件PWatcherLogined
        /// <summary>
        /// Backing delegate for PWatcherLogined, replaced atomically by the accessors below.
        /// </summary>
        private EventHandler<EventArgs> m_PWatcherLogined;

        /// <summary>
        /// 监视线程已准备就绪的事件
        /// </summary>
        public event EventHandler<EventArgs> PWatcherLogined
        {
            // Lock-free add: combine with the value read, then CompareExchange. If another thread
            // changed the field in between, retry with the newer value so that no subscription is
            // lost.
            add { EventHandler<EventArgs> handler = m_PWatcherLogined; EventHandler<EventArgs> assumed; do { assumed = handler; EventHandler<EventArgs> newEvent = (EventHandler<EventArgs>)Delegate.Combine(assumed, value); handler = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref m_PWatcherLogined, newEvent, assumed); } while (handler != assumed); }
            // The same retry loop for removal, using Delegate.Remove.
            remove { EventHandler<EventArgs> handler = m_PWatcherLogined; EventHandler<EventArgs> assumed; do { assumed = handler; EventHandler<EventArgs> newEvent = (EventHandler<EventArgs>)Delegate.Remove(assumed, value); handler = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref m_PWatcherLogined, newEvent, assumed); } while (handler != assumed); }
        }

        /// <summary>
        /// 触发PWatcherLogined事件
        /// </summary>
        /// <param name="e"></param>
        private void OnPWatcherLogined(EventArgs e)
        {
            // Temp assignment is to avoid pbm of this event being removed
            // after check for null and before event is raised.
            EventHandler<EventArgs> temp = m_PWatcherLogined;

            if (temp != null)
            {
                // A handler's exception propagates up through StartServerMemory into
                // ConnectToPWatcher's catch, which then skips launching the watcher.
                temp(this, e);
            }
        }

        #endregion


        /// <summary>
        /// 管道中客户端
        /// </summary>
        public PWClient PWClient
        {
            // The setter is private, so only this class can assign it.
            get;
            private set;
        }

        /// <summary>
        /// 管道监视状态属性
        /// </summary>
        public bool IsBeingWatched
        {
            get
            {
                // True only when PWClient is set; ConnectToPWatcher launches nothing while it is.
                return this.PWClient != null;
            }
        }


    }


}
