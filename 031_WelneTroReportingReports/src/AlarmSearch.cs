/*
 * Runs an alarm search report window. A wizard of three pages (a device tree, an alarm class
 * chooser and a condition chooser) collects the user's choices, and FillCommunicatorsDic turns
 * them into one SQL query per server communication, returned from GenerateSqlRequest. AnalysisData
 * takes one communication's result table and appends converted rows to the shared "AlarmInfo"
 * table in m_dsReport, and ShowReport then opens an AlarmReport over that data set. SaveAs writes
 * the choices to an XML template and LoadReportTemplate reads one back; once a template is loaded,
 * later searches use its values instead of the wizard pages. Alarm class lists are requested per
 * server machine code at construction, and the replies are cached in m_allAlarmClass and handed to
 * the class chooser.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using System.Windows.Threading;
using WelneTro;
using WelneTro.Common;
using WelneTro.MessageCommonStruct;
using WelneTro.Tree;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using WelneTro.Utility.MultiLanguage;
using VCom.Windows;
using VCom.Windows.Controls;
using System.IO.Compression;
using SyvoRo.Data;

namespace WelneTro.Reporting.Reports
{
    using Services = WelneTro.Utility.MultiLanguage.Services;

    public class AlarmSearch : BaseReportWindow
    {
        /// <summary>
        /// Tree data of the global server manager, set in Init. It maps a communication to its
        /// server node and resolves alarm sources to display names in AnalysisData.
        /// </summary>
        private UiTreeData m_treeData;
        /// <summary>
        /// 设备ID
        /// </summary>
        private Int32 m_DeviceId;
        /// <summary>
        /// 报警产生时间
        /// </summary>
        private DateTime m_OccurTime;
        /// <summary>
        /// 服务器编号
        /// </summary>
        private UiServerNO m_ServerNO;
        /// <summary>
        /// 设备类型
        /// </summary>
        private Int32 m_deviceClassId;

        private bool m_bShowDlg;
        /// <summary>
        /// Node passed to the first constructor. InitTreeInfo preselects it in the tree; it is null
        /// for the parameterless constructor.
        /// </summary>
        private UiTreeDataNode m_UiTreeDataNode;

        /// <summary>
        /// Set only by LoadReportTemplate, together with the three fields below. Once this
        /// dictionary is non-null, FillCommunicatorsDic takes nodes, classes, custom alarms and
        /// conditions from these fields rather than from the wizard pages.
        /// </summary>
        private Dictionary<UiTreeServerDataNode, List<UiTreeDataNode>> m_currentSelectedNodes;
        private string m_currentAlarmCondition;
        private string m_currentAlarmClass;
        private Dictionary<string, List<int>> m_currentCustomAlarms;
        public UiServerTcpCommunication SQLUiServerTcpCommunication { get; private set; }
        /// <summary>
        /// Alarm class lists keyed by remote machine code, filled by the asynchronous callbacks
        /// started in GetAllCommonAlarmClass. A machine code is requested only while it is not yet
        /// a key.
        /// </summary>
        private Dictionary<string, List<UiAlarmClass>> m_allAlarmClass = new Dictionary<string, List<UiAlarmClass>>();
        public NameObjectSelector m_tree = new NameObjectSelector();
        private AlarmClassChoose m_alarmClassChoose = new AlarmClassChoose();
        AlarmConditionChoose m_alarmConditionChoose = new AlarmConditionChoose();
        /// <summary>
        /// Replaced by MakeDataSet and cleared at the start of each search in FillCommunicatorsDic.
        /// AnalysisData appends rows to it, and ShowReport hands it to the AlarmReport.
        /// </summary>
        DataSet m_dsReport = new DataSet();
        /// <summary>
        /// Search range formatted as "yyyy-MM-dd HH:mm:ss", set for each search with m_tempEndTime.
        /// GenerateSQL inserts both values into the query, and ShowReport parses them back into
        /// DateTime values.
        /// </summary>
        string m_tempBeginTime;
        string m_tempEndTime;
        StringBuilder m_ErrorBuilder = new StringBuilder();
        /// <summary>
        /// Guards the error text written inside the reply callback of OpenLinkageResult.
        /// </summary>
        Object m_LockObject = new Object();
        private string SelectAlarmClass { get; set; }
        /// <summary>
        /// Comma-separated ids of the checked common alarm classes, such as "3,7", rebuilt by
        /// GetAllSelectAlarmClasses or copied from a loaded template.
        /// </summary>
        string m_selectAlarmClass;
        /// <summary>
        /// Checked custom alarm class ids grouped by server machine code; BuilderSQL picks the list
        /// whose key matches the server being queried.
        /// </summary>
        private Dictionary<string, List<int>> m_selectedCustomAlarmClass;
        /// <summary>
        /// Returned by SaveReportFaileReason; SaveAs sets it when nothing is selected.
        /// </summary>
        string m_erorMsg=string.Empty;
        /// <summary>
        /// Communications taking part in the current search, one entry each. ShowDoubleClickWindow
        /// finds a row's server in it by TopLevelServerNodeID, and ShowReport passes it to the
        /// report.
        /// </summary>
        List<UiServerTcpCommunication> m_CommunicationList = new List<UiServerTcpCommunication>();
        private int Count { get; set; }
        private int CountServer { get; set; }
        public AlarmSearch(UiTreeDataNode node)
        {
            // Stored before Init runs, because InitTreeInfo reads this field to preselect the node
            // in the tree.
            m_UiTreeDataNode = node;
            Init();
            if (ServerManager.GlobalServerManager == null)
            {
                return;
            }
            // For each communication, a class list request is started. When m_allAlarmClass
            // already holds a list for that machine code, the list is also passed to the class
            // chooser straight away.
            foreach (UiServerTcpCommunication comm in ServerManager.GlobalServerManager.Communications)
            {
                GetAllCommonAlarmClass(comm);
                string meachineCode = comm.RemoteStringMachineCode;
                List<UiAlarmClass> alarmclass = null;
                if (m_allAlarmClass.TryGetValue(meachineCode, out alarmclass) && alarmclass != null)
                {
                    m_alarmClassChoose.GetAllAlarmClass(alarmclass, meachineCode, comm, false);
                }
            }
        }

        /// <summary>
        /// Same setup as the other constructor, with no node to preselect; class lists reach the
        /// chooser only through the callbacks of GetAllCommonAlarmClass.
        /// </summary>
        public AlarmSearch()
        {
            Init();
            if (ServerManager.GlobalServerManager == null)
            {
                return;
            }
            foreach (UiServerTcpCommunication comm in ServerManager.GlobalServerManager.Communications)
            {
                GetAllCommonAlarmClass(comm);
            }
        }

        /// <summary>
        /// Adds the wizard pages in the order tree, class chooser, condition chooser. It also names
        /// the container class for the condition chooser, sorts results by dtOccurTime and sets up
        /// the tree. m_treeData is assigned here, so GetAllCommonAlarmClass can only run after
        /// Init.
        /// </summary>
        private void Init()
        {
            AddContentControl(m_tree);
            AddContentControl(m_alarmClassChoose);
            AddContentControl(m_alarmConditionChoose);
            m_alarmConditionChoose.ParentContainerClassName = this.GetType().ToString();
            m_alarmConditionChoose.OrderColumns = new List<string> { "dtOccurTime" };

            this.InitTreeInfo();

            m_alarmClassChoose.WizardContentTitle = Services.Text.GetText("AlarmSearch.ChooiceAlarmType", this);

            m_alarmConditionChoose.WizardContentTitle = Services.Text.GetText("AlarmSearch.ChooiceAlarmCondition", this);

            m_treeData = ServerManager.GlobalServerManager.TreeData;

            this.Width = 800;
            this.Height = 600;
            IsShowSaveAsButton = true;
            IsShowQuickSearchButton = true;
            IsSelectTimeSpan = true;
            this.Closed += new EventHandler(AlarmSearch_Closed);
        }

        /// <summary>
        /// Handles a double-click on a result row. The row's RowHandle finds the matching row in
        /// table 0, whose nAlarmId finds the "AlarmInfo" row. That row's ServerNodeId selects the
        /// communication from m_CommunicationList. Device, source class, occur time and server
        /// number are stored in fields before OpenLinkageResult reads them; any exception on the
        /// way shows a localized message instead.
        /// </summary>
        public override void ShowDoubleClickWindow(object selectItem, DataSet dataSet)
        {
            DataRowView rowView = selectItem as DataRowView;
            if (rowView == null)
            {
                return;
            }
            DataRow dataRow = rowView.Row;

            Int64 handle = Convert.ToInt64(dataRow["RowHandle"]);
            // RowHandle is the row count at insert time in AnalysisData, so it is unique within
            // the table; the column has no type, so the comparison uses a quoted value.
            DataRow[] SelectRow = dataSet.Tables[0].Select("RowHandle = '" + handle + "'");

            if (SelectRow.Length == 0)
            {
                return;
            }

            Int32 alarmID = Convert.ToInt32(SelectRow[0]["nAlarmId"]);

            DataRow[] rows = dataSet.Tables["AlarmInfo"].Select("nAlarmId = '" + alarmID + "'");

            // ServerNodeId was stored from the communication's TopLevelServerNodeID in
            // AnalysisData, so this lookup finds the communication that returned the row.
            UiServerTcpCommunication currentCommunication = this.m_CommunicationList.Find(com => com.TopLevelServerNodeID == Convert.ToInt32(rows[0]["ServerNodeId"]));

            if (currentCommunication != null)
            {
                try
                {
                    m_DeviceId = Convert.ToInt32(rows[0]["nDevice"]);
                    m_deviceClassId = Convert.ToInt32(rows[0]["nAlarmSourceClass"]);
                    m_OccurTime = Convert.ToDateTime(rows[0]["temp_Time"]);
                    m_ServerNO = new UiServerNO(Convert.ToInt32(rows[0]["nServerNo"]));
                    this.OpenLinkageResult(currentCommunication, alarmID);
                }
                catch
                {
                    VCom.Windows.UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("AlarmReport.OpenFileFalse", this)); return;
                }
            }
        }

        /// <summary>
        /// Builds a query on dvrlinkageResult for rows with a positive file length that belong to
        /// the alarm. It sends the query as a dynamic SQL read request addressed to m_ServerNO,
        /// which ShowDoubleClickWindow has just set. The reply is handled in the callback passed to
        /// SendMessageBag.
        /// </summary>
        private void OpenLinkageResult(UiServerTcpCommunication communication, int alarmID)
        {
            string errorMsg = "";
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("select nMachineID,strFileName,strFileMD5,nFileLength,nActDeviceClassID,nActDeviceID from dvrlinkageResult ");
            sbSql.Append("where nFileLength>0 and nAlarmID = '" + alarmID + "'");
            // Only when the alarm source class derives from DvrChannel is the query narrowed
            // further to the stored device id as the linkage device.
            if (UiNameObject.IsDerivedFrom((UiClassID)this.m_deviceClassId, UiClassID.DvrChannel))
            {
                sbSql.Append(" and nLinkageDeviceID = '" + m_DeviceId + "'");
            }
            UiMessageBag msg = new UiMessageBag((int)NetMessageIndex.MSG_LocalServer_DynamicSQL_ReadReq, this.m_ServerNO, MsgProperty.None);
            msg.MessageData = new List<object>();
            msg.MessageData.Add(sbSql.ToString());
            communication.SendMessageBag(msg, delegate(UiServerTcpCommunication comm, UiMessageBag rndMsg, UiMessageBag rstMsg)
                {
                    // On a failed result code, the localized error text is stored under the lock;
                    // otherwise the result table is read from the reply.
                    if (!ResultCodeEnumJudgeHelper.IsSucceeded(rndMsg.Head.ErrorCode))
                    {
                        lock (m_LockObject)
                        {
                            errorMsg = Services.GetText(rndMsg.Head.ErrorCode);
                        }
                    }
                    else
                    {
                        // The reply carries the result table as the fourth item of MessageData.
                        DataTable rstDataTable = (DataTable)rndMsg.MessageData[3];

                        foreach (DataRow dataRow in rstDataTable.Rows)
                        {
                        }
                    }
                });

        }

        /// <summary>
        /// Stops the DispatcherTimer that raised the tick, so it fires once.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;
            timer.Stop();
        }

        /// <summary>
        /// On close, runs a full garbage collection on the application dispatcher; Invoke waits
        /// until it has finished.
        /// </summary>
        private void AlarmSearch_Closed(object sender, EventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                System.GC.Collect();
            }));
        }

        ~AlarmSearch()
        {
        }

        /// <summary>
        /// 获取树的内容
        /// </summary>
        private void InitTreeInfo()
        {
            // The tree loads only data under DeviceRoot and AlarmDeviceGroup, both with
            // IsControlSubs set.
            m_tree.FilterForLoadData = new FilterItem[] 
            {
               new FilterItem{ ClassaID=(int)UiClassID.DeviceRoot, IsControlSubs = true},
               new FilterItem{ ClassaID=(int)UiClassID.AlarmDeviceGroup,IsControlSubs = true}
            };

            int ungroundContainerId = int.MinValue; // 表示一个未关联设备组
            ((TreeDataView)m_tree.MainTreeView).LeafNodeAllowedCallback = delegate(UiTreeDataNode treeDataNode)
            {
                // A node counts as a leaf when it is virtual and is not the ungrouped container,
                // or when its class is AlarmDevice. For example, a virtual group with id 5
                // qualifies, while the container with id int.MinValue does not.
                return ((treeDataNode.IsVirtual && treeDataNode.ObjectInfo.Id != ungroundContainerId) || treeDataNode.ObjectInfo.ObjectClassId == UiClassID.AlarmDevice);
            };

            if (m_UiTreeDataNode != null)
            {
                // Preselection is keyed by the node's top-level server node id and lists the node
                // by class and id.
                m_tree.PreselectedNameObject = new Dictionary<int, IEnumerable<UiObjectIdentity>>();
                List<UiObjectIdentity> preselectedIdList = new List<UiObjectIdentity>();
                preselectedIdList.Add(new UiObjectIdentity(m_UiTreeDataNode.ObjectInfo.ObjectClassId, m_UiTreeDataNode.ObjectInfo.Id));
                m_tree.PreselectedNameObject.Add(m_UiTreeDataNode.TopLevelServerNodeID, preselectedIdList);
            }
            m_tree.WizardContentDescription = "test";
            m_tree.WizardContentTitle = Services.Text.GetText("AlarmSearch.ChooiceAlarmServerOrDervice", this);
        }

        /// <summary>
        /// 返回获得选中的节点
        /// 形如：Dictionary《UiTreeServerDataNode, List《UiTreeDataNode〉》
        /// </summary>
        private Dictionary<UiTreeServerDataNode, List<UiTreeDataNode>> GetSelectNodes()
        {
            // Finds the first root child whose check box is not cleared and collects the tree
            // selection into lists grouped by server node. It returns an empty dictionary when
            // there is no tree view, or when no root child is checked or partly checked;
            // FillCommunicatorsDic and SaveAs treat that as nothing selected.
            Dictionary<UiTreeServerDataNode, List<UiTreeDataNode>> dicUiTreeData = new Dictionary<UiTreeServerDataNode, List<UiTreeDataNode>>();
            if (m_tree.MainTreeView == null)
            {
                return dicUiTreeData;
            }
            UiTreeNode node = m_tree.MainTreeView.RootNode.FirstChildNode;
            if (node != null)
            {
                while (true)
                {
                    // IsChecked is a nullable bool, so "!= false" also accepts a partly checked
                    // server.
                    if (((TreeDataViewNode)node).IsChecked != false)
                    {
                        // The validation delegate is assigned before SelectionTreeDataNode is
                        // read. It accepts only nodes whose class derives from DvrChannel.
                        m_tree.ValidateData = delegate(UiTreeDataNode dataNode)
                        {
                            bool result = false;
                            if (UiNameObject.IsDerivedFrom(dataNode.ObjectInfo.ObjectClassId, UiClassID.DvrChannel))
                            {

                                result = true;
                            }
                            return result;
                        };

                        // SelectionTreeDataNode covers the whole tree, not just the current root
                        // child, so it is read once, for the first checked root.
                        IEnumerable<UiTreeDataNode> selectionDataNode = m_tree.SelectionTreeDataNode;
                        foreach (UiTreeDataNode item in selectionDataNode)
                        {
                            List<UiTreeDataNode> dataNodeList;
                            // Nodes are grouped under their ServerNode; the first node of a server
                            // creates that server's list.
                            if (dicUiTreeData.TryGetValue(item.ServerNode, out dataNodeList))
                            {
                                dataNodeList.Add(item);
                            }
                            else
                            {
                                dataNodeList = new List<UiTreeDataNode>();
                                dataNodeList.Add(item);
                                dicUiTreeData.Add(item.ServerNode, dataNodeList);
                            }
                        }

                        break;
                    }
                    else
                    {
                        node = node.NextSiblingNode;
                    }
                    if (node == null)
                    {
                        break;
                    }
                }
            }

            return dicUiTreeData;
        }

        /// <summary>
        /// Joins the distinct object ids of the nodes with commas, for the "nDevice in (...)"
        /// filter. Nodes with ids 12, 7 and 12 give a string holding 12 and 7 once each, such as
        /// "12,7"; an empty list gives an empty string, and GenerateSQL then adds no device filter.
        /// </summary>
        private string GetAllSelectDeviceId(List<UiTreeDataNode> dataNodeList)
        {
            HashSet<int> selectDeviceId = new HashSet<int>();
            string selectDevice = string.Empty;
            foreach (UiTreeDataNode item in dataNodeList)
            {
                if (!selectDeviceId.Contains(item.ObjectInfo.Id))
                {
                    selectDeviceId.Add(item.ObjectInfo.Id);
                }
            }
            foreach (int item in selectDeviceId)
            {
                if (!string.IsNullOrEmpty(selectDevice))
                {
                    selectDevice += ",";
                }

                selectDevice += item.ToString();
            }

            return selectDevice;
        }

        /// <summary>
        /// Rebuilds the class selection from the chooser's check boxes. CommCheckBox is keyed by
        /// alarm level and then class id, and its checked class ids become m_selectAlarmClass.
        /// AlarmCondtionCheckBox is keyed by machine code and then class id, and its checked ids
        /// become m_selectedCustomAlarmClass. When AlarmCondtionCheckBox is null, the custom
        /// selection keeps its previous value.
        /// </summary>
        private void GetAllSelectAlarmClasses()
        {
            //获取当前所选的报警等级
            m_selectAlarmClass = "";
            if (m_alarmClassChoose.CommCheckBox != null)
            {
                foreach (int alarmLevel in m_alarmClassChoose.CommCheckBox.Keys)
                {
                    foreach (int alarmClass in m_alarmClassChoose.CommCheckBox[alarmLevel].Keys)
                    {
                        // "== true" skips check boxes that are unchecked or in the indeterminate
                        // state.
                        if (m_alarmClassChoose.CommCheckBox[alarmLevel][alarmClass].IsChecked == true)
                        {
                            if (!string.IsNullOrEmpty(m_selectAlarmClass))
                            {
                                m_selectAlarmClass += ",";
                            }
                            m_selectAlarmClass += alarmClass.ToString();
                        }
                    }
                }
            }

            if (m_alarmClassChoose.AlarmCondtionCheckBox != null)
            {
                List<Int32> ids = null;
                this.m_selectedCustomAlarmClass = new Dictionary<string, List<Int32>>();
                foreach (KeyValuePair<string, Dictionary<int, CheckBox>> item in m_alarmClassChoose.AlarmCondtionCheckBox)
                {
                    foreach (KeyValuePair<int, CheckBox> classCheckBox in item.Value)
                    {
                        if (classCheckBox.Value.IsChecked == true)
                        {
                            if (this.m_selectedCustomAlarmClass.TryGetValue(item.Key, out  ids))
                            {
                                ids.Add(classCheckBox.Key);
                            }
                            else
                            {
                                ids = new List<Int32>();
                                ids.Add(classCheckBox.Key);
                                m_selectedCustomAlarmClass.Add(item.Key, ids);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts loading the alarm class list for one communication. Communications with no server
        /// node in the tree, or with an empty machine code, are skipped. The callback stores a
        /// non-null list under the machine code and passes it to the class chooser.
        /// </summary>
        private void GetAllCommonAlarmClass(UiServerTcpCommunication communicator)
        {
            UiTreeServerDataNode serverNode = m_treeData.GetServerNodeByCommunication(communicator);
            if (serverNode == null)
            {
                return;
            }
            string meachineCode = communicator.RemoteStringMachineCode;
            if (string.IsNullOrEmpty(meachineCode))
            {
                return;
            }
            if (!m_allAlarmClass.ContainsKey(meachineCode))
            {
                AlarmDataUtility.Singleton.GetAlarmClassList(meachineCode, delegate(List<UiAlarmClass> listAlarmClass)
                {
                    if (listAlarmClass != null)
                    {
                        m_allAlarmClass.Add(meachineCode, listAlarmClass);
                        List<UiAlarmClass> alarmclass = null;
                        if (m_allAlarmClass.TryGetValue(meachineCode, out alarmclass))
                        {
                            m_alarmClassChoose.GetAllAlarmClass(alarmclass, meachineCode, communicator, false);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Creates a new data set with one "AlarmInfo" table of 23 columns. The order of the first
        /// 16 columns must match the columns selected in GenerateSQL, because AnalysisData copies
        /// values by position and reads result columns 11 to 15 by index.
        /// </summary>
        protected override DataSet MakeDataSet()
        {
            m_dsReport = new DataSet();
            DataTable dtableAlarm = new DataTable();
            dtableAlarm.TableName = "AlarmInfo";
            m_dsReport.Tables.Add(dtableAlarm);
            m_dsReport.DataSetName = "AlarmInfo";

            dtableAlarm.Columns.Add("nAlarmId");
            dtableAlarm.Columns.Add("nAlarmLeve");
            dtableAlarm.Columns.Add("nAlarmClass");
            dtableAlarm.Columns.Add("strAlarmDesc");
            dtableAlarm.Columns.Add("strDeviceName");
            dtableAlarm.Columns.Add("strOperator");
            dtableAlarm.Columns.Add("strConfirmDes");
            dtableAlarm.Columns.Add("nDevice");
            dtableAlarm.Columns.Add("nAlarmSource");
            dtableAlarm.Columns.Add("nAlarmSourceClass");
            dtableAlarm.Columns.Add("nServerNO");
            dtableAlarm.Columns.Add("dtOccurTime", typeof(DateTime));
            dtableAlarm.Columns.Add("dtConfirm", typeof(DateTime));
            dtableAlarm.Columns.Add("dtClearTime", typeof(DateTime));
            dtableAlarm.Columns.Add("bConfirm");
            dtableAlarm.Columns.Add("bClear");
            dtableAlarm.Columns.Add("temp_Time");
            dtableAlarm.Columns.Add("nAlarmLeveName");
            dtableAlarm.Columns.Add("nAlarmConditionName");
            dtableAlarm.Columns.Add("RowHandle");
            dtableAlarm.Columns.Add("MakeUser");
            dtableAlarm.Columns.Add("ServerNodeId");
            dtableAlarm.Columns.Add("ServerIP");

            return m_dsReport;
        }

        protected override DataTable AnalysisData(DataTable dataTable, UiServerTcpCommunication communication)
        {
            foreach (DataRow dataRow in dataTable.Rows)
            {
                DataRow row1 = m_dsReport.Tables["AlarmInfo"].NewRow();
                // With 23 columns, Count - 11 is 12, so indexes 0 to 11 (nAlarmId to dtOccurTime)
                // are copied from the first twelve selected columns. Adding a column to
                // MakeDataSet changes how many are copied.
                for (int i = 0; i < m_dsReport.Tables["AlarmInfo"].Columns.Count - 11; i++)
                {
                    row1[i] = dataRow[i];
                }

                int alarmLevel = Convert.ToInt32(row1["nAlarmLeve"]);
                int alarmClass = Convert.ToInt32(row1["nAlarmClass"]);
                Dictionary<int, UiAlarmClass> dicAlarmClass = null;
                // The static class table is keyed by level and then class id. When either key is
                // missing, nAlarmConditionName stays DBNull.
                if (AlarmClassChoose.s_alarmClass.TryGetValue(alarmLevel, out dicAlarmClass))
                {
                    UiAlarmClass alarm = null;
                    if (dicAlarmClass.TryGetValue(alarmClass, out alarm))
                    {
                        row1["nAlarmConditionName"] = alarm.FullName;
                    }

                }

                // The handle is the row count before this row is added. Rows from every server
                // accumulate in the same table, so the handles run 0, 1, 2 and so on across
                // servers.
                row1["RowHandle"] = m_dsReport.Tables["AlarmInfo"].Rows.Count;
                row1["ServerNodeId"] = communication.TopLevelServerNodeID;
                row1["MakeUser"] = communication.UserName;
                row1["ServerIP"] = communication.ServerInfo.ServerName;
                // Columns 14 and 15 are bConfirm and bClear. A value of 0 becomes the localized
                // "not confirmed" or "not cleared" text; any other value becomes the "confirmed"
                // or "cleared" text.
                row1["bConfirm"] = Convert.ToInt32(dataRow[14].ToString()) == 0 ? Services.Text.GetText("AlarmSearch.NoSure", this) : Services.Text.GetText("AlarmSearch.Sure", this);
                row1["bClear"] = Convert.ToInt32(dataRow[15].ToString()) == 0 ? Services.Text.GetText("AlarmSearch.NoFinish", this) : Services.Text.GetText("AlarmSearch.Finished", this);

                DateTime startTime = Convert.ToDateTime(dataRow[11].ToString());
                // ToOADate() is 0 only for 1899-12-30 00:00, the OLE Automation base date. A time
                // equal to it leaves the typed column DBNull; dtConfirm and dtClearTime are
                // written only when set this way.
                if (startTime.ToOADate() != 0)
                {
                    row1["dtOccurTime"] = dataRow[11];
                }

                DateTime confirmTime = Convert.ToDateTime(dataRow[12].ToString());
                if (confirmTime.ToOADate() != 0)
                {
                    row1["dtConfirm"] = dataRow[12];
                }

                if (Convert.ToDateTime(dataRow[13].ToString()).ToOADate() != 0)
                {
                    row1["dtClearTime"] = dataRow[13];
                }

                // Levels 0 to 3 get their own localized names; any other level value is shown with
                // level 0's name.
                switch ((AlarmLevel)alarmLevel)
                {
                    case AlarmLevel.AlarmLevel0:
                        row1["nAlarmLeveName"] = Services.GetText(AlarmLevel.AlarmLevel0);
                        break;
                    case AlarmLevel.AlarmLevel1:
                        row1["nAlarmLeveName"] = Services.GetText(AlarmLevel.AlarmLevel1);
                        break;
                    case AlarmLevel.AlarmLevel2:
                        row1["nAlarmLeveName"] = Services.GetText(AlarmLevel.AlarmLevel2);
                        break;
                    case AlarmLevel.AlarmLevel3:
                        row1["nAlarmLeveName"] = Services.GetText(AlarmLevel.AlarmLevel3);
                        break;
                    default:
                        row1["nAlarmLeveName"] = Services.GetText(AlarmLevel.AlarmLevel0);
                        break;
                }

                // The alarm source node is resolved by class and id on this server. When it is a
                // plain Device, the device node for nDevice is used instead. Its NameObjectPath
                // replaces strDeviceName; if no node is found, the copied database name stays.
                if (row1["nAlarmSource"] != DBNull.Value)
                {
                    int nAlarmSource = Convert.ToInt32(row1["nAlarmSource"]);
                    int nAlarmSourceClass = Convert.ToInt32(row1["nAlarmSourceClass"]);
                    UiTreeDataNode node = m_treeData.GetNode(communication.TopLevelServerNodeID, (UiClassID)nAlarmSourceClass, nAlarmSource);

                    if (node != null)
                    {
                        if (node.ObjectInfo.ObjectClassId == UiClassID.Device)
                        {
                            int device = Convert.ToInt32(row1["nDevice"]);
                            node = m_treeData.GetDeviceNode(communication.TopLevelServerNodeID, device);
                            if (node != null)
                            {
                                row1["strDeviceName"] = node.NameObjectPath;
                            }
                        }
                        else
                        {
                            row1["strDeviceName"] = node.NameObjectPath;
                        }
                    }

                }

                // temp_Time is an untyped copy of dtOccurTime; ShowDoubleClickWindow reads it back
                // with Convert.ToDateTime.
                row1["temp_Time"] = row1["dtOccurTime"];
                this.m_dsReport.Tables["AlarmInfo"].Rows.Add(row1);
            }

            // Returns the whole accumulated table, not only the rows added by this call.
            return m_dsReport.Tables[0];

        }

        /// <summary>
        /// Returns null when FillCommunicatorsDic rejects the input, after a message box has been
        /// shown.
        /// </summary>
        protected override Dictionary<UiServerTcpCommunication, string> GenerateSqlRequest()
        {
            Dictionary<UiServerTcpCommunication, string> dicC = FillCommunicatorsDic();
            return dicC;
        }

        /// <summary>
        /// Produces one query per distinct communication. Nodes, times, classes and conditions come
        /// from a loaded template when m_currentSelectedNodes is set, and from the wizard pages
        /// otherwise. Server nodes that share one communication have their device lists merged. For
        /// example, node A with "1,2" and node B with "5" on the same communication first give
        /// "1,2", then the entry is replaced by a query for "1,2,5". The chooser states are saved
        /// only after every query is built.
        /// </summary>
        private Dictionary<UiServerTcpCommunication, string> FillCommunicatorsDic()
        {
            string allSelectDevice = string.Empty;
            bool isOpenTemplate = false;
            string currentTemplateCondition = null;

            Dictionary<UiServerTcpCommunication, string> dicSqlRequest = new Dictionary<UiServerTcpCommunication, string>();
            Dictionary<UiTreeServerDataNode, List<UiTreeDataNode>> dicUiTreeData = null;

            // Clearing the list and the data set keeps results of an earlier search out of this
            // one.
            this.m_CommunicationList.Clear();

            if (m_dsReport != null)
            {
                m_dsReport.Clear();
            }

            if (m_currentSelectedNodes != null)
            {
                isOpenTemplate = true;
                dicUiTreeData = m_currentSelectedNodes;
                m_selectAlarmClass = this.m_currentAlarmClass;
                this.m_selectedCustomAlarmClass = m_currentCustomAlarms;
                currentTemplateCondition = m_currentAlarmCondition;
                // In template mode the range comes from the base window's StartTime and EndTime,
                // and the begin/end check and the check box reading below are skipped.
                m_tempBeginTime = base.StartTime.ToString("yyyy-MM-dd HH:mm:ss");
                m_tempEndTime = base.EndTime.ToString("yyyy-MM-dd HH:mm:ss");
            }
            else
            {
                dicUiTreeData = GetSelectNodes();
                m_tempBeginTime = m_alarmConditionChoose.beginTime.EditingDateTime.ToString("yyyy-MM-dd HH:mm:ss");
                m_tempEndTime = m_alarmConditionChoose.endTime.EditingDateTime.ToString("yyyy-MM-dd HH:mm:ss");
                // CustomCheckID is the comma-separated condition code string that GenerateSQL
                // turns into the bClear/bConfirm clause.
                currentTemplateCondition = m_alarmConditionChoose.CustomCheckID;
                isOpenTemplate = false;
            }

            if (!isOpenTemplate)
            {
                if (m_alarmConditionChoose.beginTime.EditingDateTime > m_alarmConditionChoose.endTime.EditingDateTime)
                {
                    VCom.Windows.UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("IntegrationWorkStation.Reporting.SearchTipInfo")); return null;
                }
                GetAllSelectAlarmClasses();
            }

            // No selected nodes: shows a localized hint and returns null, so no query is sent.
            if (dicUiTreeData.Count == 0)
            {
                string msg = Services.Text.GetText("AlarmSearch.ChooiceAnyNode", this);
                VCom.Windows.UiMessageBox.ShowDialog(msg); return null;
            }
            string sqlSearchCondition = "";
            foreach (var item in dicUiTreeData)
            {
                UiServerTcpCommunication communication = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(item.Key);
                string selectDevice = GetAllSelectDeviceId(item.Value);
                string machineCode = communication.RemoteStringMachineCode;
                // allSelectDevice restarts with each new communication. For a communication
                // already seen, it is extended and the old query is removed so that the rebuilt
                // query can be added.
                if (!dicSqlRequest.ContainsKey(communication))
                {
                    this.m_CommunicationList.Add(communication);
                    allSelectDevice = selectDevice;
                }
                else
                {
                    if (!string.IsNullOrEmpty(allSelectDevice))
                    {
                        if (selectDevice.Length > 0)
                        {
                            allSelectDevice = allSelectDevice + "," + selectDevice;
                        }
                    }
                    else
                    {
                        allSelectDevice = selectDevice;
                    }
                    dicSqlRequest.Remove(communication);
                }
                // The server's RecordMaxCount becomes the "top N" limit of the query.
                sqlSearchCondition = BuilderSQL(allSelectDevice, machineCode, item.Key.UiServer.RecordMaxCount, currentTemplateCondition);
                dicSqlRequest.Add(communication, sqlSearchCondition);
            }
            m_alarmConditionChoose.SaveAlarmInfo();
            m_alarmClassChoose.SaveSelectedAlarmClass();
            return dicSqlRequest;
        }

        /// <summary>
        /// Builds one server's query. searchCondition carries that server's device ids, and custom
        /// class ids are taken only from the entry whose key equals mechineCode.
        /// </summary>
        private string BuilderSQL(string searchCondition, string mechineCode, int maxRecordCount, string alarmConditon)
        {
            string sql = string.Empty;
            bool isMoreSetting = false;
            // With no per-server custom classes selected, or none for this machine code, the query
            // has no custom-id part.
            if (m_selectedCustomAlarmClass == null)
            {
                isMoreSetting = true;
            }
            else
            {
                if (m_selectedCustomAlarmClass.Count == 0)
                {
                    isMoreSetting = true;
                }
                else
                {
                    foreach (var item in m_selectedCustomAlarmClass)
                    {
                        if (item.Key == mechineCode)
                        {
                            sql = GenerateSQL(m_tempBeginTime, m_tempEndTime, maxRecordCount, item.Value, alarmConditon, searchCondition);
                            break;
                        }
                    }
                }
            }
            if (isMoreSetting || string.IsNullOrEmpty(sql))
            {
                sql = GenerateSQL(m_tempBeginTime, m_tempEndTime, maxRecordCount, null, alarmConditon, searchCondition);
            }
            return sql;
        }

        /// <summary>
        /// Selects at most recordMaxCount alarms with dtOccurTime inside the range, with both times
        /// passed through OfficialVersionHelper.ParepairTime. Optional filters are ANDed on for
        /// device ids, for common plus custom class ids, and for the ORed clear/confirm conditions.
        /// The selected column order is what AnalysisData relies on.
        /// </summary>
        private string GenerateSQL(string beginTime, string endTime, int recordMaxCount, List<Int32> listAlarmConditionIDs, string alarmCondition, string selectedDeviceIds)
        {
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.Append("select top " + recordMaxCount + " ");
            sqlBuilder.Append("a.nID,a.nAlarmLevel,a.nAlarmClass,a.strAlarmDesc,a.strDeviceName,");
            sqlBuilder.Append("a.strOperator,a.strConfirmDes,a.nDevice,a.nAlarmSource,nAlarmSourceClass,");
            sqlBuilder.Append("a.nServerNo,a.dtOccurTime,a.dtConfirm,a.dtClearTime,a.bConfirm,a.bClear ");
            sqlBuilder.Append("from alarm a  ");
            sqlBuilder.Append("where dtOccurTime >= " + OfficialVersionHelper.ParepairTime(beginTime));
            sqlBuilder.Append(" AND dtOccurTime <= " + OfficialVersionHelper.ParepairTime(endTime));
            if (!string.IsNullOrEmpty(selectedDeviceIds))
            {
                sqlBuilder.Append(" and a.nDevice in (" + selectedDeviceIds + ")");
            }


            string selectedCustomAlarmID = "";
            if (listAlarmConditionIDs != null)
            {
                foreach (Int32 id in listAlarmConditionIDs)
                {
                    // Splitting an empty string gives one empty element, so the first id is always
                    // added; ids 4, 9, 4 give "4,9".
                    if (!selectedCustomAlarmID.Split(',').Contains(id.ToString()))
                    {
                        if (!string.IsNullOrEmpty(selectedCustomAlarmID))
                        {
                            selectedCustomAlarmID += ",";
                        }
                        selectedCustomAlarmID = selectedCustomAlarmID + id;
                    }
                }
            }
            // Custom alarm ids are appended to a copy of m_selectAlarmClass, so each server's query
            // has only its own custom ids.
            string selectAlarmClass = m_selectAlarmClass;
            // Common "3,7" with custom "4,9" gives "3,7,4,9"; custom ids alone give "4,9"; with
            // neither, no class filter is added.
            if (!string.IsNullOrEmpty(selectedCustomAlarmID) && !string.IsNullOrEmpty(selectAlarmClass))
            {
                selectAlarmClass = selectAlarmClass + "," + selectedCustomAlarmID;
            }
            else if (!string.IsNullOrEmpty(selectedCustomAlarmID))
            {
                selectAlarmClass = selectedCustomAlarmID;
            }

            if (!string.IsNullOrEmpty(selectAlarmClass))
            {
                sqlBuilder.Append(" and a.nAlarmClass in (" + selectAlarmClass + ")");
            }

            //取得查询报警条件
            string conditionClause = "";

            // Codes are 1 (not cleared), 2 (cleared), 3 (not confirmed) and 4 (confirmed); the
            // last element of the split is never read. For "1,3," the pieces are "1", "3" and "",
            // giving "bClear=0 Or  bConfirm =0 Or ". When exactly four pieces come before the last
            // one, no clause is built.
            string[] selectedConditons = alarmCondition.Split(',');

            // String.Split returns at least one element, so this branch runs for any non-null
            // string.
            if (selectedConditons.Length > 0)
            {
                conditionClause = "";
                if (selectedConditons.Length - 1 != 4)
                {
                    for (int i = 0; i < selectedConditons.Length - 1; i++)
                    {
                        if (selectedConditons[i] == "1")//是否消除
                        {
                            conditionClause += "bClear=0 Or ";
                        }
                        else if (selectedConditons[i] == "2")//是否消除
                        {
                            conditionClause += " bClear<>0 Or ";
                        }
                        else if (selectedConditons[i] == "3")//是否确认
                        {
                            conditionClause += " bConfirm =0 Or ";
                        }
                        else if (selectedConditons[i] == "4")//是否确认
                        {
                            conditionClause += " bConfirm<>0 Or ";
                        }
                    }
                }
            }
            if (conditionClause != "")
            {
                // Cutting at the last "Or" drops the trailing "Or ", so "(bClear=0 Or  bConfirm =0
                // )" is ANDed to the query.
                sqlBuilder.Append(" and (" + conditionClause.Substring(0, conditionClause.LastIndexOf("Or")) + ")");
            }

            return sqlBuilder.ToString();
        }

        /// <summary>
        /// Opens an AlarmReport over m_dsReport rather than the dataSet argument, passing the
        /// communications of the search. If the stored time strings do not parse, the report's
        /// times are left as they were. The base ShowReport runs after the report dialog.
        /// </summary>
        protected override void ShowReport(DataSet dataSet, out BasePopupDialog basePopupDialog)
        {
            AlarmReport report = new AlarmReport(0);
            report.ReportDataSet = this.m_dsReport;
            try
            {
                report.StartTime = Convert.ToDateTime(m_tempBeginTime);
                report.EndTime = Convert.ToDateTime(m_tempEndTime);
            }
            catch { }
            report.CommunicationList = this.m_CommunicationList;
            report.ShowDialog(null, false, true);
            base.ShowReport(dataSet, out basePopupDialog);
        }

        public override void ConditionDealWithDataMethod()
        {
            // Asks AlarmDataUtility to reload all alarm classes through GetAllAlarmClassLater.
            AlarmDataUtility.Singleton.GetAllAlarmClassLater();
        }

        /// <summary>
        /// 获取当前所选的报警
        /// </summary>
        /// <param name="listAlarmConditionIDs"></param>
        private void GetAllSelectedAlarmClass(List<Int32> listAlarmConditionIDs)
        {
            // Uses the same deduplication and merge as GenerateSQL, but writes the result back
            // into m_selectAlarmClass, so each call extends the field instead of a copy.
            string selectedCustomAlarmID = "";
            if (listAlarmConditionIDs != null)
            {
                foreach (Int32 id in listAlarmConditionIDs)
                {
                    if (!selectedCustomAlarmID.Split(',').Contains(id.ToString()))
                    {
                        if (!string.IsNullOrEmpty(selectedCustomAlarmID))
                        {
                            selectedCustomAlarmID += ",";
                        }
                        selectedCustomAlarmID = selectedCustomAlarmID + id;
                    }
                }
            }
            if (!string.IsNullOrEmpty(selectedCustomAlarmID) && !string.IsNullOrEmpty(m_selectAlarmClass))
            {
                m_selectAlarmClass = m_selectAlarmClass + "," + selectedCustomAlarmID;
            }
            else if (!string.IsNullOrEmpty(selectedCustomAlarmID))
            {
                m_selectAlarmClass = selectedCustomAlarmID;
            }
        }

        /// <summary>
        /// Writes the template: the state string, the common class list, then one Server element
        /// per selected server with its CustomerAlarm and DataNode children.
        /// </summary>
        protected override bool SaveAs(string filePath)
        {
            try
            {
                bool result = false;

                XDocument doc = new XDocument();

                doc.Declaration = new XDeclaration("1.0", "utf-8", "yes");

                XElement rootElement = new XElement("AlarmSearch");
                doc.Add(rootElement);

                XElement elementCondition = new XElement("SelectedAlarmCondition");
                elementCondition.SetAttributeValue("Value", m_alarmConditionChoose.CustomCheckID);
                rootElement.Add(elementCondition);

                // Refreshes the class selection from the check boxes so the template matches what
                // is on screen.
                GetAllSelectAlarmClasses();


                XElement elementClass = new XElement("SelectedAlarmClass");
                elementClass.SetAttributeValue("Value", m_selectAlarmClass);
                rootElement.Add(elementClass);


                Dictionary<UiTreeServerDataNode, List<UiTreeDataNode>> selectTreeDataNode = GetSelectNodes();
                // With nothing selected, the reason is stored for SaveReportFaileReason and no
                // file is written.
                if (selectTreeDataNode.Count == 0)
                {
                    m_erorMsg = "请选择设备后进行数据另存为!";
                    return false;
                }
                foreach (var item in selectTreeDataNode.Keys)
                {
                    string meachineCode = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(item).RemoteStringMachineCode;

                    XElement store = new XElement("Server");
                    store.SetAttributeValue("MachineCode", meachineCode);

                    // Only the custom class entry whose key equals this server's machine code is
                    // written, as a comma-separated CustomerAlarm value.
                    foreach (var serverClasses in m_selectedCustomAlarmClass)
                    {
                        string meachineCode2 = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(item).RemoteStringMachineCode;
                        if (serverClasses.Key == meachineCode2)
                        {
                            string customString = "";
                            foreach (var classId in serverClasses.Value)
                            {
                                if (!string.IsNullOrEmpty(customString))
                                {
                                    customString += ",";
                                }
                                customString = customString + classId;
                            }
                            XElement customerAlarm = new XElement("CustomerAlarm");
                            customerAlarm.SetAttributeValue("Value", customString);
                            store.Add(customerAlarm);
                            break;
                        }
                    }

                    foreach (var datanode in selectTreeDataNode[item])
                    {
                        XElement dataNode = new XElement("DataNode");
                        dataNode.SetAttributeValue("ClassId", ((int)(datanode.ObjectInfo.ObjectClassId)).ToString());
                        dataNode.SetAttributeValue("ObjectId", datanode.ObjectInfo.Id.ToString());
                        store.Add(dataNode);
                    }

                    rootElement.Add(store);
                    // The file is written once at least one Server element has been added.
                    result = true;
                }

                if (result)
                {
                    if (File.Exists(filePath))
                    {
                        // FileMode.Open keeps the existing file, so it is truncated before saving;
                        // otherwise a shorter document would leave the old file's tail bytes after
                        // it.
                        using (FileStream writer = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite))
                        {
                            writer.SetLength(0); // 清空原有数据
                            doc.Save(writer);
                        }
                    }
                    else
                    {
                        doc.Save(filePath);
                    }
                    return true;
                }
            }
            catch { }

            // Any exception while building or writing the document ends here with false.
            return false;
        }

        /// <summary>
        /// Reads a template written by SaveAs into the m_current fields, which switches later
        /// searches to template mode. A missing file changes nothing. With XmlResolver null, no
        /// external resources are resolved during loading. Servers whose machine code is not in the
        /// tree, or that appear twice, are skipped, and DataNode entries that no longer resolve to
        /// a tree node are dropped.
        /// </summary>
        public override void LoadReportTemplate(string filePath)
        {
            if (File.Exists(filePath))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(filePath);
                XmlNodeList list = doc.SelectNodes("/AlarmSearch/Server");
                m_currentSelectedNodes = new Dictionary<UiTreeServerDataNode, List<UiTreeDataNode>>();
                m_currentCustomAlarms = new Dictionary<string, List<int>>();

                XmlNodeList listCustomcon = doc.SelectNodes("/AlarmSearch/SelectedAlarmCondition");
                if (listCustomcon != null && listCustomcon.Count > 0)
                {
                    XmlNode nodeCustomcon = listCustomcon[0];

                    m_currentAlarmCondition = nodeCustomcon.Attributes["Value"].Value.Trim();
                }

                XmlNodeList listCustomAlarm = doc.SelectNodes("/AlarmSearch/SelectedAlarmClass");
                if (listCustomAlarm != null && listCustomAlarm.Count > 0)
                {
                    XmlNode nodeCustomAlarm = listCustomAlarm[0];

                    // The stored class list is filtered so that only integer ids reach the
                    // "nAlarmClass in (...)" filter.
                    m_currentAlarmClass = GetValidIdList(nodeCustomAlarm.Attributes["Value"].Value.Trim());
                }

                if (list != null && list.Count > 0)
                {
                    foreach (XmlNode item in list)
                    {
                        string meachineCode = item.Attributes["MachineCode"].Value.Trim();
                        UiTreeServerDataNode serverNode = ServerManager.GlobalServerManager.TreeData.GetServerNodeByMachineCode(meachineCode);
                        if (serverNode != null && !m_currentSelectedNodes.ContainsKey(serverNode))
                        {

                            m_currentSelectedNodes.Add(serverNode, new List<UiTreeDataNode>());

                            foreach (XmlNode child in item.ChildNodes)//设备数据节点
                            {
                                if (child.Name == "DataNode")
                                {
                                    // ClassId and ObjectId must parse as integers; Convert.ToInt32
                                    // throws on any other text, and the exception leaves this
                                    // method.
                                    UiClassID nodeClassID = (UiClassID)Convert.ToInt32(child.Attributes["ClassId"].Value.Trim());
                                    Int32 nodeObjectID = Convert.ToInt32(child.Attributes["ObjectId"].Value.Trim());

                                    UiTreeDataNode dataNode = ServerManager.GlobalServerManager.TreeData.GetNode(serverNode.TopLevelServerNodeID, nodeClassID, nodeObjectID);
                                    if (dataNode != null)
                                    {
                                        m_currentSelectedNodes[serverNode].Add(dataNode);
                                    }
                                }
                                else if (child.Name == "CustomerAlarm")
                                {
                                    string meachineCode2 = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(serverNode).RemoteStringMachineCode;
                                    if (!m_currentCustomAlarms.ContainsKey(meachineCode))
                                    {
                                        string customAlarm = child.Attributes["Value"].Value.Trim();
                                        // Each comma-separated piece must parse as an integer;
                                        // Convert.ToInt32 throws on any other piece, such as an
                                        // empty one.
                                        string[] customAlarmArray = customAlarm.Split(new char[] { ',' });
                                        List<Int32> ids = new List<Int32>();
                                        foreach (string customAlarmId in customAlarmArray)
                                        {
                                            ids.Add(Convert.ToInt32(customAlarmId));
                                        }

                                        m_currentCustomAlarms.Add(meachineCode2, ids);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only the pieces that parse as integers, trimmed and re-joined. " 3, x,7 ,," splits
        /// into " 3", " x", "7 ", "" and "", and gives "3,7"; "007" becomes "7". A null or empty
        /// input is returned unchanged.
        /// </summary>
        private static string GetValidIdList(string idList)
        {
            if (string.IsNullOrEmpty(idList))
            {
                return idList;
            }
            List<string> ids = new List<string>();
            foreach (string id in idList.Split(','))
            {
                int value;
                if (int.TryParse(id.Trim(), out value))
                {
                    ids.Add(value.ToString());
                }
            }
            return string.Join(",", ids.ToArray());
        }

        protected override string SaveReportFaileReason()
        {
            // Empty until SaveAs fails because nothing is selected; it is not reset afterwards.
            return m_erorMsg;
        }
    }

   
}
