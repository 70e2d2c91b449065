/*
 * Runs a four-page install wizard: welcome, options, progress and finished. Its Next button drives
 * both the page changes and the install itself. When the progress page appears, a background
 * thread installs a runtime package and copies the bundled ApplicationFile tree into the chosen
 * folder. The same thread records the copied files in CopyFile.xml, registers an uninstall entry
 * and restores database settings captured from a previous install, reporting progress through
 * Dispatcher calls. It finishes by running the Next handler again on the UI thread, which moves
 * the wizard to the finished page. Given an existing install path, the constructor locks the
 * folder and keeps that install's MJSYS.ini database settings across the upgrade.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Documents;
using System.Linq;
using System.Threading;
using System.IO;
using System.Xml.Linq;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Text;

namespace SyvoRo.Setup
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Wizard pages in display order; a page's position in this list is the index that
        /// m_CurrentShowIndex and btnNext_Click test (0 welcome, 1 options, 2 progress, 3
        /// finished).
        /// </summary>
        List<UserControl> m_UserControlList = new List<UserControl>();
        WelcomeControl m_WelcomeCtrl = new WelcomeControl();
        OptionsControl m_OptionsCtrl = new OptionsControl();
        SetupProgressControl m_SetupProgressCtrl = new SetupProgressControl();
        SetupFinishedControl m_SetupFinishedCtrl = new SetupFinishedControl();
        /// <summary>
        /// Destination paths of every file DirectoryCopy actually copied; SaveCopyFileList writes
        /// them to CopyFile.xml, so it must run after the copy.
        /// </summary>
        List<string> m_CopyFileList = new List<string>();
        /// <summary>
        /// Index into m_UserControlList of the visible page; only btnNext_Click changes it, one
        /// step at a time.
        /// </summary>
        int m_CurrentShowIndex = 0;
        Button m_BtnNext;
        Button m_BtnCancel;

        Thread m_SetupThread;
        /// <summary>
        /// Fallback kept when Version.ini is missing or empty; EditRegistry writes whichever value
        /// is here as DisplayVersion.
        /// </summary>
        string m_CurrentVersion = "10.0.0.0";   //当前安装版本
        /// <summary>
        /// Localized product name used for the shortcut file names, their descriptions and the
        /// uninstall entry's DisplayName.
        /// </summary>
        string m_VComToolText = WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("MainWindow.WorkStationText");    //网关应用程序的名称
        /// <summary>
        /// Set only in upgrade mode when the old folder has Config\MJSYS.ini; while it is null,
        /// SetDatabaseConfigInfo does nothing.
        /// </summary>
        DatabaseConfigInfo m_OldDatabaseConfigInfo = null;

        /// <summary>
        /// Win32 INI reader: copies the value into retVal, up to size - 1 characters, or the
        /// default when the key or the file is missing.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Win32 INI writer, used to put the saved database settings back into the freshly copied
        /// MJSYS.ini.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
       
        /// <summary>
        /// Localized publisher name written into the uninstall entry.
        /// </summary>
        string m_CompanyName = WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("MainWindow.CompanyName");

        /// <summary>
        /// Routed command that the constructor binds to Close_Window.
        /// </summary>
        public static RoutedUICommand CloseWindow { get; private set; }
        static MainWindow()
        {
            CloseWindow = new RoutedUICommand("Close", "CloseWindow", typeof(MainWindow));
        }

        /// <summary>
        /// An empty oldPath means a fresh install. A non-empty one means an upgrade: the folder can
        /// no longer be changed, and the old database settings are read now, before DirectoryCopy
        /// can overwrite MJSYS.ini.
        /// </summary>
        public MainWindow(string oldPath = "")
        {
            InitializeComponent();
            // The wizard buttons live in this style's template, so m_BtnNext and m_BtnCancel stay
            // null until OnApplyTemplate runs.
            this.Style = Application.Current.Resources["setupWindowStyle"] as Style;
            this.CommandBindings.Add(new CommandBinding(CloseWindow, Close_Window));
            m_UserControlList.Add(m_WelcomeCtrl);
            m_UserControlList.Add(m_OptionsCtrl);
            if (!string.IsNullOrEmpty(oldPath))
            {
                m_OptionsCtrl.FolderPath = oldPath;
                m_OptionsCtrl.txtPath.IsEnabled = false;
                m_OptionsCtrl.btnSelectPath.IsEnabled = false;
                m_OldDatabaseConfigInfo = GetDatabaseConfigInfo(oldPath);
            }

            m_UserControlList.Add(m_SetupProgressCtrl);
            m_UserControlList.Add(m_SetupFinishedCtrl);
            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);

            //获取当前版本
            string versionFile = AppDomain.CurrentDomain.BaseDirectory + @"Resource\ApplicationFile\Config\Version.ini";
            // Without Version.ini the field keeps 10.0.0.0. GetPrivateProfileString falls back to
            // the same value when the key is absent, and the empty check stops an explicitly empty
            // value from replacing it.
            if (File.Exists(versionFile))
            {
                StringBuilder val = new StringBuilder(100);
                GetPrivateProfileString("VersionInfo", "Version", "10.0.0.0", val, 100, versionFile);
                if (!string.IsNullOrEmpty(val.ToString()))
                {
                    m_CurrentVersion = val.ToString();
                }
            }
        }

        void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes the page setup run once even if Loaded fires again, so no page
            // is added to topGrid twice.
            this.Loaded -= new RoutedEventHandler(MainWindow_Loaded);
            for (int i = 0; i < m_UserControlList.Count; i++)
            {
                this.topGrid.Children.Add(m_UserControlList[i]);
                // Only the first page starts visible; each later page waits for Next() to start
                // the showWizardContent storyboard on it.
                if (0 < i)
                {
                    m_UserControlList[i].Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 读取数据库配置信息
        /// </summary>
        /// <param name="path"></param>
        private DatabaseConfigInfo GetDatabaseConfigInfo(string path)
        {
            // Returns null when MJSYS.ini is absent or any read throws; otherwise all five fields
            // are filled.
            DatabaseConfigInfo databaseConfigInfo = null;
            try
            {
                string configFilePath = System.IO.Path.Combine(path, @"Config\MJSYS.ini");
                if (File.Exists(configFilePath))
                {
                    databaseConfigInfo = new DatabaseConfigInfo();

                    // One 256-character buffer is reused for each key. Every call replaces its
                    // contents, and a missing key yields "1".
                    StringBuilder val = new StringBuilder(256);
                    GetPrivateProfileString("DataBaseConfig", "DBConnectType", "1", val, 256, configFilePath);
                    databaseConfigInfo.DBConnectType = val.ToString();

                    GetPrivateProfileString("DataBaseConfig", "ODBCName", "1", val, 256, configFilePath);
                    databaseConfigInfo.ODBCName = val.ToString();

                    GetPrivateProfileString("DataBaseConfig", "DBServerName", "1", val, 256, configFilePath);
                    databaseConfigInfo.DBServerName = val.ToString();

                    GetPrivateProfileString("DataBaseConfig", "DBEngine", "1", val, 256, configFilePath);
                    databaseConfigInfo.DBEngine = val.ToString();

                    GetPrivateProfileString("DataBaseConfig", "DBTableName", "1", val, 256, configFilePath);
                    databaseConfigInfo.DBTableName = val.ToString();

                }
            }
            catch (Exception)
            {
                databaseConfigInfo = null;
            }

            return databaseConfigInfo;
        }

        /// <summary>
        /// 写入数据库配置信息
        /// </summary>
        /// <param name="path"></param>
        private void SetDatabaseConfigInfo(string path)
        {
            // Fresh installs, and upgrades whose old folder had no MJSYS.ini, leave the copied
            // file as packaged.
            if (m_OldDatabaseConfigInfo==null)
            {
                return;
            }

            try
            {
                string configFilePath = System.IO.Path.Combine(path, @"Config\MJSYS.ini");
                // This runs after DirectoryCopy, so it overwrites the packaged values with the
                // ones captured in the constructor. If the copy produced no MJSYS.ini, nothing is
                // written.
                if (File.Exists(configFilePath))
                {

                    WritePrivateProfileString("DataBaseConfig", "DBConnectType", m_OldDatabaseConfigInfo.DBConnectType, configFilePath);
                    WritePrivateProfileString("DataBaseConfig", "ODBCName", m_OldDatabaseConfigInfo.ODBCName, configFilePath);
                    WritePrivateProfileString("DataBaseConfig", "DBServerName", m_OldDatabaseConfigInfo.DBServerName, configFilePath);
                    WritePrivateProfileString("DataBaseConfig", "DBEngine", m_OldDatabaseConfigInfo.DBEngine, configFilePath);
                    WritePrivateProfileString("DataBaseConfig", "DBTableName", m_OldDatabaseConfigInfo.DBTableName, configFilePath);

                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// 当模板应用时处理相关元素
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (null != this.Template)
            {
                // Handlers are attached here because the buttons exist only once the template is
                // applied; a template without these names leaves the fields null.
                m_BtnNext = this.Template.FindName("btnNext", this) as Button;
                if (null != m_BtnNext)
                {
                    m_BtnNext.Click += new RoutedEventHandler(btnNext_Click);
                }
                m_BtnCancel = this.Template.FindName("btnCancel", this) as Button;
                if (null != m_BtnCancel)
                {
                    m_BtnCancel.Click += new RoutedEventHandler(btnCancel_Click);
                }
            }
        }

        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Asks Yes/No. On Yes, any running install thread is aborted, with errors from Abort
            // ignored, before the window closes.
            if (System.Windows.MessageBox.Show(WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("MainWindow.IsCancelSetupTip"), WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("Common.AppTitle"), MessageBoxButton.YesNo) ==  MessageBoxResult.Yes)
            {
                if (m_SetupThread != null)
                {
                    try
                    {
                        m_SetupThread.Abort();
                    }
                    catch
                    { }
                }
                this.Close();
            }
        }

        void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing until OnApplyTemplate has found the Next button.
            if ( null != this.m_BtnNext)
            {
                // Leaving the options page requires a non-blank folder; whitespace alone counts as
                // blank.
                if (m_CurrentShowIndex == 1 && string.IsNullOrEmpty(m_OptionsCtrl.FolderPath.Trim()))
                {
                    System.Windows.MessageBox.Show(WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("MainWindow.PlsSelectSetupDir"));
                    return;
                }

                // On pages 0 to 2, Next() runs before the index moves, because it reads the
                // current index for both the outgoing and the incoming page. On the last page this
                // button acts as Finish.
                if (m_CurrentShowIndex < this.m_UserControlList.Count - 1)
                {
                    Next();
                    this.m_CurrentShowIndex++;
                }
                else
                {
                    // On the finished page, the database tool in the install folder is launched if
                    // IsSettingDatabase is set and the file exists; then the wizard closes.
                    if (m_SetupFinishedCtrl.IsSettingDatabase)
                    {
                        string dbConfigFilePath = System.IO.Path.Combine(m_OptionsCtrl.FolderPath, "WelneTro.GenerateDatabase.exe");
                        if (File.Exists(dbConfigFilePath))
                        {
                            Process.Start(dbConfigFilePath);
                        }
                    }
                    this.Close();
                    return;
                }


                // Index 2 here means the progress page was just shown, so installation starts.
                // Both buttons stay disabled until the worker re-enables Next, which also makes
                // Close_Window ignore close requests.
                if (m_CurrentShowIndex  == 2)
                {
                    m_BtnNext.IsEnabled = false;
                    m_BtnCancel.IsEnabled = false;

                    bool isSetupServer = m_OptionsCtrl.IsSetupServer;
                    if (!isSetupServer)     //非服务器安装 - 不进行数据库安装配置
                    {
                        // Clearing the flag means the final Finish click will not launch the
                        // database tool for a workstation install.
                        m_SetupFinishedCtrl.IsSettingDatabase = false;
                    }

                    m_SetupThread = new Thread(new ParameterizedThreadStart((obj) =>
                       {
                           try
                           {
                               // obj is the targetPath passed to Start, already ending in a
                               // backslash.
                               string targetDir = obj.ToString();
                               string sourceDir = AppDomain.CurrentDomain.BaseDirectory + @"Resource\ApplicationFile\";
                               // Counts every file, including ones the workstation filter will
                               // skip, because DirectoryCopy reports one progress step per source
                               // file.
                               int fileCount = 0;
                               GetFileCount(sourceDir, ref fileCount);
                               this.Dispatcher.BeginInvoke(new Action(() =>
                               {
                                   // The range is fileCount + 1: one step for the runtime package
                                   // plus one per file. With 40 files the range is set to 41, and
                                   // 41 SetProgressValue calls follow.
                                   m_SetupProgressCtrl.SetProgressNumber(0, fileCount + 1);
                               }));

                               this.Dispatcher.BeginInvoke(new Action(() =>
                               {
                                   m_SetupProgressCtrl.SetProgressValue(1, WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("MainWindow.CRuntimeSetup"));
                               }));
                               // A failed runtime install stops the work before any file is
                               // copied; the message and the close are posted to the UI thread.
                               bool result = InstallRuntimeLib();
                               if (result == false)
                               {
                                   this.Dispatcher.BeginInvoke(new Action(() =>
                                   {
                                       System.Windows.MessageBox.Show(WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("MainWindow.CRuntimeSetupFail"));
                                       this.Close();
                                   }));
                                   return;
                               }
                               // Order matters here. The copy fills m_CopyFileList for
                               // SaveCopyFileList, and it must overwrite MJSYS.ini before
                               // SetDatabaseConfigInfo restores the old settings into it.
                               DirectoryCopy(sourceDir, targetDir, isSetupServer);
                               SaveCopyFileList(targetDir);
                               EditRegistry(targetDir);
                               SetDatabaseConfigInfo(targetDir);

                               // Shortcut creation and the final page change run on the UI thread.
                               // Calling btnNext_Click at index 2 advances to the finished page,
                               // where it relabels Next and disables Cancel.
                               this.Dispatcher.BeginInvoke(new Action(() =>
                               {
                                   if (m_OptionsCtrl.IsAddShortcut)
                                   {
                                       CreateDesktopShortcut(targetDir);
                                   }

                                   if (m_OptionsCtrl.IsAddStartMenu)
                                   {
                                       CreateStartMenuShortcut(targetDir);
                                   }
                                   this.btnNext_Click(m_BtnNext, null);
                                   // Next is re-enabled after the handler runs, so the Finish
                                   // click can close the wizard; Cancel stays disabled.
                                   m_BtnNext.IsEnabled = true;
                               }));
                           }
                           catch (Exception ex)
                           {
                               // Exceptions from counting, copying or writing CopyFile.xml end up
                               // here. The message is shown and the wizard closes, while files
                               // already copied stay in place.
                               this.Dispatcher.BeginInvoke(new Action(() =>
                               {
                                   System.Windows.MessageBox.Show(WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("MainWindow.SetupFailReason") + ex.Message);
                                   this.Close();
                               }));
                           }
                       }));
                    // As a background thread, it does not keep the process alive once the window
                    // has closed.
                    m_SetupThread.IsBackground = true;
                    string targetPath = m_OptionsCtrl.FolderPath.Trim();
                    // A trailing backslash is appended because later steps build paths by plain
                    // concatenation, such as targetDir + "CopyFile.xml"; D:\App becomes D:\App\.
                    if (targetPath.Length > 0)
                    {
                        if (targetPath[targetPath.Length - 1].ToString() != @"\")
                        {
                            targetPath += @"\";
                        }
                    }

                    m_SetupThread.Start(targetPath);
                }

                // Reached right after moving to the last page, whether the move came from a user
                // click or from the worker's call.
                if (m_CurrentShowIndex == m_UserControlList.Count - 1)
                {
                    this.m_BtnNext.Content = WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("Common.Finish");
                    if (null != m_BtnCancel)
                    {
                        m_BtnCancel.IsEnabled = false;
                    }
                }

                //界面的前进转换
                if (m_CurrentShowIndex == 1)
                {
                    // Arriving on the options page sets the button text to Next.
                    m_BtnNext.Content = WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("MainWindow.Next");
                }
            }

        }
        /// <summary>
        /// 显示下一个内容项
        /// </summary>
        private void Next()
        {
            // Both storyboards come from application resources; a missing one silently skips that
            // half of the transition. Must be called before m_CurrentShowIndex is incremented.
            Storyboard sbShow = Application.Current.Resources["showWizardContent"] as Storyboard;
            Storyboard sbHide = Application.Current.Resources["hideWizardContent"] as Storyboard;
            if (null != sbHide)
            {
                sbHide.Begin(m_UserControlList[this.m_CurrentShowIndex]);
            }
            if (null != sbShow)
            {
                sbShow.Begin(m_UserControlList[this.m_CurrentShowIndex + 1]);
            }
        }
        /// <summary>
        /// 当鼠标按下时移动窗口
        /// </summary>
        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A left-button press within the top 80 units starts a window drag. Presses inside a
            // 30 by 25 area at the top-right corner are left alone and reach whatever sits there.
            Point mousePos = e.GetPosition(this);
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (mousePos.Y <= 80 && mousePos.Y >= 0)
                {
                    if (mousePos.X >= this.ActualWidth - 30 && mousePos.Y <= 25)
                    {
                        return;
                    }
                    this.DragMove();
                }
            }
        }
        /// <summary>
        /// 当执行关闭时，判断是取消安装还是直接关闭安装向导
        /// </summary>
        private void Close_Window(object sender, ExecutedRoutedEventArgs e)
        {
            // Next is disabled while an install runs, so the close command is ignored until the
            // worker finishes or fails.
            if (!m_BtnNext.IsEnabled)
            {
                return;
            }
            if (System.Windows.MessageBox.Show(WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("MainWindow.IsCancelSetupTip"), WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("Common.AppTitle"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                if (m_SetupThread != null)
                {
                    try
                    {
                        m_SetupThread.Abort();
                    }
                    catch
                    { }
                }
                this.Close();
            }
            
        }

        /// <summary>
        /// 执行安装操作
        /// </summary>
        private void StartSetup()
        {
            // CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(m_OptionsCtrl.FolderPath))
            {
                Directory.CreateDirectory(m_OptionsCtrl.FolderPath);
            }
        }

        /// <summary>
        /// 复制文件夹及其文件
        /// </summary>
        /// <param name="sourceDir"></param>
        /// <param name="targetDir"></param>
        private void DirectoryCopy(string sourceDir, string targetDir, bool isSetupServer)
        {
            // Recursively mirrors sourceDir into targetDir, overwriting existing files; it returns
            // quietly when the source is missing.
            if (!Directory.Exists(sourceDir))
            {
                return;
            }

            if (!Directory.Exists(targetDir))
            {
                Directory.CreateDirectory(targetDir);
            }
         
            string[] files = Directory.GetFiles(sourceDir);
            for (int fIndex = 0; fIndex < files.Length; fIndex++)
            {
                System.IO.FileInfo currentFile = new System.IO.FileInfo(files[fIndex]);
                string newFileName = Path.Combine(targetDir, currentFile.Name);
                // Existing target attributes are cleared because File.Copy with overwrite throws
                // on a read-only destination.
                if (File.Exists(newFileName))
                {
                    File.SetAttributes(newFileName, FileAttributes.Normal);
                }
                //工作站的服务文件不需要拷贝
                if (!isSetupServer &&
                    (currentFile.Name.ToLower().Contains("syvoro.modbuscollectionserver")  ||
                        currentFile.Name.ToLower().Contains("kndserver"))
                    )
                {
                    // For a workstation install, a matching file left in the target by an earlier
                    // install is removed too; skipped files never enter m_CopyFileList.
                    if (File.Exists(newFileName))
                    {
                        File.Delete(newFileName);
                    }
                }
                else
                {
                    // The source's attributes are reset as well, so the copy does not carry a
                    // read-only flag into the target.
                    File.SetAttributes(files[fIndex], FileAttributes.Normal);
                    File.Copy(files[fIndex], newFileName, true);
                    m_CopyFileList.Add(newFileName);
                }
                // Progress advances per source file whether it was copied or skipped,
                // matching GetFileCount's total.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // currentFile is declared inside the loop, so each queued message shows its
                    // own file name.
                    m_SetupProgressCtrl.SetProgressValue(1, WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("MainWindow.Copying") + currentFile.FullName);

                }));
            }

            string[] dirs = Directory.GetDirectories(sourceDir);
            for (int i = 0; i < dirs.Length; i++)
            {
                // Only the top-level sourceDir ends in a backslash. With source
                // ...\ApplicationFile\ and subfolder ...\ApplicationFile\Config, removing the
                // prefix leaves Config, giving D:\App\Config. One level down, removing
                // ...\ApplicationFile\Config from ...\ApplicationFile\Config\Sub leaves \Sub,
                // giving D:\App\Config\Sub.
                string newDir = targetDir + dirs[i].Remove(0, sourceDir.Length);
                DirectoryCopy(dirs[i], newDir, isSetupServer);
            }
        }

        /// <summary>
        /// 统计文件数量
        /// </summary>
        /// <param name="sourceDir"></param>
        /// <param name="fileCount"></param>
        private void GetFileCount(string sourceDir, ref int fileCount)
        {
            // The count is added to, not set, so the caller starts fileCount at 0; a missing
            // folder adds nothing.
            if (!Directory.Exists(sourceDir))
            {
                return;
            }

            string[] files = Directory.GetFiles(sourceDir);
            fileCount += files.Length;

            string[] dirs = Directory.GetDirectories(sourceDir);
            for (int i = 0; i < dirs.Length; i++)
            {
                GetFileCount(dirs[i], ref fileCount);
            }
        }

        //获取系统服务安装路径
        private string GetWindowsServiceInstallPath(string ServiceName)
        {
            // Reads the service's ImagePath under HKLM, strips the quotes and returns its folder:
            // "C:\Svc\run.exe" gives C:\Svc. Returns an empty string when the service key or the
            // value is absent.
            string strPath = @"SYSTEM\CurrentControlSet\Services\" + ServiceName;
            Microsoft.Win32.RegistryKey Key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strPath);
            if (Key != null)
            {
                object oKey = Key.GetValue("ImagePath");
                if (oKey != null)
                {
                    string strFile = oKey.ToString();
                    strFile = strFile.Replace("\"", string.Empty);
                    FileInfo fi = new FileInfo(strFile);
                    return fi.Directory.ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// 在开始菜单里创建快捷方式
        /// </summary>
        /// <param name="path"></param>
        private void CreateStartMenuShortcut(string path)
        {
            try
            {
                IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
                // The Start menu folder is named by a localized string under the user's Programs
                // folder, created if missing, and receives three shortcuts. Any failure is
                // swallowed, so setup continues without them.
                string strMenuDirPath = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + "\\" + WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("MainWindow.StartMenuShortcutName");
                if (!Directory.Exists(strMenuDirPath))
                {
                    Directory.CreateDirectory(strMenuDirPath);
                }

                //创建数据库配置工具
                IWshRuntimeLibrary.IWshShortcut link = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(strMenuDirPath + "\\" + WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("MainWindow.DatabaseConfigTool") + ".lnk");
                // path ends in a backslash, so plain concatenation yields the full executable
                // path; WindowStyle 1 opens a normal window.
                link.TargetPath = path + "WelneTro.GenerateDatabase.exe";
                link.WorkingDirectory = path;
                link.WindowStyle = 1;
                link.Description = WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("MainWindow.DatabaseConfigTool");
                link.IconLocation = path + "WelneTro.GenerateDatabase.exe";
                link.Save();

                //创建卸载工具
                link = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(strMenuDirPath + "\\" + WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("MainWindow.Uninstall") + ".lnk");
                link.TargetPath = path + "SyvoRo.Uninstall.exe";
                link.WorkingDirectory = path;
                link.WindowStyle = 1;
                link.Description = WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("MainWindow.UninstallVCom");
                link.IconLocation = path + "SyvoRo.Uninstall.exe";
                link.Save();

                //创建主程序应用
                link = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(strMenuDirPath + "\\" + m_VComToolText + ".lnk");
                link.TargetPath = path + "SyvoRo.WorkStation.exe";
                link.WorkingDirectory = path;
                link.WindowStyle = 1;
                link.Description = m_VComToolText;
                link.IconLocation = path + "SyvoRo.WorkStation.exe";
                link.Save();

            }
            catch { }
        }

        /// <summary>
        /// 在桌面上创建快捷方式
        /// </summary>
        /// <param name="path"></param>
        private void CreateDesktopShortcut(string path)
        {
            try
            {
                IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
                // Only the main application gets a desktop shortcut; failures are ignored, as in
                // the Start menu case.
                string strDeskTopDir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                if (!Directory.Exists(strDeskTopDir))
                {
                    Directory.CreateDirectory(strDeskTopDir);
                }

                //创建主程序应用
                IWshRuntimeLibrary.IWshShortcut link = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(strDeskTopDir + "\\" + m_VComToolText + ".lnk");
                link.TargetPath = path + "SyvoRo.WorkStation.exe";
                link.WorkingDirectory = path;
                link.WindowStyle = 1;
                link.Description = m_VComToolText;
                link.IconLocation = path + "SyvoRo.WorkStation.exe"; ;
                link.Save();

            }
            catch { }
        }

        /// <summary>
        /// 修改注册表，增加卸载的功能
        /// </summary>
        /// <param name="path"></param>
        private void EditRegistry(string path)
        {
            try
            {
                // Writes the uninstall entry under HKLM, which needs write access there. Any
                // failure, including a missing Uninstall key, is swallowed.
                string subkey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
                Microsoft.Win32.RegistryKey uninstallKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subkey, true);
                Microsoft.Win32.RegistryKey productKey;
                // A new key also gets DisplayIcon. An existing key keeps its icon while the
                // uninstall path, name, version and publisher are refreshed.
                if ((productKey = uninstallKey.OpenSubKey("SyvoRo", true)) == null)
                {
                
                    // 如果为空，则需要创建这个目录
                    uninstallKey.CreateSubKey("SyvoRo");
                    productKey = uninstallKey.OpenSubKey("SyvoRo", true);
                    productKey.SetValue("UninstallString", path + "SyvoRo.Uninstall.exe");
                    productKey.SetValue("DisplayName", m_VComToolText);
                    productKey.SetValue("DisplayIcon", path + "SyvoRo.Uninstall.exe");
                    productKey.SetValue("DisplayVersion", m_CurrentVersion);
                    productKey.SetValue("Publisher", m_CompanyName);
                }
                else
                {
                    productKey = uninstallKey.OpenSubKey("SyvoRo", true);
                    productKey.SetValue("UninstallString", path + "SyvoRo.Uninstall.exe");
                    productKey.SetValue("DisplayName", m_VComToolText);
                    productKey.SetValue("DisplayVersion", m_CurrentVersion);
                    productKey.SetValue("Publisher", m_CompanyName);
                }
                productKey.Close();
            } catch
            {
            }

        }
        /// <summary>
        /// 在目标目录下创建一个copy文件，用于卸载时使用
        /// </summary>
        /// <param name="targetDir"></param>
        private void SaveCopyFileList(string targetDir)
        {
            // Builds a Config root with one FilePath element per copied destination path;
            // CopyFile.xml itself is not listed.
            XDocument xmlDocument = new XDocument();
            xmlDocument.Declaration = new XDeclaration("1.0", "utf-8", "yes");
            XElement xmlElement = new XElement("Config");
            xmlDocument.Add(xmlElement);
            foreach (string fileName in m_CopyFileList)
            {
                XElement xmlSubElement = new XElement("FilePath", fileName);
                xmlElement.Add(xmlSubElement);
            }
            // An existing file is made writable and deleted first, so a read-only CopyFile.xml
            // from a previous install does not block Save.
            if (File.Exists(targetDir + "CopyFile.xml"))
            {
                File.SetAttributes(targetDir + "CopyFile.xml", FileAttributes.Normal);
                File.Delete(targetDir + "CopyFile.xml");
            }
            xmlDocument.Save(targetDir + "CopyFile.xml");

        }

        /// <summary>
        /// 安装运行库
        /// </summary>
        private bool InstallRuntimeLib()
        {
            // Returns true only when SetupConfig.xml has a Runtime element naming an existing file
            // under Resource\Runtime; that file is run with /q and waited on, and its exit code is
            // not checked. A missing config, element or file, or any exception, returns false and
            // stops the install.
            try
            {
                string configPath = AppDomain.CurrentDomain.BaseDirectory + @"Resource\Config\SetupConfig.xml";
                if (File.Exists(configPath))
                {
                    //读取XML文件 
                    XElement root = XElement.Load(configPath);
                    var xml = root.Element("Runtime");
                    if (xml != null)
                    {
                        //读取xml 生成exe
                        string runtimeFile = AppDomain.CurrentDomain.BaseDirectory + @"Resource\Runtime\" + xml.Value;
                        if (File.Exists(runtimeFile))
                        {
                            var process = System.Diagnostics.Process.Start(runtimeFile, "/q");
                            process.WaitForExit();
                            return true;
                        }
                    }
                }

            }
            catch 
            {
                
            }
            return false;
        }

    }
}
