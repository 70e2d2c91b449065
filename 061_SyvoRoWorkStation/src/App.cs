/*
 * Starts the workstation. After the base startup, it reads this station's element from
 * WorkStationConfig.xml, creates the ServerManager, hooks the tree icons to its tree data and
 * starts the login. The main window is built only in the LoginCompleted handler, so it never
 * exists before a successful login, and closing it shuts the application down.
 */
using System;
using System.IO;
using System.Windows;
using System.Xml.Linq;

using SyvoRo.Data;
using SyvoRo.ServerHelper;
using WelneTro.MessageCommonStruct;
using WelneTro.Services;
using WelneTro.UiObject;

namespace SyvoRo.WorkStation
{
    /// <summary>
    /// 工作站程序. 语言, 路径, 对象类的注册(Config\DllInit.xml), 样式和序列化器由BaseService初始化;
    /// 启动后按本工位的配置(Config\WorkStationConfig.xml)登录服务器, 登录完成后显示主窗口.
    /// </summary>
    public class App : BaseService
    {
        /// <summary>
        /// 本工位在 Config\WorkStationConfig.xml 中的节点名
        /// </summary>
        public const string WorkStationId = "WorkStation";

        /// <summary>
        /// WPF requires the UI thread to run in a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            new App().Run();
        }

        public App()
            : base(WorkStationId)
        {
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            XElement config = XDocument.Load(Path.Combine(UiServices.Path.ConfigPath, "WorkStationConfig.xml")).Root.Element(WorkStationId);
            ServerManager serverManager = new ServerManager(UiServices.Path.WorkStationInfo.m_strName);
            UiServices.TreeIcons.RegisterEvent(serverManager.TreeData);

            // 登录完成(对象树已加载)后显示主窗口, 登录失败时提示后退出
            serverManager.LoginCompleted += (sender, args) =>
            {
                // A failed result shows the server, user and result code, then ends the
                // application without opening any window.
                if (ResultCodeEnumJudgeHelper.IsFailed(args.ResultCode))
                {
                    MessageBox.Show(string.Format("{0} {1}: {2}", args.ServerName, args.UserName, args.ResultCode));
                    Shutdown();
                    return;
                }
                MainWindow mainWindow = new MainWindow(serverManager, config);
                mainWindow.Closed += (s, a) => Shutdown();
                mainWindow.Show();
            };

            XElement server = config.Element("Server");
            // The handler is attached before StartLogin, so it is in place whenever completion is
            // reported. A missing Port attribute makes the int cast throw, while missing string
            // attributes give null.
            serverManager.StartLogin((string)server.Attribute("Name"), (string)server.Attribute("IP"), (int)server.Attribute("Port"),
                (string)server.Attribute("UserName"), (string)server.Attribute("Password"), LoginType.WorkStation, WorkStationType.MonitoringWorkStation);
        }
    }
}
