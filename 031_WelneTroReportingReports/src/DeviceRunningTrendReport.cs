/*
 * Charts stored device point values over a chosen time range for the devices and points picked in
 * its wizard control. GenerateSqlRequest validates the selection and builds one SELECT against
 * PointValue per server communicator. MakeDataSet builds an AlarmInfo table with eight fixed
 * columns plus one p{device}_{index} column per selected device and point. AnalysisData folds each
 * server's result rows into that table, so readings that share an area and a timestamp end up on
 * one row. ShowReport rounds the value columns and passes the table, its header names and chart
 * types to a viewer. SaveAs and LoadReportTemplate write and read the device, point class and
 * point selection as XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using WelneTro.Tree;
using WelneTro.UiObject;
using System.Data;


using VCom.Windows;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;
using System.Windows;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using UiAccess;
using WelneTro.Utility.MultiLanguage;
using WelneTro.Utility;
using System.Xml.Linq;

namespace WelneTro.Reporting.Reports
{
    /// <summary>
    /// 设备历史趋势
    /// </summary>
    public class DeviceRunningTrendReport : BaseReportWindow
    {
        #region Variables
        /// <summary>
        /// 最大能选设备数
        /// </summary>
        private int m_maxDeviceCount = 100;

        /// <summary>
        /// 通讯器
        /// </summary>
        public UiServerTcpCommunication SQLUiServerTcpCommunication { get; private set; }

        /// <summary>
        /// Tree of all servers, taken in Init from the global server manager.
        /// </summary>
        private UiTreeData m_treeData;

        /// <summary>
        /// Result set shared across one search. MakeDataSet replaces it, FillCommunicatorsDic
        /// empties its rows, AnalysisData adds rows to its AlarmInfo table, PrepareData rounds
        /// values in place and ShowReport passes it to the viewer.
        /// </summary>
        private DataSet m_dsReport = new DataSet();

        private int m_DeviceId;

        private DateTime m_OccurTime;

        private UiServerNO m_ServerNO;

        private int m_deviceClassId;

        private StringBuilder m_ErrorBuilder = new StringBuilder();

        private bool m_bShowDlg;

        private object m_LockObject = new object();

        private string m_erorMsg = string.Empty;

        private UiTreeDataNode m_UiTreeDataNode;

        /// <summary>
        /// Set as soon as LoadReportTemplate runs, whether or not the file exists.
        /// </summary>
        private bool m_IsLoadTemplate;

        /// <summary>
        /// Wizard page holding the selection. Every search, save and load reads or presets devices,
        /// point class, points and dates through it, so it must exist before LoadReportTemplate
        /// runs.
        /// </summary>
        private DeviceRunningTrendReportControl m_Control;

        /// <summary>
        /// Per machine code filter consulted by BuilderSQL; while it is null or empty, every server
        /// gets a query.
        /// </summary>
        private Dictionary<string, List<int>> m_selectedCustomAlarmClass;

        /// <summary>
        /// Display headers kept in step with the AlarmInfo columns, one entry per column in the
        /// same order, handed to the viewer by ShowReport.
        /// </summary>
        private List<string> m_ColumnsNameList;

        /// <summary>
        /// Counts every source row AnalysisData processes, including rows merged into an existing
        /// timestamp row; MakeDataSet resets it and ShowReport passes it to the viewer.
        /// </summary>
        private int m_AlarmAmount;

        private int m_UnConfirmedAlarmAmount;

        private int m_ConfirmedAlarmAmount;

        private int m_UnEndedAlarmAmount;

        private int m_EndedAlarmAmount;

        /// <summary>
        /// Reason for the last failed SaveAs check, returned by SaveReportFaileReason.
        /// </summary>
        private string m_msgErrorTips = string.Empty;

        /// <summary>
        /// 选择的报警类型
        /// </summary>
        private string SelectAlarmClass { get; set; }

        /// <summary>
        /// 所有结果集要求的总个数
        /// </summary>
        private int Count { get; set; }

        private int CountServer { get; set; }

        /// <summary>
        /// 服务器通讯队列
        /// </summary>
        private List<UiServerTcpCommunication> m_CommunicationList = new List<UiServerTcpCommunication>();

        /// <summary>
        /// 设备点类型
        /// </summary>
        private Dictionary<int, UiDevicePointClass> m_DevicePointType = new Dictionary<int, UiDevicePointClass>();
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public DeviceRunningTrendReport(UiTreeDataNode node)
        {
            // The node is only stored; device point classes are still loaded from every connected
            // server before Init builds the control.
            m_UiTreeDataNode = node;
            // Init passes m_DevicePointType to the control, so the dictionary is filled from all
            // servers before that happens.
            foreach (UiServerTcpCommunication communication in SyvoRo.Data.ServerManager.GlobalServerManager.Communications)
            {
                LoadDevicePointClass(communication.RemoteStringMachineCode);  //添加设备点类型
            }
            Init();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public DeviceRunningTrendReport()
        {
            // Same class loading as the node constructor, without storing a node.
            foreach (UiServerTcpCommunication communication in SyvoRo.Data.ServerManager.GlobalServerManager.Communications)
            {
                LoadDevicePointClass(communication.RemoteStringMachineCode);  //添加设备点类型
            }
            Init();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="configPath"></param>
        public DeviceRunningTrendReport(string configPath)
            : this()
        {
            // Chaining to the parameterless constructor means Init has already created m_Control,
            // which LoadReportTemplate writes the dates and selection into.
            LoadReportTemplate(configPath);
        }

        /// <summary>
        /// 初始化报表
        /// </summary>
        private void Init()
        {
            // Builds the wizard page from the point class dictionary, sizes the window to 600 by
            // 710, shows the save-as button and the time span selector, and hooks the Closed
            // handler.
            m_Control = new DeviceRunningTrendReportControl(m_DevicePointType);
            m_Control.WizardContentTitle = MultiLanguageHelper.GetMultiLanguage("PEMReportMainMenu.DeviceRunningTrendReportTitle");
            this.AddContentControl(m_Control);
            this.FinishButtonText = WelneTro.Utility.MultiLanguage.Services.Text.GetText("Common.Search");
            m_treeData = SyvoRo.Data.ServerManager.GlobalServerManager.TreeData;
            this.Width = 600;
            this.Height = 710;
            this.IsShowSaveAsButton = true;
            this.IsShowQuickSearchButton = false;
            this.IsSelectTimeSpan = true;  //是否选择时间跨度
            this.Closed += AlarmSearch_Closed;

        }

        /// <summary>
        /// 添加设备点类型
        /// </summary>
        /// <param name="machineCode"></param>
        private void LoadDevicePointClass(string machineCode)
        {
            // Merges one server's point classes into m_DevicePointType, keyed by class id; a null
            // or empty list adds only the -1 placeholder.
            List<UiDevicePointClass> deviceClasses = DevicePointClassUtility.Singleton.GetDevicePointClassList(machineCode);  //添加设备点类型
            // The placeholder is a FLOAT point class object with id -1 and the name 所有类型, listed
            // next to the real classes.
            UiDevicePointClass defaultDPClass = (UiDevicePointClass)UiNameObject.CreateObject(UiClassID.DevicePointFLOAT);
            defaultDPClass.Id = -1;
            defaultDPClass.FullName = "所有类型";
            // The placeholder is added once, for the first server; later servers keep it.
            if (!m_DevicePointType.ContainsKey(-1))
            {
                m_DevicePointType.Add(-1, defaultDPClass);
            }
            if (deviceClasses != null && deviceClasses.Count > 0)
            {

                foreach (UiDevicePointClass dpClass in deviceClasses)
                {
                    // The first server to supply an id wins: if servers A and B both report class
                    // id 5, A's object stays.
                    if (!m_DevicePointType.ContainsKey(dpClass.Id))
                    {
                        m_DevicePointType.Add(dpClass.Id, dpClass);
                    }
                }
            }
        }

        /// <summary>
        /// 释放内存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AlarmSearch_Closed(object sender, EventArgs e)
        {
            // Runs a full garbage collection through the application dispatcher once the window
            // has closed.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                System.GC.Collect();
            }));
        }

        /// <summary>
        /// 获取所有设备ID
        /// </summary>
        /// <param name="dataNodeList"></param>
        /// <returns></returns>
        private string GetAllSelectDeviceId(List<UiTreeDataNode> dataNodeList)
        {
            // The hash set drops repeated ids, so nodes with ids 4, 4 and 9 yield the two ids 4
            // and 9 joined by one comma; an empty list yields an empty string.
            HashSet<int> temp = new HashSet<int>();
            string strAllDeviceIds = string.Empty;
            foreach (UiTreeDataNode node in dataNodeList)
            {
                if (!temp.Contains(node.ObjectInfo.Id))
                {
                    temp.Add(node.ObjectInfo.Id);
                }
            }
            foreach (int id in temp)
            {
                // A comma goes before every id except the first.
                if (!string.IsNullOrEmpty(strAllDeviceIds))
                {
                    strAllDeviceIds += ",";
                }
                strAllDeviceIds += id;
            }
            return strAllDeviceIds;
        }

        /// <summary>
        /// Joins the keys of the selected point dictionary into a comma list such as 12,15; null or
        /// empty input gives an empty string. GenerateSQL matches these keys against nIndex.
        /// </summary>
        private string GetAllSelectDevicePoints(Dictionary<int, UiDevicePoint> devicePoints)
        {
            StringBuilder temp = new StringBuilder();
            if (devicePoints != null && devicePoints.Count > 0)
            {
                foreach (KeyValuePair<int, UiDevicePoint> uiDevicePoint in devicePoints)
                {
                    if (temp.Length > 0)
                    {
                        temp.Append(",");
                    }
                    temp.Append(uiDevicePoint.Key.ToString());
                }
            }
            return temp.ToString();
        }

        /// <summary>
        /// 新建数据集
        /// </summary>
        /// <returns></returns>
        protected override DataSet MakeDataSet()
        {
            // Counters and the data set are rebuilt on every call, so no columns or rows from an
            // earlier search remain.
            m_AlarmAmount = 0;
            m_UnConfirmedAlarmAmount = 0;
            m_ConfirmedAlarmAmount = 0;
            m_UnEndedAlarmAmount = 0;
            m_EndedAlarmAmount = 0;
            m_dsReport = new DataSet();
            DataTable AlarmInfoTable = new DataTable();
            AlarmInfoTable.TableName = "AlarmInfo"; // "报警明细";
            m_dsReport.Tables.Add(AlarmInfoTable);

            m_dsReport.DataSetName = "AlarmInfo";
            m_ColumnsNameList = new List<string>();

            // The first eight columns mirror, in order, the eight columns GenerateSQL selects,
            // because AnalysisData copies source values into them by position. Columns added by
            // name alone are string typed.
            AlarmInfoTable.Columns.Add("AreaID");
            m_ColumnsNameList.Add("AreaID");

            AlarmInfoTable.Columns.Add("AreaDesc");
            m_ColumnsNameList.Add("AreaDesc");

            AlarmInfoTable.Columns.Add("AreaSort");
            m_ColumnsNameList.Add("AreaSort");

            AlarmInfoTable.Columns.Add("nDeviceID");
            m_ColumnsNameList.Add("nDeviceID");

            AlarmInfoTable.Columns.Add("nIndex");
            m_ColumnsNameList.Add("nIndex");

            AlarmInfoTable.Columns.Add("value");
            m_ColumnsNameList.Add("value");

            AlarmInfoTable.Columns.Add("date");
            // Only the date column gets a localized header; the other fixed columns use their own
            // column name as the header.
            m_ColumnsNameList.Add(MultiLanguageHelper.GetMultiLanguage("DevicePointClassFilterDialog.UpdateTime",this));

            AlarmInfoTable.Columns.Add("nIndexName");
            m_ColumnsNameList.Add("nIndexName");

            // One value column is added per selected device node and selected point. With devices
            // 8 and 9 and point indexes 3 and 4, the table gains p8_3, p8_4, p9_3 and p9_4, each
            // headed DeviceName-PointName.
            Dictionary<int, UiDevicePoint> devicePointIndexs = m_Control.GetSelectedDevicePoints();
            Dictionary<UiTreeServerDataNode, List<UiTreeDataNode>> selectedNodes = m_Control.GetSelectNodes(false);
            // Without selected points or nodes, only the eight fixed columns exist and
            // m_devicePointCount keeps its previous value.
            if (devicePointIndexs != null && selectedNodes != null)
            {

                foreach (KeyValuePair<UiTreeServerDataNode, List<UiTreeDataNode>> serverDataNode in selectedNodes)
                {
                    foreach (var treeDataNode in serverDataNode.Value)
                    {

                        foreach (KeyValuePair<int, UiDevicePoint> devicePointIndex in devicePointIndexs)
                        {
                            // One value column per selected device and point pair; a duplicate
                            // pair reuses the column already added, because column names must be unique.
                            string valueColumnName = string.Format("p{0}_{1}", treeDataNode.ObjectInfo.Id, devicePointIndex.Value.Index);
                            if (!AlarmInfoTable.Columns.Contains(valueColumnName))
                            {
                                AlarmInfoTable.Columns.Add(valueColumnName);
                                m_ColumnsNameList.Add(string.Format("{0}-{1}", treeDataNode.ObjectInfo.FullName, devicePointIndex.Value.FullName));
                            }
                        }
                    }
                }
                // Stores the number of selected points, which PrepareData uses as the count of
                // trailing columns it rounds.
                m_devicePointCount = devicePointIndexs.Count;
            }
            return m_dsReport;
        }

        /// <summary>
        /// Set by MakeDataSet; stays zero until a data set with a point selection has been built.
        /// </summary>
        int m_devicePointCount = 0;

        /// <summary>
        /// 分析数据
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="communication"></param>
        /// <returns></returns>
        protected override DataTable AnalysisData(DataTable dataTable, UiServerTcpCommunication communication)
        {
            // Merges one server's query result into the AlarmInfo table, keyed by area and
            // formatted timestamp, so simultaneous readings of different devices or points in one
            // area share a row.
            int pointIndex = 0;
            int deviceID;
            int areaId;
            DateTime dt;
            string strDate;
            double valueDouble;
            DateTime startTime = m_Control.BeginDate;
            // Within a single day the time of day alone keys the rows, such as 08:15:00. Across
            // days the full date is kept, so 08:15:00 on two dates stays on two rows.
            bool isCrossDay = startTime.Date != m_Control.EndDate.Date;
            string strKeyFormat;  //格式
            if (isCrossDay)
            {
                strKeyFormat = "yyyy-MM-dd HH:mm:ss";
            }
            else
            {
                strKeyFormat = "HH:mm:ss";
            }
            Dictionary<int, UiDevicePoint> selectedDevicePoints = m_Control.GetSelectedDevicePoints();
            foreach (DataRow dr in dataTable.Rows)
            {
                // NewRow gives a detached row with every AlarmInfo column, so all p columns start
                // as DBNull.
                DataRow row = m_dsReport.Tables["AlarmInfo"].NewRow();
                // Copies by column position, so the source columns must match the first AlarmInfo
                // columns in order; GenerateSQL's select list keeps that order.
                for (int j = 0; j < dataTable.Columns.Count; j++)
                {
                    row[j] = dr[j];
                }
                // Rows whose device has no Area ancestor, or whose device id does not parse, share
                // area key -1.
                areaId = -1;
                if (Int32.TryParse(row["nDeviceID"].ToString(), out deviceID))
                {
                    UiTreeDataNode areaNode = GetAreaNode(communication, deviceID);
                    if (areaNode != null)
                    {
                        row["AreaID"] = areaNode.ObjectInfo.Id;
                        row["AreaDesc"] = areaNode.FullPath;
                        // AreaDesc gets the area's full tree path, and AreaSort gets a
                        // level_position key from GetSortKey.
                        row["AreaSort"] = GetSortKey(areaNode);
                        areaId = areaNode.ObjectInfo.Id;
                    }

                }
                strDate = "";
                // An unparsable date leaves the key empty, so all such rows within one area
                // collapse into one row.
                if (DateTime.TryParse(row["date"].ToString(), out dt))
                {
                    strDate = dt.ToString(strKeyFormat);
                }
                // The point name is filled only for indexes present in the selected point
                // dictionary. The label is DeviceName-PointName when the device node is found on
                // this server; otherwise it is the point name alone.
                if (selectedDevicePoints != null && Int32.TryParse(row["nIndex"].ToString(), out pointIndex) && selectedDevicePoints.ContainsKey(pointIndex))
                {
                    UiTreeDataNode deviceNode = SyvoRo.Data.ServerManager.GlobalServerManager.TreeData.GetDeviceNode(communication.TopLevelServerNodeID, deviceID);
                    if (deviceNode != null)
                    {
                        row["nIndexName"] = string.Format("{0}-{1}", deviceNode.ObjectInfo.FullName, selectedDevicePoints[pointIndex].FullName);
                    }
                    else
                    {
                        row["nIndexName"] = selectedDevicePoints[pointIndex].FullName;
                    }
                }
                Dictionary<string, DataRow> tempRows;
                // The first row seen for an area and timestamp is added to the table and becomes
                // the target. Later rows with the same key are never added and only lend their
                // value.
                if (!rowDic.ContainsKey(areaId))
                {
                    rowDic.Add(areaId, new Dictionary<string, DataRow>());
                }
                tempRows = rowDic[areaId];
                if (!tempRows.ContainsKey(strDate))
                {
                    tempRows.Add(strDate, row);
                    m_dsReport.Tables["AlarmInfo"].Rows.Add(row);
                }
                DataRow currRow = tempRows[strDate];
                // Device 8, point 3 and value 12.347 at 08:15:00 in area 2 write 12.35 into column
                // p8_3 of the row keyed (2, 08:15:00). A non-numeric value leaves that row's cells
                // untouched.
                if (Double.TryParse(row["value"].ToString(), out valueDouble))
                {
                    currRow["date"] = strDate;
                    currRow[string.Format("p{0}_{1}", deviceID, pointIndex)] = Math.Round(valueDouble, 2);
                }
                m_AlarmAmount++;
            }
            // Tables[0] is the AlarmInfo table, the only table MakeDataSet adds.
            return m_dsReport.Tables[0];
        }

        /// <summary>
        /// Maps area id to timestamp key to the row that collects that moment's values;
        /// GenerateSqlRequest clears it before each search.
        /// </summary>
        Dictionary<int, Dictionary<string, DataRow>> rowDic = new Dictionary<int, Dictionary<string, DataRow>>();


        /// <summary>
        /// 获取设备节点上层的区域节点
        /// </summary>
        /// <param name="deviceID"></param>
        /// <returns></returns>
        private UiTreeDataNode GetAreaNode(UiServerTcpCommunication communication, int deviceID)
        {
            // Starts at the device node in this server's tree and climbs parents. It returns the
            // first node whose class derives from Area, checking the device itself first. It
            // returns null when the device is not found or no ancestor is an area.
            UiTreeDataNode areaNode = null;
            //Logic端树状结构查找一个设备上面第一个Area所相关的设备点
            UiTreeDataNode node = SyvoRo.Data.ServerManager.GlobalServerManager.TreeData.GetDeviceNode(communication.TopLevelServerNodeID, deviceID);
            while (node != null)
            {
                if (UiNameObject.IsDerivedFrom(node.ObjectInfo.ObjectClassId, UiClassID.Area))
                {
                    areaNode = node;
                    break;
                }
                node = node.ParentNode;
            }
            return areaNode;
        }

        /// <summary>
        /// 获取排序关键词
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private string GetSortKey(UiTreeDataNode node)
        {
            // The key is the node's tree level, an underscore and the number of siblings before
            // it. A level 2 node with two earlier siblings gives 2_2; a null node gives an empty
            // string.
            string sortKey = "";
            if (node != null)
            {
                sortKey += string.Format("{0}", node.Level);
                int sort = 0;
                while (node.PrevNode != null)
                {
                    sort += 1;
                    node = node.PrevNode;
                }
                sortKey += string.Format("_{0}", sort);
            }
            return sortKey;
        }

        /// <summary>
        /// 生成数据库查询请求
        /// </summary>
        /// <returns></returns>
        protected override Dictionary<UiServerTcpCommunication, string> GenerateSqlRequest()
        {
            // Clearing rowDic here keeps AnalysisData from merging new rows into rows from the
            // previous search.
            rowDic.Clear();
            return FillCommunicatorsDic();
        }

        /// <summary>
        /// 填充通讯队列
        /// </summary>
        /// <returns></returns>
        private Dictionary<UiServerTcpCommunication, string> FillCommunicatorsDic()
        {
            // Validates the selection and returns one query per server communicator. It returns
            // null after showing a message when no device is selected, when more than
            // m_maxDeviceCount devices are selected, or when no point is selected.
            string currentSearchCondition = string.Empty;
            Dictionary<UiServerTcpCommunication, string> dicCommunicatorsSql = new Dictionary<UiServerTcpCommunication, string>();
            Dictionary<UiTreeServerDataNode, List<UiTreeDataNode>> selectedNodes = null;
            // The communicator list and the report rows are emptied first. DataSet.Clear removes
            // rows but keeps the columns MakeDataSet built.
            m_CommunicationList.Clear();
            if (m_dsReport != null)
            {
                m_dsReport.Clear();
            }
            selectedNodes = m_Control.GetSelectNodes(false);
            string timeStart;
            string timeEnd;
            string attentionMessage;
            int nSelectDeviceCount;
            Dictionary<int, UiDevicePoint> selectedDevicePoints;
            string allSelectedDevicePoint;
            string unionClass;
            UiServerTcpCommunication uiServerTcpCommunication;
            string allSelectDevice;
            string machineCode;
            DateTime beginTime = m_Control.BeginDate;
            // Both bounds become yyyy-MM-dd HH:mm:ss text, which GenerateSQL places inside quotes
            // in the between clause.
            timeStart = beginTime.ToString("yyyy-MM-dd HH:mm:ss");
            timeEnd = m_Control.EndDate.ToString("yyyy-MM-dd HH:mm:ss");
            if (selectedNodes.Count == 0)
            {
                attentionMessage = WelneTro.Utility.MultiLanguage.Services.Text.GetText("DevicePointClassFilterDialog.NoChooiceDevice", this);
                UiMessageBox.ShowDialog(attentionMessage, null);
                return null;
            }
            nSelectDeviceCount = 0;
            foreach (KeyValuePair<UiTreeServerDataNode, List<UiTreeDataNode>> node in selectedNodes)
            {
                // Counts node entries per server, so a device listed under two server nodes counts
                // twice; 60 and 50 selected nodes give 110, which exceeds the limit of 100.
                nSelectDeviceCount += node.Value.Count;
            }
            if (nSelectDeviceCount > m_maxDeviceCount)
            {
                UiMessageBox.ShowDialog(string.Format("选择设备最多不能超过{0}个", m_maxDeviceCount), null);
                return null;
            }
            selectedDevicePoints = m_Control.GetSelectedDevicePoints();
            if (selectedDevicePoints == null || selectedDevicePoints.Count == 0)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("DevicePointClassFilterDialog.NotSetDevicePintType", this), null);
                return null;
            }
            allSelectedDevicePoint = GetAllSelectDevicePoints(selectedDevicePoints);
            unionClass = "";
            // Several server nodes can resolve to one communicator. For a repeated one, the
            // gathered device ids are extended and the earlier query is replaced: consecutive
            // nodes with devices 3,5 and then 7 end with one query for 3,5,7.
            foreach (KeyValuePair<UiTreeServerDataNode, List<UiTreeDataNode>> serverNode in selectedNodes)
            {
                uiServerTcpCommunication = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(serverNode.Key);
                allSelectDevice = GetAllSelectDeviceId(serverNode.Value);
                machineCode = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(serverNode.Key).RemoteStringMachineCode;
                // A communicator seen for the first time is recorded and starts a fresh device
                // list.
                if (!dicCommunicatorsSql.ContainsKey(uiServerTcpCommunication))
                {
                    m_CommunicationList.Add(uiServerTcpCommunication);
                    currentSearchCondition = allSelectDevice;
                }
                else
                {
                    if (!string.IsNullOrEmpty(currentSearchCondition))
                    {
                        if (allSelectDevice.Length > 0)
                        {
                            currentSearchCondition += "," + allSelectDevice;
                        }
                    }
                    else
                    {
                        currentSearchCondition = allSelectDevice;
                    }
                    // The old query is removed so that the Add below, carrying the extended list,
                    // does not throw on a duplicate key.
                    dicCommunicatorsSql.Remove(uiServerTcpCommunication);
                }
                // The record limit comes from the server node being processed, so for a shared
                // communicator the last node's limit is the one kept.
                string currentSql = BuilderSQL(currentSearchCondition, machineCode, serverNode.Key.UiServer.RecordMaxCount, allSelectedDevicePoint, timeStart, timeEnd);
                dicCommunicatorsSql.Add(uiServerTcpCommunication, currentSql);
            }
            return dicCommunicatorsSql;
        }

        /// <summary>
        /// 构造SQL
        /// </summary>
        /// <param name="searchCondition"></param>
        /// <param name="mechineCode"></param>
        /// <param name="maxRecordCount"></param>
        /// <param name="selectedDevicePoints"></param>
        /// <param name="beginTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        private string BuilderSQL(string searchCondition, string mechineCode, int maxRecordCount, string selectedDevicePoints, string beginTime, string endTime)
        {
            // With no per machine code filter, the query is always built. With a filter, it is
            // built only when one of the filter's keys equals this machine code; otherwise an
            // empty string is returned.
            string builderSql = string.Empty;
            bool bflag = false;
            if (m_selectedCustomAlarmClass == null)
            {
                bflag = true;
            }
            else if (m_selectedCustomAlarmClass.Count == 0)
            {
                bflag = true;
            }
            else
            {
                foreach (KeyValuePair<string, List<int>> customAlarmClass in m_selectedCustomAlarmClass)
                {
                    if (customAlarmClass.Key == mechineCode)
                    {
                        builderSql = GenerateSQL(beginTime, endTime, maxRecordCount, searchCondition, selectedDevicePoints);
                        break;
                    }
                }
            }
            if (bflag)
            {
                builderSql = GenerateSQL(beginTime, endTime, maxRecordCount, searchCondition, selectedDevicePoints);
            }
            return builderSql;
        }

        /// <summary>
        /// The blank AreaID, AreaDesc, AreaSort and nIndexName columns are filled later by
        /// AnalysisData, so the result lines up position by position with AlarmInfo. Device ids
        /// filter the inner query and point indexes the outer one; rows come oldest first, capped
        /// at recordMaxCount.
        /// </summary>
        private string GenerateSQL(string beginTime, string endTime, int recordMaxCount, string selectedDeviceIds, string selectedPointIndexs)
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append(string.Format("select top {0} '' as AreaID,'' as AreaDesc,'' as AreaSort,nDeviceID,nIndex,[value],[date],'' as nIndexName from ( select * from PointValue where [date] between '{1}' and '{2}' and [nDeviceID] in ({3}) ) P where P.nIndex in ({4}) order by p.date asc", recordMaxCount, beginTime, endTime, selectedDeviceIds, selectedPointIndexs));
            return sbSql.ToString();
        }

        /// <summary>
        /// 在显示报表之前准备数据
        /// </summary>
        private void PrepareData()
        {
            // ShowReport calls this before creating the viewer; without the control it does
            // nothing.
            if (m_Control == null)
            {
                return;
            }
            Dictionary<int, UiDevicePoint> selectedDevicePoints = m_Control.GetSelectedDevicePoints();
            //deviceId, pointIndexs
            Dictionary<int, List<int>> pointsInDevice = new Dictionary<int, List<int>>();
            if (selectedDevicePoints != null && selectedDevicePoints.Count > 0)
            {
                foreach (KeyValuePair<int, UiDevicePoint> point in selectedDevicePoints)
                {
                    if (point.Value != null)
                    {
                        if (!pointsInDevice.ContainsKey(point.Value.ParentDeviceID))
                        {
                            pointsInDevice.Add(point.Value.ParentDeviceID, new List<int>());
                        }
                        List<int> ps = pointsInDevice[point.Value.ParentDeviceID];
                        ps.Add(point.Value.Index);
                    }
                }
            }

            if (m_CommunicationList == null || m_CommunicationList.Count > 0)
            {
                int deviceId;
                int pointIndex;
                double valueD;

                DateTime startTime = m_Control.BeginDate;
                bool isCrossDay = startTime.Date != m_Control.EndDate.Date;

                foreach (DataRow row in m_dsReport.Tables[0].Rows)
                {
                    deviceId = 0;
                    pointIndex = 0;
                    if (row["value"] != DBNull.Value && double.TryParse(row["value"].ToString(), out valueD))
                    {
                        int.TryParse(row["nDeviceID"].ToString(), out deviceId);
                        int.TryParse(row["nIndex"].ToString(), out pointIndex);
                    }

                    // Walks backwards over the last m_devicePointCount columns. With 11 columns
                    // and 3 points it visits columns 10, 9 and 8, rounding each parseable value to
                    // two places as a decimal and skipping empty cells.
                    for (int j = m_dsReport.Tables[0].Columns.Count - 1; j >= m_dsReport.Tables[0].Columns.Count - m_devicePointCount; j--)
                    {
                        if (row[j] != DBNull.Value && double.TryParse(row[j].ToString(), out valueD))
                        {
                            row[j] = Convert.ToDecimal(Math.Round(valueD, 2));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 显示报表
        /// </summary>
        /// <param name="dataSet"></param>
        protected override void ShowReport(DataSet dataSet, out BasePopupDialog basePopupDialog)
        {
            // PrepareData runs first so the viewer gets the rounded values. The viewer receives
            // the table, the header list built alongside its columns, and the chart types chosen
            // in the control.
            PrepareData();
            DeviceRunningTrendReportViewer us = new DeviceRunningTrendReportViewer(m_dsReport, m_ColumnsNameList, m_Control.ListChartTypes);
            us.Header = WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("PEMReportMainMenu.DeviceRunningTrendReportTitle");
            // Failures while copying the time range or the row count are ignored, and the viewer
            // is still shown.
            try
            {
                us.StartTime = m_Control.BeginDate;
                us.EndTime = m_Control.EndDate;
                us.AlarmAmount = m_AlarmAmount;
            }
            catch { }
            us.ShowDialog(null, false, true);
            base.ShowReport(dataSet, out basePopupDialog);
        }

        /// <summary>
        /// Asks the alarm data singleton to load all alarm classes.
        /// </summary>
        public override void ConditionDealWithDataMethod()
        {
            AlarmDataUtility.Singleton.GetAllAlarmClassLater();
        }
        #region 保存模版
        /// <summary>
        /// 另存报表模板
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        protected override bool SaveAs(string filePath)
        {
            try
            {
                // Writes a DevicePointClassFilterDialog root holding one Server element per
                // server, with a MachineCode attribute and DataNode ClassId and ObjectId children.
                // DpType and DevicePoints follow, in the layout LoadReportTemplate reads back.
                bool bsave = false;
                XDocument xmlDoc = new XDocument();
                xmlDoc.Declaration = new XDeclaration("1.0", "utf-8", "yes");
                XElement dataNode = new XElement("DevicePointClassFilterDialog");
                xmlDoc.Add(dataNode);
                // Passes true to GetSelectNodes, while the search paths pass false.
                Dictionary<UiTreeServerDataNode, List<UiTreeDataNode>> selectNodes = m_Control.GetSelectNodes(true);
                // Returning false with m_msgErrorTips set lets SaveReportFaileReason report why
                // the save failed.
                if (selectNodes.Count == 0)
                {
                    //未选择设备
                    m_msgErrorTips = MultiLanguageHelper.GetMultiLanguage("DevicePointClassFilterDialog.NoChooiceDevice", this);
                    return false;
                }
                foreach (UiTreeServerDataNode serverNode in selectNodes.Keys)
                {
                    // Each server is identified in the file by its main communicator's machine
                    // code, which LoadReportTemplate uses to find it again.
                    string machineCode = WelneTro.Tree.UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>((UiTreeDataNode)serverNode).RemoteStringMachineCode;
                    XElement serverNodeElem = new XElement("Server");
                    serverNodeElem.SetAttributeValue("MachineCode", machineCode);
                    foreach (UiTreeDataNode node in selectNodes[serverNode])
                    {
                        XElement dataNodeElem = new XElement("DataNode");
                        dataNodeElem.SetAttributeValue("ClassId", ((int)node.ObjectInfo.ObjectClassId).ToString());
                        dataNodeElem.SetAttributeValue("ObjectId", node.ObjectInfo.Id.ToString());
                        serverNodeElem.Add(dataNodeElem);
                    }
                    dataNode.Add(serverNodeElem);
                }

                XElement devicePointType = new XElement("DpType");
                // Saved as text and parsed back as an int on load; text that does not parse loads
                // as 0.
                devicePointType.Value = m_Control.GetSelectedDevicePointClass().ToString();
                dataNode.Add(devicePointType);
                //保存设备点
                Dictionary<int, UiDevicePoint> selecteddPoints = m_Control.GetSelectedDevicePoints();
                if (selecteddPoints == null || selecteddPoints.Count <= 0)
                {
                    //未选择设备点
                    m_msgErrorTips = "请选择设备点！";
                    return false;
                }
                XElement pointNode = new XElement("DevicePoints");
                dataNode.Add(pointNode);
                foreach (var item in selecteddPoints)
                {
                    XElement nodeElement = new XElement("DevicePoint");
                    nodeElement.SetAttributeValue("id", item.Value.Id);
                    nodeElement.SetAttributeValue("classid", (int)item.Value.ObjectClassId);
                    nodeElement.SetAttributeValue("name", item.Value.FullName);
                    // index holds the dictionary key, the only value LoadReportTemplate restores;
                    // id, classid and name are written as well.
                    nodeElement.SetAttributeValue("index", item.Key);
                    pointNode.Add(nodeElement);
                }
                bsave = true;
                if (bsave)
                {
                    // An existing file is opened and truncated to zero length before writing, so a
                    // shorter document leaves no trailing bytes from the old one.
                    if (File.Exists(filePath))
                    {
                        using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite))
                        {
                            fs.SetLength(0);
                            xmlDoc.Save(fs);
                        }
                    }
                    else
                    {
                        xmlDoc.Save(filePath);
                    }
                    return true;
                }

            }
            catch { }
            // Any exception ends here with false and leaves m_msgErrorTips as it was.
            return false;
        }
        #endregion
        /// <summary>
        /// Returns the message set by the last failed SaveAs check; it stays empty until one has
        /// failed.
        /// </summary>
        protected override string SaveReportFaileReason()
        {
            return m_msgErrorTips;
        }
        #region 加载报表模版
        /// <summary>
        /// 加载报表模版
        /// </summary>
        /// <param name="filePath"></param>
        public override void LoadReportTemplate(string filePath)
        {
            // Dates are copied into the control first, and only when StartTime is later than 1
            // January 1900, so DateTime.MinValue leaves the control's dates alone.
            m_IsLoadTemplate = true;
            if (this.StartTime > new DateTime(1900, 1, 1))
            {
                m_Control.dtBeginDate.EditingDateTime = this.StartTime;
                m_Control.dtEndDate.EditingDateTime = this.EndTime;
            }
            // A missing file loads nothing further; the dates above still apply.
            if (File.Exists(filePath))
            {
                try
                {

                    XmlDocument template = new XmlDocument();
                    // With no resolver, external DTDs and entities referenced by the template are
                    // not fetched.
                    template.XmlResolver = null;
                    template.Load(filePath);
                    Dictionary<UiTreeServerDataNode, List<UiTreeDataNode>> selectedNodes = new Dictionary<UiTreeServerDataNode, List<UiTreeDataNode>>();
                    XmlNodeList serverList = template.SelectNodes("/DevicePointClassFilterDialog/Server");
                    if (serverList != null && serverList.Count > 0)
                    {
                        foreach (XmlNode serverNode in serverList)
                        {
                            // Servers are found by machine code. An unknown code, or a second
                            // element for a server already read, is skipped along with all its
                            // DataNode children.
                            string machineCode = serverNode.Attributes["MachineCode"].Value.Trim();
                            UiTreeServerDataNode server = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetServerNodeByMachineCode(machineCode);
                            if (server != null && !selectedNodes.ContainsKey(server))
                            {
                                selectedNodes.Add(server, new List<UiTreeDataNode>());
                                foreach (XmlNode node in serverNode.ChildNodes)
                                {
                                    if (node.Name == "DataNode")
                                    {
                                        UiClassID objectClassId = (UiClassID)Convert.ToInt32(node.Attributes["ClassId"].Value.Trim());
                                        int objectId = Convert.ToInt32(node.Attributes["ObjectId"].Value.Trim());
                                        // Each DataNode is looked up by class and object id in
                                        // that server's tree; ids no longer present are dropped.
                                        UiTreeDataNode treeDataNode = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetNode(server.TopLevelServerNodeID, objectClassId, objectId);

                                        if (treeDataNode != null)
                                        {
                                            selectedNodes[server].Add(treeDataNode);
                                        }
                                    }
                                }

                            }
                        }
                    }
                    //加载选中的设备点类型
                    XmlNode dpTypeNode = template.SelectSingleNode("/DevicePointClassFilterDialog/DpType");
                    int dptype = 0;
                    if (dpTypeNode != null)
                    {
                        // A missing or unparsable DpType leaves 0.
                        Int32.TryParse(dpTypeNode.InnerText, out dptype);
                    }
                    //加载设备点
                    XmlNodeList pointList = template.SelectNodes("/DevicePointClassFilterDialog/DevicePoints/DevicePoint");
                    HashSet<int> points = new HashSet<int>();

                    if (pointList != null && pointList.Count > 0)
                    {
                        // Only the index attribute ends up in the preset set, and duplicates
                        // collapse, so indexes 3, 3 and 7 give {3, 7}. A missing or non-numeric
                        // attribute throws, which skips all three presets below.
                        foreach (XmlNode point in pointList)
                        {
                            int id = Convert.ToInt32(point.Attributes["id"].Value);
                            int classId = Convert.ToInt32(point.Attributes["classid"].Value);
                            int pointIndex = Convert.ToInt32(point.Attributes["index"].Value);
                            UiDevicePoint newdp = (UiDevicePoint)UiNameObject.CreateObject((UiClassID)classId);
                            newdp.Id = id;
                            newdp.FullName = point.Attributes["name"].Value;
                            newdp.Index = pointIndex;
                            if (!points.Contains(pointIndex))
                            {
                                points.Add(pointIndex);
                            }
                        }
                    }

                    // Presets are applied only after the whole file has parsed: devices first,
                    // then the point class, then the points.
                    PresetSelectedNodes(selectedNodes);
                    PresetDevicePointType(dptype);
                    PresetDevicePoint(points);
                    }
                catch(Exception ex) 
                {
                    // Errors are only written out through TestHelper, and the control keeps
                    // whatever selection it had.
                    TestHelper.OutputMsg(ex.Message, true);
                }
            }
        }

        /// <summary>
        /// 设置选择的设备/区域
        /// </summary>
        /// <param name="selectedNodes"></param>
        private void PresetSelectedNodes(Dictionary<UiTreeServerDataNode, List<UiTreeDataNode>> selectedNodes)
        {
            // Groups node identities by each server node's TopLevelServerNodeID and hands the map
            // to the selector as its preselection, with auto-expansion on. Server nodes sharing an
            // id add into one list.
            Dictionary<int, IEnumerable<UiObjectIdentity>> identityByMachineCode = new Dictionary<int, IEnumerable<UiObjectIdentity>>();

            if (selectedNodes != null)
            {
                foreach (KeyValuePair<UiTreeServerDataNode, List<UiTreeDataNode>> nodeInfo in selectedNodes)
                {
                    List<UiObjectIdentity> identity;
                    // Stored values are always the List instances created below, so the cast back
                    // from IEnumerable succeeds.
                    if (identityByMachineCode.ContainsKey(nodeInfo.Key.TopLevelServerNodeID))
                        identity = identityByMachineCode[nodeInfo.Key.TopLevelServerNodeID] as List<UiObjectIdentity>;
                    else
                    {
                        identity = new List<UiObjectIdentity>();
                        identityByMachineCode.Add(nodeInfo.Key.TopLevelServerNodeID, identity);
                    }
                    foreach (UiTreeDataNode item in nodeInfo.Value)
                    {
                        identity.Add(new UiObjectIdentity()
                            {
                                ClassId = item.ObjectInfo.ObjectClassId,
                                Id = item.ObjectInfo.Id
                            });
                    }
                }
            }
            m_Control.Selector.IsAutoExpandable = true;
            // Assigned even when selectedNodes is null, in which case the selector receives an
            // empty map.
            this.m_Control.Selector.PreselectedNameObject = identityByMachineCode;
        }

        /// <summary>
        /// 设置设备点类型
        /// </summary>
        /// <param name="devicePointType"></param>
        private void PresetDevicePointType(int devicePointType)
        {
            // Passes the class id read from the template, which is 0 when the template had none.
            m_Control.SetSelectedDevicePointClass(devicePointType);
        }

        /// <summary>
        /// 设置设备点
        /// </summary>
        /// <param name="devicePoints"></param>
        private void PresetDevicePoint(HashSet<int> devicePoints)
        {
            // The control receives point indexes only, the dictionary keys that SaveAs wrote.
            m_Control.SetSelectedDevicePoints(devicePoints);
        }
        #endregion
    }
}
