/*
 * Runs the tray-hosted collection service. Startup refuses a second instance through a named mutex
 * and builds a tray menu. When the HTTP server config file exists, startup also starts the remote
 * door HTTP server and a device status watcher. The watcher polls every 30 seconds and kills the
 * process after repeated false status results. The menu opens the config dialogs or shuts the app
 * down, and exit and session-end events are only logged.
 */
using SyvoRo.Data;
using SyvoRo.ServerHelper;
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows;
using VCom.Windows;
using WelneTro.Utility.MultiLanguage;
using WelneTro.Services;

namespace SyvoRo.ModbusCollectionServer
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : BaseService
    {
        /// <summary>
        /// Static so ShowBalloonTip can reach it, and null after the exit menu item or the watcher
        /// disposes it.
        /// </summary>
        static System.Windows.Forms.NotifyIcon m_NotifyIcon;
        /// <summary>
        /// Kept in a field so the owned named mutex stays referenced for the app's lifetime.
        /// </summary>
        System.Threading.Mutex mutex = null;

        public App()
            : base("ModbusCollectionServer", true)
        {
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The second instance shuts down before any tray icon, server or thread is created.
            if (IsSameAppExist())
            {
                WelneTro.TestHelper.OutputMsg("Modubs采集服务重复启动，将退出当前程序!", true);
                App.Current.Shutdown();
                return;
            }
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            string strProjectGUID = asm.ManifestModule.ModuleVersionId.ToString();
            WelneTro.ProcessWatcher.Dispatch.PWatcherConnector.SingleInstance.ConnectToPWatcher(strProjectGUID);
            //托盘
            m_NotifyIcon = new System.Windows.Forms.NotifyIcon();
            m_NotifyIcon.Icon = new System.Drawing.Icon(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images", "syvoro.ico"));
            System.Windows.Forms.ContextMenuStrip notifyContextmenu = new System.Windows.Forms.ContextMenuStrip();
            System.Windows.Forms.ToolStripMenuItem configItem = new System.Windows.Forms.ToolStripMenuItem("配置");
            configItem.Click += new EventHandler(configItem_Click);
            notifyContextmenu.Items.Add(configItem);
            // The door menu item, the HTTP server and the status thread exist only when this
            // config file is present at startup.
            if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "HttpServerConfig.xml")))
            {
                //带远端开门功能，添加配置菜单
                configItem = new System.Windows.Forms.ToolStripMenuItem("远程开门配置");
                configItem.Click += new EventHandler(openDoorConfig_Click);
                notifyContextmenu.Items.Add(configItem);
                //启动远端开门HttpServer
                OpenDoorHttpServer.Single.Start();
                //启动检查设备状态线程
                StartDeviceStatusCheckThread();
            }

            // Adding Exit last keeps it at the bottom, after the optional door item.
            configItem = new System.Windows.Forms.ToolStripMenuItem("退出");
            configItem.Click += new EventHandler(exitItem_Click);
            notifyContextmenu.Items.Add(configItem);
            m_NotifyIcon.ContextMenuStrip = notifyContextmenu;
            m_NotifyIcon.Visible = true;
            m_NotifyIcon.ShowBalloonTip(2000, "提示", "Modbus数据采集服务", System.Windows.Forms.ToolTipIcon.Info);
            m_NotifyIcon.Text = MultiLanguageHelper.GetMultiLanguage("SyvoRo.ModbusCollectionServer");
            WelneTro.DumpHelper.DumpHelper.GetDumpInstance().RegisterApplication(App.Current);
            App.Current.Exit += new ExitEventHandler(Current_Exit);
            App.Current.SessionEnding += new SessionEndingCancelEventHandler(Current_SessionEnding);

            WelneTro.TestHelper.OutputMsg("启动Modubs采集服务!", true);
            // Login starts only after the tray and event hooks are set up.
            ServerCommunication.Single.StartLogin(ConfigHelper.LoadServerInfo());
        }
        
        //启动检查设备状态线程
        private void StartDeviceStatusCheckThread()
        {
            System.Threading.ThreadPool.QueueUserWorkItem((obj) =>
            {
                // Counts consecutive false status results, and it only grows after at least one
                // true result has been seen.
                int iDisconnectCount = 0;
                bool beConnected = false;

                while (true)
                {
                    try
                    {
                        // A result of true resets the counter and arms the watcher, while a false
                        // result before any true result is ignored.
                        bool allOffliner = ServerCommunication.Single.GetAllDeviceStatus();
                        WelneTro.TestHelper.OutputMsg("获取到设备状态：" + allOffliner + " 连续掉线次数" + iDisconnectCount, true);
                        if (allOffliner == false)
                        {
                            if (beConnected == true)
                            {
                                iDisconnectCount++;
                                // With a 30-second sleep, three false results in a row take about
                                // 90 seconds. For example, the sequence true, false, false, false
                                // kills the process on the third false result.
                                if (iDisconnectCount == 3)
                                {
                                    iDisconnectCount = 0;
                                    WelneTro.TestHelper.OutputMsg("所有设备掉线，将重启程序!", true);
                                    this.Dispatcher.Invoke(new Action(() =>
                                    {
                                        // The kill runs only if the tray icon still exists, so
                                        // after a manual exit has disposed it, nothing happens.
                                        if (m_NotifyIcon != null)
                                        {
                                            m_NotifyIcon.Visible = false;
                                            m_NotifyIcon.Dispose();
                                            m_NotifyIcon = null;

                                            System.Diagnostics.Process.GetCurrentProcess().Kill();
                                        }
                                    }));
                                }
                            }
                        }
                        else
                        {
                            iDisconnectCount = 0;
                            beConnected = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception is logged and the loop goes on, so one failed poll does
                        // not stop the watcher.
                        WelneTro.TestHelper.OutputMsg(ex.ToString(), true);
                    }

                    System.Threading.Thread.Sleep(30000);
                }
            });
        }

        void Current_SessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            WelneTro.TestHelper.OutputMsg("用户注销或关闭了操作系统!", true);
        }

        void Current_Exit(object sender, ExitEventArgs e)
        {
            if (e != null) { WelneTro.TestHelper.OutputMsg("程序退出：" + e.ApplicationExitCode.ToString(), true); }
        }

        private bool IsSameAppExist()
        {
            string strMutexName = "SyvoRo.ModbusCollectionServer";
            bool createdNew;
            // The first argument asks for initial ownership, and createdNew is false when another
            // process already made a mutex with this name.
            mutex = new System.Threading.Mutex(true, strMutexName, out createdNew);

            if (!createdNew)
            {
                return true;
            }
            return false;
        }

        void exitItem_Click(object sender, EventArgs e)
        {
            if (m_NotifyIcon != null)
            {
                m_NotifyIcon.Visible = false;
                m_NotifyIcon.Dispose();
                m_NotifyIcon = null;
            }
            WelneTro.TestHelper.OutputMsg("手动退出程序!", true);
            // Exit code 10 is what Current_Exit then logs.
            this.Shutdown(10);
        }
        //远端开门配置
        void openDoorConfig_Click(object sender, EventArgs e)
        {
            RemoteOpenDoorConfigDialog dialog = new RemoteOpenDoorConfigDialog();
            dialog.ShowDialog(new EventHandler<UiWindowStateChangedEventArgs>((obj, args) =>
            {
                if (dialog.DialogResult == DialogResult.OK)
                {
                    // Runs only on OK, so a cancelled dialog leaves the server as it was.
                    OpenDoorHttpServer.Single.Start();
                }
            }));
        }

        void configItem_Click(object sender, EventArgs e)
        {
            ServerConfigDialog dialog = new ServerConfigDialog();
            dialog.ShowDialog(null);
        }

        /// <summary>
        /// Requires the icon to exist, so it must be called after startup and before the icon is
        /// disposed on exit.
        /// </summary>
        public static void ShowBalloonTip(int time, string title, string text, System.Windows.Forms.ToolTipIcon tipIcon)
        {
            m_NotifyIcon.ShowBalloonTip(time, title, text, tipIcon);
        }
    }
}
