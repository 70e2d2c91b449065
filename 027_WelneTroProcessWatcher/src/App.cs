/*
 * Starts one WPF watcher per name for another running process. Main splits a single
 * underscore-separated argument into a name, a process id, a second name and optional launch
 * arguments, then looks up that process and its executable path. A named semaphore lets only the
 * first instance for a name go on. That instance fills the App properties and calls Run, whose
 * Startup event hands them to ProcessHelper.Instance.Start; any later instance logs a message and
 * exits.
 */
namespace WelneTro.ProcessWatcher
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using System.Windows;

    /// <summary>
    /// WPF程序类
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// 私有成员
        /// </summary>
        private string _pWatcherName;
        /// <summary>
        /// Backing fields are set only by Main through private setters, before Run.
        /// </summary>
        private string _pWatcherName2;
        private string _fileName;
        private string _arguments;
        private Process _processData;

        /// <summary>
        /// WPF程序初始化方法
        /// </summary>
        /// <param name="args">参数</param>
        [STAThread]
        public static void Main(string[] args)
        {
            // With no arguments, Main returns at once and nothing is started.
            if (args != null && args.Length > 0)
            {
                var s = args[0];
                int pid = 0;
                string pwName2 = string.Empty;
                string fileName = string.Empty;
                string arguments = string.Empty;

                // 拆出参数
                var strs = s.Split('_');
                // For "svc_1234_svc2_-x", s becomes "svc", pid 1234, pwName2 "svc2" and arguments
                // "-x". With fewer than three parts, s keeps the whole argument and pid stays 0.
                if (strs != null && strs.Count() >= 3)
                {
                    s = strs[0];
                    // A pid that does not parse leaves pid at 0.
                    int.TryParse(strs[1], out pid);
                    pwName2 = strs[2];

                    // Parts after the fourth are dropped, so launch arguments are cut at their
                    // first underscore.
                    if (strs.Count() >= 4)
                    {
                        if (!string.IsNullOrEmpty(strs[3]))
                        {
                            arguments = strs[3];
                        }
                    }
                }

                Process p = null;
                try
                {
                    // p is assigned before MainModule is read, so if reading the path throws, p
                    // can stay non-null while fileName stays empty.
                    p = Process.GetProcessById(pid);
                    if (p != null)
                    {
                        fileName = p.MainModule.FileName;
                    }
                }
                catch (Exception ex)
                {
                    TestHelper.OutputMsg(ex.ToString(), true);
                }

                if (!string.IsNullOrEmpty(s) && p != null)
                {
                    try
                    {
                        // The host's shared memory already bears the name s, and named kernel
                        // objects share one namespace, so the semaphore takes a name of its own.
                        Semaphore semaphore = new Semaphore(1, 1, "PWatcher_" + s, out bool created);
                        // created is true only when this call made the semaphore, so a second
                        // watcher with the same s ends here.
                        if (created)
                        {
                            App app = new App();
                            app.PWatcherName = s;
                            app.PWatcherName2 = pwName2;
                            app.FileName = fileName;
                            app.Arguments = arguments;
                            app.ProcessData = p;
                            // Run blocks until the application shuts down, so all properties must
                            // be set before this call.
                            app.Run();
                            // Keeps the semaphore reachable until Run returns, so the named object
                            // lasts while this watcher runs.
                            GC.KeepAlive(semaphore);
                        }
                        else
                        {
                            TestHelper.OutputMsg($"狗管理程序 pwatcherName: [{s}]已启动, 中止启动", true);
                        }
                    }
                    catch (Exception ex)
                    {
                        TestHelper.OutputMsg(ex.Message, true);
                    }
                }
            }
        }

        /// <summary>
        /// watcherName
        /// </summary>
        public string PWatcherName
        {
            get { return _pWatcherName; }
            private set { _pWatcherName = value; }
        }

        /// <summary>
        /// watcherName2
        /// </summary>
        public string PWatcherName2
        {
            get { return _pWatcherName2; }
            private set { _pWatcherName2 = value; }
        }

        /// <summary>
        /// 狗管理的进程exe全路径
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            private set { _fileName = value; }
        }

        /// <summary>
        /// 进程启动参数
        /// </summary>
        public string Arguments
        {
            get { return _arguments; }
            private set { _arguments = value; }
        }

        /// <summary>
        /// 被守护的进程
        /// </summary>
        public Process ProcessData
        {
            get { return _processData; }
            private set { _processData = value; }
        }

        public App()
        {
            // The handler is attached in the constructor so it is in place before Run raises
            // Startup.
            this.Startup += App_Startup;
        }

        /// <summary>
        /// 系统启动
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">WPF启动参数</param>
        private void App_Startup(object sender, StartupEventArgs e)
        {
            // Runs during Run, reading the values Main stored.
            ProcessHelper.Instance.Start(
                PWatcherName, 
                PWatcherName2, 
                FileName, 
                ProcessData, 
                Arguments);
        }
    }
}
