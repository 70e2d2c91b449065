/*
 * Starts a WPF application host for a server process. The constructor can refuse to run a second
 * instance with the same server id, using a named mutex. Otherwise InitData configures language,
 * paths, styles, dump handling and communication hooks in a fixed order. Its InitCLIDLL step loads
 * each assembly listed in DllInit.xml and calls that assembly's static InitDllAllClass method,
 * reporting load failures in message boxes instead of throwing.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.IO;
using System.Xml.Linq;

using WelneTro;
using WelneTro.UiMessage;
using VCom.Windows;
using WelneTro.DumpHelper;
using WelneTro.Utility.MultiLanguage;
using WelneTro.Services;

namespace SyvoRo.ServerHelper
{
    public class BaseService : Application
    {
        /// <summary>
        /// Holds the named mutex created in IsSameAppExist, which this instance initially owns, so
        /// later instances with the same id can detect it.
        /// </summary>
        private Mutex m_Mutex;
        
        public BaseService(string serverId, bool isSingle = true)
        {
            // With OnExplicitShutdown, closing windows does not end the application; only a
            // Shutdown call does.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            // A duplicate instance shuts down and returns before InitData, so nothing is
            // initialized.
            if (isSingle && IsSameAppExist(serverId))
            {
                Shutdown();
                return;
            }

            InitData(serverId);

        }

        private void InitData(string workStationId)
        {
            string sDllFile = Assembly.GetExecutingAssembly().Location;

            MultiLanguageProvider.Instance.Initialize(new DummyContextProvider());
            WelneTro.Services.PathService.WorkStationId = workStationId;
            new WelneTro.Utility.MultiLanguage.PathService(Path.GetDirectoryName(sDllFile) + "\\");

            InitCLIDLL();

            StyleManager.LoadStyle("");
            DumpHelper.GetDumpInstance().RegisterApplication(Current);

            // Queues communication callbacks on the UI dispatcher at Background priority; if no
            // Application is current, the call is dropped.
            UiServerTcpCommunication.AsyncProcessCommMethod = (Delegate method, object[] args) =>
            {
                Application currentApp = Application.Current;
                if (currentApp != null)
                {
                    currentApp.Dispatcher.BeginInvoke(method, DispatcherPriority.Background, args);
                }
            };

            UiServerTcpCommunication.DoEventsCallback = UiApplication.DoEvents;
            UiMessageBag.ApplicationPath = UiServices.Path.AppPath;
            SerializerManager.Manager = new SerializerManager();

        }

        private void InitCLIDLL()
        {
            //主程序目录
            string sExePath = UiServices.Path.AppPath;

            string sDllConfigPath = string.Empty;
            // A missing or unreadable config file, or any error outside the inner handlers, ends
            // the scan without a message.
            try
            {
                sDllConfigPath = System.IO.Path.Combine(UiServices.Path.ConfigPath, "DllInit.xml");
                XDocument doc = XDocument.Load(sDllConfigPath);
                // Each child of the root element describes one assembly; elements without FileName
                // are skipped.
                foreach (XElement elem in doc.Root.Elements())
                {
                    XAttribute itemAttribute;
                    itemAttribute = elem.Attribute("FileName");
                    if (itemAttribute != null)
                    {
                        string sFile = string.Empty;
                        try
                        {
                            // Path.Combine throws on invalid path characters, which shows a
                            // message and leaves the path empty so the entry is skipped.
                            sFile = System.IO.Path.Combine(UiServices.Path.AppPath,
                                itemAttribute.Value);
                        }
                        catch
                        {
                            sFile = string.Empty;
                            MessageBox.Show(MultiLanguageHelper.GetMultiLanguage("没有DLL文件:", this) +
                                UiServices.Path.AppPath + itemAttribute.Value);
                        }

                        if (sFile != string.Empty)
                        {
                            Assembly dllAssembly = null;
                            try
                            {
                                dllAssembly = Assembly.LoadFrom(sFile);
                            }
                            catch
                            {
                                MessageBox.Show(string.Format(MultiLanguageHelper.GetMultiLanguage("加载{0}文件失败", this), sFile
                                   ));
                            }

                            if (dllAssembly != null)
                            {
                                // Without InitType the assembly is loaded but nothing is invoked.
                                itemAttribute = elem.Attribute("InitType");
                                if (itemAttribute != null)
                                {
                                    try
                                    {
                                        // An unknown type name makes GetType return null, so
                                        // GetMethod throws and the catch reports it; the method
                                        // must be public and static, since it is invoked with no
                                        // target and no arguments.
                                        var t = dllAssembly.GetType(itemAttribute.Value);
                                        var m = t.GetMethod("InitDllAllClass");
                                        m.Invoke(null, null);
                                    }
                                    catch
                                    {
                                        MessageBox.Show(string.Format(MultiLanguageHelper.GetMultiLanguage("{0}文件获取导出函数失败", this), sFile));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            { }
        }
        private bool IsSameAppExist(string mutexName)
        {
            var createdNew = false;
            // createdNew is false when another process already created a mutex with this name, so
            // a second launch with the same id returns true.
            m_Mutex = new Mutex(true, mutexName, out createdNew);
            if (createdNew == false)
            {
                return true;
            }
            return false;
        }
    }
}
