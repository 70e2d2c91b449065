/*
 * Window that regenerates the application database from scratch. It loads the stored server,
 * database name and connection type into the controls, warns while a server process is running,
 * and lists SQL Server instances found on a background thread. On confirmation it saves the
 * settings, then a worker thread drops and recreates the SQL Server database or recreates the
 * Access file. The worker runs every script twice through DBHelper, records the upgrade version
 * and reports the outcome. Progress and results go back to the UI thread through the Dispatcher,
 * and m_Count, shared with the worker, is the progress bar value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Threading;
using System.Diagnostics;
using System.Windows.Media.TextFormatting;
using System.Data.SqlClient;
using WelneTro.Utility.MultiLanguage;
using WelneTro.UiObject;
using VCom.Windows;

namespace WelneTro.GenerateDatabase
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : VCom.Windows.BasePopupDialog
    {
        /// <summary>
        /// Item source for the server combo box; GetSqlServerNameList sets it first to a
        /// placeholder and later to the discovered servers.
        /// </summary>
        public static readonly DependencyProperty SqlServerNameListProperty = DependencyProperty.Register("SqlServerNameList", typeof(List<string>), typeof(MainWindow), new UIPropertyMetadata(null));

        /// <summary>
        /// SqlServer的服务名称列表
        /// </summary>
        public List<string> SqlServerNameList
        {
            get { return (List<string>)GetValue(SqlServerNameListProperty); } set { SetValue(SqlServerNameListProperty, value); }
        }
        /// <summary>
        /// Compared case-insensitively against every running process name by CheckServerProcess.
        /// </summary>
        string m_serverProcess = "KNDServer";   //进程名字
        /// <summary>
        /// Counts finished steps for the progress bar: one for database creation, then one per
        /// script callback in each pass.
        /// </summary>
        int m_Count = 0;
        public MainWindow()
        {
            InitializeComponent();
            Loaded += MainWindow_Loaded;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes itself first, so the startup work runs only once even if Loaded fires
            // again.
            Loaded -= MainWindow_Loaded;
            CheckingBeforeUpgrade();
            LoadDataBaseInfo();
            // Passes the server name loaded from settings, so it can be restored after the list
            // replaces the combo's items.
            GetSqlServerNameList(cmbServer.Text);
        }

        /// <summary>
        /// 获取读取数据库信息并赋值
        /// </summary>
        private void LoadDataBaseInfo()
        {
            string server = Utilities.GetDBServerName();
            string database = Utilities.GetDBName();
            int connectType = Utilities.GetDBConnectType();
            // The stored type is 1-based (1 SQL Server, 2 Access) while the combo index is
            // 0-based, so 2 selects index 1.
            connectType--;

            // Strips the Access folder prefix and .mdb extension so only the bare database name is
            // shown for editing.
            database = database.Replace("Access\\", "");
            database = database.Replace(".mdb", "");

            cmbServer.Text = server;
            txtDatabase.Text = database;
            comboBoxConnectTypes.SelectedIndex = connectType;

            // Index 1 is Access, which needs no server, so the server box is disabled.
            if (comboBoxConnectTypes.SelectedIndex == 1)
            {
                cmbServer.IsEnabled = false;
            }
            else
            {
                cmbServer.IsEnabled = true;
            }
        }

        /// <summary>
        /// 升级前检测
        /// </summary>
        private void CheckingBeforeUpgrade()
        {
            UiMessageBox.OKAndCanelEvenTreatment treatment = null;

            // When a server process is found, OK runs the check again recursively, so the prompt
            // repeats until the process is gone; Cancel closes the window.
            if (CheckServerProcess() == true)
            {

                string message = MultiLanguageHelper.GetMultiLanguage("MainWindow.ServerRunningTip", this);
                string caption = MultiLanguageHelper.GetMultiLanguage("MainWindow.Tip", this);
                UiMessageButtons btn = UiMessageButtons.OKCancel;
                treatment = treatment ?? new UiMessageBox.OKAndCanelEvenTreatment(ret =>
                   {
                       if (ret == DialogResult.OK)
                       {
                           CheckingBeforeUpgrade();
                           return;
                       }

                       Close();
                   });
                UiMessageBox.ShowDialog(message, caption, btn, treatment);
            }

        }

        /// <summary>  
        /// 检查服务是否启动  
        /// </summary>  
        /// <returns></returns>  
        private bool CheckServerProcess()
        {
            try
            {
                // Any failure while listing processes is logged and treated as no server running.
                Process[] processs = Process.GetProcesses();
                if (processs != null)
                {
                    foreach (Process process in processs)
                    {
                        if (string.Compare(process.ProcessName, m_serverProcess, true) == 0)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg(ex.Message + ex.StackTrace, true);
                return false;
            }

            return false;

        }

        /// <summary>
        /// 验证输入
        /// </summary>
        /// <returns></returns>
        private bool ValidateInput()
        {
            // Both fields are required even for Access, where the server box is disabled but keeps
            // its text.
            if (string.IsNullOrWhiteSpace(cmbServer.Text))
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("MainWindow.InputServer", this), MultiLanguageHelper.GetMultiLanguage("MainWindow.Tip", this));
                return false;
            }

            if (string.IsNullOrWhiteSpace(txtDatabase.Text))
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("MainWindow.InputDatabase", this), MultiLanguageHelper.GetMultiLanguage("MainWindow.Tip", this));
                return false;
            }
            return true;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            UiMessageBox.OKAndCanelEvenTreatment treatment = null;
            if (ValidateInput())
            {
                string message = MultiLanguageHelper.GetMultiLanguage("MainWindow.ConfirmRegenerate", this);
                string caption = MultiLanguageHelper.GetMultiLanguage("MainWindow.Tip", this);
                UiMessageButtons btn = UiMessageButtons.YesNo;
                treatment = treatment ?? new UiMessageBox.OKAndCanelEvenTreatment((ret) =>
                {
                    if (ret == DialogResult.Yes)
                    {
                        // Resets the bar and counter so a second run starts from zero.
                        ProBar.Value = 0;
                        m_Count = 0;
                        this.btnOK.IsEnabled = false;
                        txtTips.Text = "";
                        // When WelneTro server processes are running, the user can kill them all
                        // (Yes) or close the window (No) before the rebuild continues.
                        var pros = Utilities.GetWelneTroServer();
                        if (pros.Length > 0)
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.Append(MultiLanguageHelper.GetMultiLanguage("MainWindow.ServerRunningNow", this));
                            sb.Append("\r\n\r\n");
                            sb.Append(MultiLanguageHelper.GetMultiLanguage("MainWindow.YesInfo", this));
                            sb.Append("\r\n");
                            sb.Append(MultiLanguageHelper.GetMultiLanguage("MainWindow.NoInfo", this));
                            string message1 = sb.ToString();
                            string caption1 = MultiLanguageHelper.GetMultiLanguage("MainWindow.Tip", this);
                            UiMessageButtons btn1 = UiMessageButtons.YesNo;
                            UiMessageBox.OKAndCanelEvenTreatment treatment1 = null;
                            treatment1 = treatment1 ?? new UiMessageBox.OKAndCanelEvenTreatment((msgResult) =>
                            {
                                if (msgResult == DialogResult.Yes)
                                {
                                    foreach (var p in pros)
                                    {
                                        p.Kill();
                                    }
                                }
                                else
                                {
                                    this.Close();
                                }
                            });
                            UiMessageBox.ShowDialog(message1, caption1, btn1, treatment1);
                        }
                        string server = cmbServer.Text;
                        string database = txtDatabase.Text;
                        // Index 0 becomes type 1 (SQL Server) and index 1 becomes type 2 (Access),
                        // the values DBHelper and the branches below expect.
                        int connectType = comboBoxConnectTypes.SelectedIndex + 1;
                        string errorMsg = string.Empty;
                        // DBHelper builds its connection from the stored settings, so they are
                        // written before the worker starts.
                        Utilities.WriteDatabaseInfo(server, database, connectType.ToString());
                        Thread thread = new Thread(new ThreadStart(() =>
                        {
                            bool result = true;
                            // Any other type value skips creation and leaves result true.
                            if (connectType == 1)
                            {
                                result = DatabaseEntity.Regenerate(server, database, ref errorMsg);   //mssqlserver 数据库
                            }
                            else if (connectType == 2)
                            {
                                result = DatabaseEntity.CreateAccessDatabase(ref errorMsg);       //Access 数据库
                            }
                            if (result == true)
                            {
                                m_Count++;
                                try
                                {
                                    var dataList = Utilities.GetAllSQL();

                                    ExecuteItem[] tempList = new ExecuteItem[dataList.Count];
                                    // The copy is taken before the first pass because that pass
                                    // removes table scripts from dataList. The second pass then
                                    // reruns every script, this time with table errors shown.
                                    dataList.CopyTo(tempList, 0);
                                    //设置进度条的总数
                                    Dispatcher.Invoke(new Action(() =>
                                    {
                                        // Each pass calls back once per script, so two passes fill
                                        // the bar; for example, 50 scripts give a maximum of 100.
                                        ProBar.Maximum = dataList.Count * 2;
                                    }));
                                    //数据库操作，首先执行表的生成，其次再执行视图，以及插入数据、函数、查询、储存过程  
                                    //三次速度不同
                                    DBHelper.Singleton.ExecuteNonQuery(dataList, (fileName) =>
                                    {
                                        m_Count++;
                                        ChangeProgress(fileName);
                                    }, false);
                                    DBHelper.Singleton.ExecuteNonQuery(tempList.ToList(), (fileName) =>
                                    {
                                        m_Count++;
                                        ChangeProgress(fileName);
                                    }, true);
                                    LogVersionInfo();
                                    ChangeButton(MultiLanguageHelper.GetMultiLanguage("MainWindow.GenerateSuccess", this), true);
                                }
                                catch (SqlException)
                                {
                                    // A SqlException escaping either pass, for example when the
                                    // connection cannot be opened, is shown as a connection
                                    // failure.
                                    ChangeButton(MultiLanguageHelper.GetMultiLanguage("MainWindow.ConnectFailure", this));
                                }
                                catch (Exception ex)
                                {
                                    ChangeButton(ex.Message);
                                }
                            }
                            else
                            {
                                // errorMsg comes from the failed drop, create or Access file step.
                                ChangeButton(errorMsg);
                            }
                        }));
                        // Apartment state can only be set before Start; the Access branch creates
                        // the COM ADOX catalog on this thread.
                        thread.SetApartmentState(System.Threading.ApartmentState.STA);
                        // As a background thread it does not keep the process alive after the
                        // window closes.
                        thread.IsBackground = true;
                        thread.Start();
                    }
                });
                UiMessageBox.ShowDialog(message, caption, btn, treatment);
            }
        }

        /// <summary>
        /// 重新生成数据完成后改变按钮状态，关闭弹出框
        /// </summary>
        private void ChangeButton(string message, bool generateResult = false)
        {
            // Invoke blocks the worker until the UI has updated, so the controls are reset before
            // the thread ends.
            Dispatcher.Invoke(new Action(delegate
            {
                UiMessageBox.ShowDialog(message, MultiLanguageHelper.GetMultiLanguage("MainWindow.Tip", this), (dialogResult) => {
                    // Only a successful run shuts the application down once the dialog is
                    // dismissed; failures leave the window open to retry.
                    if (generateResult)
                    {
                        System.Windows.Application.Current.Shutdown();
                    }
                });
                this.txtTips.Text = String.Empty;
                this.txtTips.ToolTip = String.Empty;
                this.ProBar.Visibility = Visibility.Collapsed;
                this.btnOK.IsEnabled = true;
            }));

        }

        /// <summary>
        /// 改变进度条
        /// </summary>
        /// <param name="fileName"></param>
        private void ChangeProgress(string fileName)
        {
            // m_Count is read on the UI thread when the delegate runs, after the worker has
            // incremented it.
            Dispatcher.Invoke(new Action(() =>
            {
                txtTips.Text = fileName;
                txtTips.ToolTip = fileName;
                ProBar.Visibility = Visibility.Visible;
                ProBar.Value = m_Count;
            }));

        }
        //记录版本升级信息
        private void LogVersionInfo()
        {
            //获取当前升级版本信息
            string newVersion = DBVersion.GetVersion();
            // The timestamp is written using DateTime's default string form for the current
            // culture, and single quotes in the version are doubled to keep the literal intact.
            string sql = string.Format("INSERT INTO [DBUpgradeRecord]([dtUpgradeTime],[strVersion]) VALUES ('{0}','{1}')",
                DateTime.Now, newVersion.Replace("'", "''"));
            // Goes through the single-command path, so a failed insert is shown as a message and
            // does not stop the success report.
            DBHelper.Singleton.ExecuteNonQuery("Insert version record", sql);
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void comboBoxConnectTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb != null)
            {
                // SelectionChanged can fire while InitializeComponent is still building controls,
                // so each control is checked for null before use.
                if (cmbServer != null)
                {
                    int selectedIndex = cb.SelectedIndex;
                    if (selectedIndex == 1)//Access
                    {
                        cmbServer.IsEnabled = false;
                    }
                    else
                    {
                        cmbServer.IsEnabled = true;
                    }
                }
                if (txtDatabase != null && comboBoxConnectTypes != null)
                {
                    string server = cmbServer.Text;
                    string database = txtDatabase.Text;
                    int connectType = comboBoxConnectTypes.SelectedIndex + 1;
                    //服务器名字发生变化时及时修改配置文件
                    Utilities.WriteDatabaseInfo(server, database, connectType.ToString());
                }
            }
        }

        private void GetSqlServerNameList(string serverName)
        {
            // Shows a placeholder and locks editing so the user cannot type while the search runs.
            SqlServerNameList = new List<string>() { "正在努力获取服务..." };
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.cmbServer.SelectedIndex = 0;
                this.cmbServer.IsEditable = false;
            }));
            Thread thread = new Thread(new ThreadStart(() =>
            {
                try
                {
                    UiSqlClient uiSqlClient = new UiSqlClient();
                    // Runs on a background thread because searching the local machine and network
                    // can take a while.
                    var serverList = uiSqlClient.GetLocalAndLANSqlServerList();

                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        SqlServerNameList = serverList;
                        if (!string.IsNullOrEmpty(serverName))
                        {
                            // Assigning the new list can change the combo's text, so the caller's
                            // server name is put back afterwards.
                            cmbServer.Text = serverName;
                        }
                        this.cmbServer.IsEditable = true;
                    }));
                }
                catch (System.Exception)
                {

                }

            }));
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
