/*
 * Lets the user pick log categories, servers, a time range and a keyword, and turns them into a
 * SQL query over the LOG table for each selected server. The constructor builds one check box per
 * LogInfo from LogInfoHelper and pre-selects connected servers, and ck_Click keeps each LogInfo's
 * IsChecked in step with its box. BuildSearchLogSQL validates the inputs and fills the checked and
 * unchecked class-id lists. It also writes the checked condition values to a per-workstation XML
 * file and returns the query body without its select keyword. GenrateSQLDic and SendMessage each
 * prepend a per-server top limit, and SendMessage sends the query and merges replies while a
 * locked counter tracks outstanding requests.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using WelneTro.MessageCommonStruct;
using WelneTro.Services;
using WelneTro.Tree;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using WelneTro.Utility.MultiLanguage;
using static WelneTro.Utility.MultiLanguage.Services;
using Text = WelneTro.Utility.MultiLanguage.Services.Text;
using VCom.Windows;

namespace WelneTro.Reporting.Reports
{
    /// <summary>
    /// LogUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class OperationLogUserControl : UserControl, IWizardContent
    {
        /// <summary>
        /// OrderColumns
        /// </summary>
        public static readonly DependencyProperty OrderColumnsProperty =
            DependencyProperty.Register("OrderColumns", typeof(List<string>), typeof(OperationLogUserControl), new UIPropertyMetadata(null));

        /// <summary>
        /// ParentContainerClassNameProperty
        /// </summary>
        public static readonly DependencyProperty ParentContainerClassNameProperty =
            DependencyProperty.Register("ParentContainerClassName", typeof(string), typeof(OperationLogUserControl), new UIPropertyMetadata(""));

        /// <summary>
        /// 选中的ClassId Where In子句
        /// </summary>
        private string m_checkedClassId;

        /// <summary>
        /// 没选中的ClassID Where In子句
        /// </summary>
        private string m_notCheckedId;

        /// <summary>
        /// 发送搜索消息的个数,以便逐个显示
        /// </summary>
        private int m_count = 0;

        /// <summary>
        /// 计数和错误信息的锁
        /// </summary>
        private object m_LockObject = new object();

        /// <summary>
        /// 日志类别帮助类
        /// </summary>
        private LogInfoHelper m_logInfoHelper = new LogInfoHelper();

        /// <summary>
        /// 下载日志信息
        /// </summary>
        public List<LogInfo> ListLogInfos;

        /// <summary>
        /// 切换较高抬头用
        /// </summary>
        public List<LogInfo> CurrentListInfoLogs;

        /// <summary>
        /// 上次搜索条件
        /// </summary>
        public string CurrentSearchCondition = string.Empty;

        /// <summary>
        ///默认构造函数
        /// </summary>
        public OperationLogUserControl()
        {
            // InitializeComponent must run before LoadLogInfo, which fills expanderType and needs
            // it to exist.
            this.InitializeComponent();
            LoadLogInfo();
            this.lwcheckBoxServer.SelectTextColor = Brushes.Black;
            string nameWS = Text.GetText("OperationLogUserControl.ServerName", this);

            string ipAndPorts = Text.GetText("OperationLogUserControl.ServerIPAddress", this);
            // Two display columns bound to each server item's ServerName and ServerAddress, each
            // 60 wide.
            this.lwcheckBoxServer.AddField(nameWS, "DataItem.ServerName", 60);
            this.lwcheckBoxServer.AddField(ipAndPorts, "DataItem.ServerAddress", 60);
            List<UiServerTcpCommunication> serverCommunications = FrameworkWindowHolder.FrameworkWindow.ServerManager.Communications;
            ReadOnlyCollection<UiServerInfo> serverInfos = FrameworkWindowHolder.FrameworkWindow.ServerManager.ServerInfos;
            // Every server whose connection is not Closed starts out selected, and that selection
            // later decides which servers are queried.
            foreach (UiServerTcpCommunication serverCommunication in serverCommunications)
            {
                if (serverCommunication.State != CommunicationState.Closed)
                {
                    this.lwcheckBoxServer.SetItem(serverCommunication.ServerInfo, true);
                }
            }

            // The default search window is the last 24 hours, ending now.
            beginTime.EditingDateTime = DateTime.Now.AddDays(-1);
            endTime.EditingDateTime = DateTime.Now;
        }

        /// <summary>
        /// 进入时
        /// </summary>
        /// <param name="initiator">发起者</param>
        /// <returns>能否进入</returns>
        public bool EnterPage(object initiator)
        {
            // Entry is refused unconditionally when this control is used as wizard content.
            return false;
        }

        /// <summary>
        /// 退出时
        /// </summary>
        /// <param name="dataAccepter">数据接受者</param>
        /// <returns>能否退出</returns>
        public bool ExitPage(object dataAccepter)
        {
            // Leaving the page is never blocked.
            return true;
        }

        /// <summary>
        /// 标题图标
        /// </summary>
        #region IIntegrationWizardContent 成员
        public Uri IconPath
        {
            get;
            set;
        }

        /// <summary>
        /// 标题描述
        /// </summary>
        public string WizardContentDescription
        {
            get;
            set;
        }

        /// <summary>
        /// 标题内容
        /// </summary>
        public string WizardContentTitle
        {
            get;
            set;
        }

        #endregion

        #region
        /// <summary>
        ///获取最大记录server
        /// </summary>
        public List<UiServerTcpCommunication> SQLUiServerTcpCommunicationList
        {
            get
            {
                // Collects the MainCommunication of each selected server item and skips servers
                // without one; unlike SendMessage, it does not look at the item's IsChecked flag.
                List<UiServerTcpCommunication> sqlUiServerTcpCommunicationList = new List<UiServerTcpCommunication>();
                for (int i = 0; i < this.lwcheckBoxServer.SelectedItems.Count; i++)
                {
                    UiServerInfo serverInfo = this.lwcheckBoxServer.SelectedItems[i].DataItem as UiServerInfo;
                    UiServerTcpCommunication aSqlComm = serverInfo.MainCommunication;
                    if (aSqlComm != null)
                    {
                        sqlUiServerTcpCommunicationList.Add(aSqlComm);
                    }
                }
                return sqlUiServerTcpCommunicationList;
            }
        }

        /// <summary>
        /// CurrentCommunicator
        /// </summary>
        public List<UiServerTcpCommunication> CurrentCommunicators { get; set; }

        /// <summary>
        /// CurrentStartTime
        /// </summary>
        public DateTime CurrentStartTime { get; set; }

        /// <summary>
        /// CurrentEndTime
        /// </summary>
        public DateTime CurrentEndTime { get; set; }

        /// <summary>
        /// 顺序
        /// </summary>
        public List<string> OrderColumns
        {
            get
            {
                // Backed by a dependency property with a null default, so it can be bound from
                // XAML.
                return (List<string>)GetValue(OrderColumnsProperty);
            }

            set
            {
                this.SetValue(OrderColumnsProperty, value);
            }
        }

        /// <summary>
        /// 父容器的类别名称
        /// </summary>
        public string ParentContainerClassName
        {
            get
            {
                // Backed by a dependency property whose default is an empty string.
                return (string)GetValue(ParentContainerClassNameProperty);
            }

            set
            {
                this.SetValue(ParentContainerClassNameProperty, value);
            }
        }

        /// <summary>
        /// 构建搜索日志的SQL
        /// </summary>
        /// <returns>搜索日志的SQL</returns>
        private string BuildSearchLogSQL()
        {           
            string searchKeywork = string.Empty;
            string beginTimes = string.Empty;
            string endTimes = string.Empty;
            // Two sources of criteria exist. When CurrentListInfoLogs is set, the last search's
            // categories, keyword and Current* times are used; otherwise the values are read from
            // the on-screen controls.
            if (CurrentListInfoLogs != null)
            {
                // Replacing ListLogInfos here means later calls and the category loops below work
                // on this list, not the one behind the check boxes.
                this.ListLogInfos = CurrentListInfoLogs;
                searchKeywork = CurrentSearchCondition;
                // Times become 'yyyy-MM-dd HH:mm:ss' text, so 14:05 appears as '14:05:00'. The
                // text is spliced into the SQL and parsed back for the range check below.
                beginTimes = CurrentStartTime.ToString("yyyy-MM-dd HH:mm:ss");
                endTimes = CurrentEndTime.ToString("yyyy-MM-dd HH:mm:ss");
            }
            else
            {
                searchKeywork = this.txtSearch.Text;
                beginTimes = beginTime.EditingDateTime.ToString("yyyy-MM-dd HH:mm:ss");
                endTimes = endTime.EditingDateTime.ToString("yyyy-MM-dd HH:mm:ss");
            }

            //若未选择类别，则返回false
            bool isChecked = false;
            // If no category is checked, null is returned without any message, and callers treat
            // that like a failed validation.
            foreach (LogInfo item in this.ListLogInfos)
            {
                if (item.IsChecked)
                {
                    isChecked = true;
                }
            }

            if (isChecked == false)
            {
                return null;
            }

            // Both id lists are rebuilt from scratch on every call.
            this.m_checkedClassId = "";
            this.m_notCheckedId = "";

            // 选择CPClient
            if (this.lwcheckBoxServer.SelectedItems.Count == 0)
            {
                // If no server is selected, the user is told and null is returned.
                UiMessageBox.ShowDialog(Text.GetText("OperationLogUserControl.NoChooiceServer", this));
                return null;
            }

            #region if (Convert.ToDateTime(beginTime.Text) > Convert.ToDateTime(endTime.Text))
            // Equal start and end times pass; only a start later than the end is rejected with a
            // message.
            if (Convert.ToDateTime(beginTimes) > Convert.ToDateTime(endTimes))
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("IntegrationWorkStation.Reporting.SearchTipInfo"));
                return null;
            }
            #endregion

            // strUpdate collects each checked item's ConditionValue as a quoted, comma-terminated
            // list such as 'a','b', and that list is written to the XML file.
            string strUpdate = "";
            foreach (LogInfo item in this.ListLogInfos)
            {
                if (item.IsChecked)
                {
                    strUpdate += "'" + item.ConditionValue + "',";
                    // A category that includes children adds every UiClassID value that
                    // IsDerivedFrom the item's ClassId. The Contains check keeps each id once even
                    // when categories overlap.
                    if (item.IsSearchChild)
                    {
                        foreach (int value in Enum.GetValues(typeof(UiClassID)))
                        {
                            Console.WriteLine((UiClassID)value);
                            if (UiNameObject.IsDerivedFrom((UiClassID)value, (UiClassID)Convert.ToInt32(item.ClassId)))
                            {
                                if (this.m_checkedClassId == null)
                                {
                                    this.m_checkedClassId = "";
                                }

                                if (!this.m_checkedClassId.Contains("'" + value + "'"))
                                {
                                    this.m_checkedClassId += "'" + value + "':";
                                }
                            }
                        }
                    }
                    else
                    {
                        // A plain category adds only its own ClassId, without the duplicate check
                        // used in the other branches.
                        this.m_checkedClassId += "'" + item.ClassId + "':";
                    }
                }
                else
                {
                    // Unchecked categories build m_notCheckedId the same way; that list is only
                    // used when the '无' entry is among the checked ids.
                    if (item.IsSearchChild)
                    {
                        foreach (int value in Enum.GetValues(typeof(UiClassID)))
                        {
                            if (UiNameObject.IsDerivedFrom((UiClassID)value, (UiClassID)Convert.ToInt32(item.ClassId)))
                            {
                                if (this.m_notCheckedId == null)
                                {
                                    this.m_notCheckedId = "";
                                }

                                if (!this.m_notCheckedId.Contains("'" + value + "'"))
                                {
                                    this.m_notCheckedId += "'" + value + "':";
                                }
                            }
                        }
                    }
                    else
                    {
                        if (this.m_notCheckedId == null)
                        {
                            this.m_notCheckedId = "";
                        }

                        if (!this.m_notCheckedId.Contains("'" + item.ClassId + "'"))
                        {
                            this.m_notCheckedId += "'" + item.ClassId + "':";
                        }
                    }
                }
            }

            // The XML file is written before the SQL is assembled, so it is updated after every
            // passed validation, even if no query is sent afterwards.
            this.UpdateXMLInfo(strUpdate);
            #region 组织SQL

            // This is the query body without its select keyword; callers prepend 'select top N'.
            // Row_Number over getdate() numbers rows in no meaningful order. The operator's name
            // comes from nameobject rows of class 1200 or 1201 through a left join, and both time
            // bounds are inclusive.
            string discripSql = @" Row_Number() over(order by getdate()) as row_index, L.logTime, O.strFullName, L.Description,L.ClassID From dbo.LOG as L left join nameobject as O " +
                                   " on O.nid=L.OPERATOR and  (O.nClassID=1200 or O.nClassID=1201) " +
                                   "where  L.logTime >= '" + beginTimes + "' and L.logTime <= '" + endTimes + "' ";

            // Ids are ':'-terminated, so "'5':'7':" splits into '5', '7' and a trailing empty
            // string; the loops below stop at Length - 1 to drop that empty piece.
            string[] checkedIds = this.m_checkedClassId.Split(':');

            // When the localized '无' entry is among the checked ids, every unchecked class is
            // excluded. For example, unchecked "'5':'7':" appends and (1 = 1 and L.ClassID <> '5'
            // and L.ClassID <> '7').
            if (this.m_notCheckedId != null && checkedIds.Contains(MultiLanguageHelper.GetMultiLanguage("'无'", this)))
            {
                discripSql += " and  (1 = 1";
                string[] notCheckedIds = this.m_notCheckedId.Split(':');

                for (int i = 0; i < notCheckedIds.Length - 1; i++)
                {
                    discripSql += "  and  L.ClassID <> " + notCheckedIds[i];
                }

                discripSql += ")";
            }
            else if (!checkedIds.Contains("'无'") && this.m_notCheckedId != null)
            {
                // Otherwise only checked classes are kept: checked "'5':'7':" appends and (1= 2 or
                // L.ClassID = '5' or L.ClassID = '7'). If no ids were collected, it stays (1= 2)
                // and matches no row.
                discripSql += " and (1= 2";

                for (int i = 0; i < checkedIds.Length - 1; i++)
                {
                    discripSql += " or L.ClassID = " + checkedIds[i];
                }

                discripSql += ")";
            }

            if (!string.IsNullOrEmpty(searchKeywork))
            {
                // Bracketing % makes it match a literal percent sign in LIKE, and doubling single
                // quotes keeps them inside the string literal; for example, 50%'s becomes
                // 50[%]''s.
                searchKeywork = searchKeywork.Replace("%", "[%]").Replace("'", "''");
                // A row matches when its Description, or the full name of the NameObject its
                // ObjectID points to, contains the keyword.
                discripSql += " and  (Description like '%" + searchKeywork + "%' or exists(select nID from NameObject where nID = L.ObjectID and strFullName like '%" + searchKeywork + "%'))";
            }

            return discripSql;
            #endregion
        }

        #region 发送消息
        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="sql">SQL语句</param>
        private void SendMessage(string sql)
        {
            #region 把DataTable添加到DataSet里
            // The first four columns are filled by position from the first four columns the query
            // returns; ClassId, ServerId and MakeUser are set per row in the callback.
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            dt.TableName = "LogInfo";
            ds.Tables.Add(dt);

            dt.Columns.Add("row_index", typeof(int));
            dt.Columns.Add("logTime", typeof(DateTime));
            dt.Columns.Add("StrName", typeof(string));
            dt.Columns.Add("Description", typeof(string));
            dt.Columns.Add("ClassId", typeof(string));
            dt.Columns.Add("ServerId", typeof(string));
            dt.Columns.Add("MakeUser", typeof(string));
            #endregion

            StringBuilder errorBuilder = new StringBuilder();
            // One request goes to each selected server. Servers without a tree node are skipped,
            // and each query gets that server's own RecordMaxCount as its top limit.
            for (int i = 0; i < this.lwcheckBoxServer.SelectedItems.Count; i++)
            {
                UiServerInfo serverInfo = this.lwcheckBoxServer.SelectedItems[i].DataItem as UiServerInfo;
                UiServerTcpCommunication aSqlComm = serverInfo.MainCommunication;
                UiTreeServerDataNode serverNode = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetServerNodeByCommunication(aSqlComm);
                if (serverNode == null)
                {
                    continue;
                }

                string discripSql = "select top " + serverNode.UiServer.RecordMaxCount + " " + sql;

                // The request carries the SQL text as the only element of MessageData, flagged
                // Reliable and addressed to the server's ServerNO.
                UiMessageBag bagRnd = new UiMessageBag(
                            524289,
                            serverNode.ServerNO,
                            MsgProperty.Reliable,
                            false);
                bagRnd.MessageData = new List<object>();
                ((List<object>)bagRnd.MessageData).Add(discripSql);

                // Only checked items with a main connection are sent. m_count is raised per
                // request so the callbacks can tell when every server has finished.
                if (aSqlComm != null && this.lwcheckBoxServer.SelectedItems[i].IsChecked)
                {
                    m_count++;
                    aSqlComm.SendMessageBag(bagRnd, delegate(UiServerTcpCommunication comm, UiMessageBag rndMsg, UiMessageBag rstMsg)
                    {
                        // A failed reply appends 'ServerName:' and the localized error text to
                        // errorBuilder, one line per server, and closes that request in the count.
                        if (!ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode))
                        {
                            lock (this.m_LockObject)
                            {
                                if (errorBuilder.Length != 0)
                                {
                                    errorBuilder.Append("\r\n");
                                }

                                errorBuilder.Append(comm.ServerInfo.ServerName + ":");
                                string resultMessage = Text.GetText(rndMsg.Head.ErrorCode);
                                errorBuilder.Append(resultMessage);
                                --m_count;
                            }
                        }
                        else
                        {
                            // On success, the result rows are read from element 3 of the reply's
                            // MessageData.
                            DataTable dtRow = (DataTable)((List<object>)rndMsg.MessageData)[3];
                            foreach (DataRow dr in dtRow.Rows)
                            {
                                DataRow newrow = dt.NewRow();
                                // dt.Columns.Count - 3 = 7 - 3 = 4 leading columns are copied by
                                // index; DBNull becomes an empty string and other values are
                                // trimmed text.
                                for (int j = 0; j < dt.Columns.Count - 3; j++)
                                {
                                    if (dr[j] == DBNull.Value)
                                    {
                                        newrow[j] = "";
                                    }
                                    else
                                    {
                                        newrow[j] = dr[j].ToString().Trim();
                                    }
                                }
                                //classID的转换 
                                int classID = Convert.ToInt32(dr[4].ToString());
                                // Column 4 of the reply holds the numeric class id, which is
                                // replaced by a localized category text. The tests run in order:
                                // 63, then 62, then anything derived from DEVICE, then 3, and
                                // everything else gets the other-log text.
                                if (classID == 63) //区域组
                                {
                                    newrow["ClassId"] = Text.GetText("OperationLogUserControl.AreaGroupOperatLog", this);
                                }
                                else if (classID == 62) //区域
                                {

                                    newrow["ClassId"] = Text.GetText("OperationLogUserControl.AreaOperatLog", this);
                                }
                                else if (UiNameObject.IsDerivedFrom((UiClassID)classID, UiClassID.DEVICE))
                                {
                                    newrow["ClassId"] = Text.GetText("OperationLogUserControl.DeviceOperatLog", this);
                                }
                                else if (classID == 3)
                                {
                                    newrow["ClassId"] = Text.GetText("OperationLogUserControl.ContainerOperatLog", this);
                                }
                                else
                                {
                                    newrow["ClassId"] = Text.GetText("OperationLogUserControl.OtherOperatLog", this);
                                }
                                // Every row is stamped with its server's name and the connection's
                                // user name, so rows merged from several servers stay
                                // distinguishable.
                                newrow["ServerId"] = comm.ServerInfo.ServerName;
                                newrow["MakeUser"] = comm.UserName;
                                dt.Rows.Add(newrow);
                            }
                            // A reply that announces follow-up messages leaves its request open;
                            // only the last part of a successful answer decrements m_count.
                            if (!rndMsg.Head.HasFollowMsg)
                            {
                                lock (m_LockObject)
                                {
                                    --m_count;
                                }
                            }
                        }

                        // Once no request is outstanding and at least one server failed, all
                        // collected errors are shown together in one dialog. The counter and the
                        // error text are read under the same lock that guards their updates.
                        lock (m_LockObject)
                        {
                            if (m_count == 0 && errorBuilder.Length > 0)
                            {
                                UiMessageBox.ShowDialog(errorBuilder.ToString());
                                return;
                            }
                        }
                    });
                }
            }
        }
        #endregion

        #region 根据条件构建查询语句
        /// <summary>
        ///生成各个服务器上的搜索ＳＱＬ字典
        /// </summary>        
        /// <returns>各个服务器上的搜索ＳＱＬ字典</returns>
        public Dictionary<UiServerTcpCommunication, string> GenrateSQLDic()
        {
            Dictionary<UiServerTcpCommunication, string> dicToReturn = new Dictionary<UiServerTcpCommunication, string>();
            // When CurrentCommunicators is set, those connections are used if they are open.
            // Otherwise the selected server items are used, and an empty selection shows a
            // message.
            if (CurrentCommunicators != null)
            {
                foreach (UiServerTcpCommunication aSqlComm in CurrentCommunicators)
                {
                    if (aSqlComm.IsOpen)
                    {
                        UiTreeServerDataNode serverNode = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetServerNodeByCommunication(aSqlComm);
                        if (serverNode != null)
                        {
                            // BuildSearchLogSQL runs again for each server because only the top
                            // prefix differs. A null from it makes the whole method return null,
                            // discarding entries already added.
                            string toReturnSQL = BuildSearchLogSQL();
                            if (!string.IsNullOrEmpty(toReturnSQL))
                            {
                                // For a server whose RecordMaxCount is 500, this gives 'select top
                                // 500  Row_Number() ...'. A repeated connection keeps its first
                                // entry.
                                string discripSql = "select top " + serverNode.UiServer.RecordMaxCount + " " + toReturnSQL;
                                if (!dicToReturn.ContainsKey(aSqlComm))
                                {
                                    dicToReturn.Add(aSqlComm, discripSql);
                                }
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }
                }
            }
            else
            {
                if (this.lwcheckBoxServer.SelectedItems.Count == 0)
                {
                    UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("OperationLogUserControl.MstTips", this));
                    return null;
                }

                // This is the same per-server build as above, over the selected items' main
                // connections; it skips those without a connection or without a tree node.
                for (int i = 0; i < this.lwcheckBoxServer.SelectedItems.Count; i++)
                {
                    UiServerInfo serverInfo = this.lwcheckBoxServer.SelectedItems[i].DataItem as UiServerInfo;
                    UiServerTcpCommunication aSqlComm = serverInfo.MainCommunication;
                    if (aSqlComm != null)
                    {
                        UiTreeServerDataNode serverNode = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetServerNodeByCommunication(aSqlComm);
                        if (serverNode != null)
                        {
                            string toReturnSQL = BuildSearchLogSQL();
                            if (!string.IsNullOrEmpty(toReturnSQL))
                            {
                                string discripSql = "select top " + serverNode.UiServer.RecordMaxCount + " " + toReturnSQL;
                                if (!dicToReturn.ContainsKey(aSqlComm))
                                {
                                    dicToReturn.Add(aSqlComm, discripSql);
                                }
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }
                }
            }
            // The result can be an empty dictionary when no server qualifies, which callers must
            // tell apart from null.
            return dicToReturn;
        }
        #endregion

        /// <summary>
        /// UpdateXMLInfo
        /// </summary>
        /// <param name="conditions">conditions</param> 
        private void UpdateXMLInfo(string conditions)
        {
            // The cache folder is created first because saving to a path inside a missing
            // directory fails.
            if (!System.IO.Directory.Exists(m_directory))
            {
                System.IO.Directory.CreateDirectory(m_directory);
            }
            XmlNode node = null;
            XmlDocument dom = new XmlDocument();
            // With no resolver, loading the file fetches no external DTDs or entities.
            dom.XmlResolver = null;
            // For an existing file, the root's first child is overwritten; a new file gets a
            // conditions root holding one condition element.
            if (File.Exists(m_path))
            {
                dom.Load(m_path);
                node = dom.DocumentElement.FirstChild;
            }
            else
            {
                dom.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><conditions></conditions>");
                node = dom.CreateElement("condition");
                dom.DocumentElement.AppendChild(node);
            }
            // Setting InnerText replaces the earlier content, so the file holds only the latest
            // checked list.
            node.InnerText = conditions;
            dom.Save(m_path);
        }

        /// <summary>
        /// 自定义位置和后缀文件名
        /// </summary>
        private string m_path = string.Format("{0}\\{1}\\Report\\Log\\Custom.xml",
            UiServices.Path.CachePath, UiServices.Path.WorkStationName);

        /// <summary>
        /// 自定义目录
        /// </summary>
        private string m_directory = string.Format("{0}\\{1}\\Report\\Log\\",
            UiServices.Path.CachePath, UiServices.Path.WorkStationName);

        /// <summary>
        /// 加载下载日志信息
        /// </summary>
        private void LoadLogInfo()
        {
            // Each LogInfo from the helper gets one check box, laid out in wrap panels stacked
            // inside the expander.
            this.ListLogInfos = this.m_logInfoHelper.GetAllCheckBox();

            StackPanel sp = new StackPanel();

            this.expanderType.Content = sp;

            WrapPanel wp = new WrapPanel();
            sp.Children.Add(wp);
            foreach (LogInfo item in this.ListLogInfos)
            {
                // The header is reassigned for every item, so the expander ends up showing the
                // last item's Title.
                expanderType.Header = item.Title;

                CheckBox ck = new CheckBox();
                ck.Height = 25;
                ck.Content = item.Content;
                ck.Margin = new Thickness(10);
                ck.Width = 100;
                // The Tag holds the ClassId, which ck_Click uses to find the matching LogInfo.
                ck.Tag = item.ClassId;
                ck.Click += new RoutedEventHandler(ck_Click);
                ck.IsChecked = item.IsChecked;
                wp.Children.Add(ck);

                // An item tagged BR ends the current row, and the following boxes go into a new
                // WrapPanel stacked below.
                if (item.Tag == "BR")
                {
                    wp = new WrapPanel();
                    sp.Children.Add(wp);
                }
            }
        }

        /// <summary>
        ///ck_Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        public void ck_Click(object sender, RoutedEventArgs e)
        {
            // The clicked box's state is copied to every LogInfo whose ClassId equals the box's
            // Tag; BuildSearchLogSQL later reads those IsChecked flags.
            int NotSelctCount = 0;
            foreach (LogInfo item in this.ListLogInfos)
            {
                if ((sender as CheckBox).IsChecked == true)
                {
                    if (item.ClassId == (sender as CheckBox).Tag.ToString())
                    {
                        item.IsChecked = true;
                    }
                }
                else
                {
                    if (item.ClassId == (sender as CheckBox).Tag.ToString())
                    {
                        item.IsChecked = false;
                    }
                }

                if (!item.IsChecked)
                {
                    ++NotSelctCount;
                }
            }
        }

        #endregion 根据条件构建查询语句
    }
}
