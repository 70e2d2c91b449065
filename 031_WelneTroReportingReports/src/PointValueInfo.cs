/*
 * Builds a report of stored point values for one device over a time span and can save and reload
 * its query as an XML template. There are two modes. When no template is loaded, the embedded
 * control supplies the SQL, the dates, the selected points and the decimal places. After
 * LoadReportTemplate has filled m_currentSelectedTreeNode, the point map and the precision map,
 * GenrateSQLDic builds the query itself from the base StartTime and EndTime. AnalysisData formats
 * the fetched rows into the table that MakeDataSet created, and SaveAs writes the XML layout that
 * LoadReportTemplate reads back.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelneTro.UiMessage;
using VCom.Windows;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Data;
using Stimulsoft.Report.Dictionary;
using WelneTro.Reporting;
using WelneTro.Utility.MultiLanguage;
using WelneTro.UiObject;
using SyvoRo.Data;
using WelneTro.Tree;
using System.Xml;
namespace WelneTro.Reporting.Reports
{
    public class PointValueInfo : BaseReportWindow
    {
        PointValueInfoCtrl m_PointValueInfoCtrl = null;
        DataSet m_dsInfo = null;
        /// <summary>
        /// Device node restored from a template; a non-null value switches GenerateSqlRequest and
        /// MakeDataSet from the control's own query to the template query.
        /// </summary>
        UiTreeDataNode m_currentSelectedTreeNode = null;
        /// <summary>
        /// 查询条件的设备点集
        /// </summary>
        Dictionary<int, DevicePointTempEntity> m_currentDicDevicePointTemp = null;

        string m_pointName = string.Empty;
        string m_pointType = string.Empty;
        /// <summary>
        /// Point map that AnalysisData reads, keyed by point index; GenerateSqlRequest copies it
        /// from the control or from the template map.
        /// </summary>
        Dictionary<int, DevicePointTempEntity> m_dicDevicePointTemp = null;

        /// <summary>
        /// 起始时间
        /// </summary>
        string m_beginTime;

        /// <summary>
        /// 结束时间
        /// </summary>
        string m_endTime;

        /// <summary>
        /// 点小数位
        /// </summary>
        Dictionary<long, int> m_dicDevicePointDegree;

        /// <summary>
        /// 设备点索引
        /// </summary>
        int m_pointIndex = 0;

        /// <summary>
        /// 报表精度
        /// </summary>
        int m_accuracy = -1;
        /// <summary>
        /// 错误的提示信息
        /// </summary>
        string m_msgErrorTips = string.Empty;
        /// <summary>
        /// 加锁对象
        /// </summary>
        object m_LockObject = new object();

        public PointValueInfo()
            : base()
        {
            // Sorting is requested on the "Date" column, which AnalysisData fills from the first
            // column of each fetched row.
            m_PointValueInfoCtrl = new PointValueInfoCtrl();
            m_PointValueInfoCtrl.ParentContainerClassName = this.GetType().ToString();
            m_PointValueInfoCtrl.OrderColumns = new List<string>() { "Date" };

            this.AddContentControl(m_PointValueInfoCtrl);


            this.Height = 695;
            this.IsSelectTimeSpan = true;
            this.IsShowSaveAsButton = true;


        }

        protected override Dictionary<UiServerTcpCommunication, string> GenerateSqlRequest()
        {
            Dictionary<UiServerTcpCommunication, string> sqlComDict = null;
            // Without a template node, the time labels come from the control's date editors and
            // the whole query comes from the control.
            if (m_currentSelectedTreeNode == null)
            {
                this.m_beginTime = m_PointValueInfoCtrl.DateFrom.EditingDateTime.ToString("yyyy-MM-dd HH:mm:ss");
                this.m_endTime = m_PointValueInfoCtrl.DateTo.EditingDateTime.ToString("yyyy-MM-dd HH:mm:ss");

                sqlComDict = m_PointValueInfoCtrl.GenrateSQLDic();
                m_dicDevicePointTemp = m_PointValueInfoCtrl.dicSelectedDevicePoint;
                return sqlComDict;
            }

            // In template mode the labels use the base time span, which is the same span BuildSQL
            // writes into the WHERE clause.
            this.m_beginTime = this.StartTime.ToString("yyyy-MM-dd HH:mm:ss");
            this.m_endTime = this.EndTime.ToString("yyyy-MM-dd HH:mm:ss");

            m_dicDevicePointTemp = m_currentDicDevicePointTemp;
            return GenrateSQLDic();
        }

        /// <summary>
        /// Builds one query for the template device, keyed by that node's main communicator, so the
        /// result has at most one entry; a missing node or communicator shows a message and returns
        /// null.
        /// </summary>
        Dictionary<UiServerTcpCommunication, string> GenrateSQLDic()
        {
            Dictionary<UiServerTcpCommunication, string> sqlComDict =
                 new Dictionary<UiServerTcpCommunication, string>();

            if (m_currentSelectedTreeNode == null)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("PointValueInfoCtrl.DeviceNodeIsNull", this));
                return null;
            }

            UiServerTcpCommunication maincommunicator = m_currentSelectedTreeNode.GetMainCommunicator<UiServerTcpCommunication>();
            if (maincommunicator == null)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("PointValueInfoCtrl.CommunicationIsNull", this));

                return null;
            }

            Dictionary<int, List<int>> dicDeviceIndex = new Dictionary<int, List<int>>();
            List<int> pointindex = new List<int>();

            string pointIndexStr = string.Empty;
            // Joins the template point indexes into a comma list, for example keys 3 and 7 give
            // "3,7".
            foreach (int index in m_currentDicDevicePointTemp.Keys)
            {
                pointindex.Add(index);

                if (!string.IsNullOrEmpty(pointIndexStr))
                {
                    pointIndexStr += ",";
                }

                pointIndexStr += index;

            }
            dicDeviceIndex.Add(m_currentSelectedTreeNode.ObjectInfo.Id, pointindex);

            // Resetting to -1 makes BuildSQL return raw values; rounding is applied later in
            // AnalysisData from the per-point precision map.
            m_accuracy = -1;

            string newSql = BuildSQL(pointIndexStr, m_accuracy);
            if (!sqlComDict.ContainsKey(this.m_currentSelectedTreeNode.GetMainCommunicator<UiServerTcpCommunication>()))
            {
                sqlComDict.Add(this.m_currentSelectedTreeNode.GetMainCommunicator<UiServerTcpCommunication>(), newSql);
            }

            return sqlComDict;
        }

        /// <summary>
        /// Selects date, value, nDeviceID, nIndex and the device path as a constant column, in the
        /// column order that AnalysisData reads by position; rows are newest first.
        /// </summary>
        string BuildSQL(string pointIndexStr, int accuracy)
        {
            StringBuilder strSql = new StringBuilder();
            // A non-negative accuracy rounds in SQL, for example 2 gives round(value,2) converted
            // to float.
            if (accuracy >= 0)
            {
                strSql.Append("select date,Convert(float,round(value," + accuracy + ")) as value,nDeviceID,nIndex,'");
            }
            else
            {
                strSql.Append("select date,value,nDeviceID,nIndex,'");
            }
            string devicePath = this.m_currentSelectedTreeNode.NameObjectPath;
            if (devicePath != null)
            {
                // Doubling single quotes keeps a path such as O'Neil valid inside the quoted
                // string literal.
                devicePath = devicePath.Replace("'", "''");
            }
            strSql.Append(devicePath + "' as DevicePath from pointValue ");

            strSql.Append("where nDeviceID='" + m_currentSelectedTreeNode.ObjectInfo.Id + "' and nIndex in ("
                 + pointIndexStr + ") ");

            strSql.Append(" and date>='" + this.StartTime.ToString("yyyy-MM-dd HH:mm:ss") + "' and date<='" +
                this.EndTime.ToString("yyyy-MM-dd HH:mm:ss") + "' order by date desc");

            return strSql.ToString();
        }

        protected override DataSet MakeDataSet()
        {
            // A fresh table is created from the control on each call, so rows from a previous run
            // are not carried over.
            m_dsInfo = m_PointValueInfoCtrl.CreateDataTable();
            // In template mode the precision map filled by LoadReportTemplate is kept; otherwise
            // the control's map is used.
            if (m_currentSelectedTreeNode == null)
            {
                m_dicDevicePointDegree = m_PointValueInfoCtrl.DicDevicePointDegree;
            }
            return m_dsInfo;
        }

        /// <summary>
        /// Maps each fetched row into m_dsInfo by column position, so it requires MakeDataSet to
        /// have run and the column order of BuildSQL; rows are appended and the shared table is
        /// returned.
        /// </summary>
        protected override DataTable AnalysisData(DataTable dataTable, UiServerTcpCommunication communication)
        {
            foreach (DataRow row in dataTable.Rows)
            {
                DataRow dsRow = m_dsInfo.Tables[0].NewRow();
                dsRow["Date"] = row[0];

                int deviceID = Convert.ToInt32(row[2]);
                int index = Convert.ToInt32(row[3]);

                // Packs device and point into one key matching the precision map, for example
                // device 5 and index 3 give 5*2^32+3 = 21474836483.
                long deviceIndex = (Convert.ToInt64(deviceID) << 32) + index;

                int accuracy = -1;
                // On a missing key TryGetValue sets accuracy to 0, so such values are formatted
                // with no decimals; only an explicit -1 in the map keeps the raw value.
                m_dicDevicePointDegree.TryGetValue(deviceIndex, out accuracy);

                if (accuracy != -1)
                {
                    // For example accuracy 2 turns 3.14159 into the string "3.14".
                    dsRow["PointValue"] = Convert.ToDouble(row[1]).ToString("f" + accuracy);
                }
                else
                {
                    dsRow["PointValue"] = row[1];
                }

                DevicePointTempEntity entity = null;
                // The lookup uses the point index alone; when it fails, the row is still added but
                // name, class and path stay empty.
                if (m_dicDevicePointTemp.TryGetValue(index, out entity))
                {
                    dsRow["PointClass"] = entity.PointType;
                    dsRow["PointName"] = entity.DevicePointName;
                    dsRow["DevicePath"] = row[4];
                }

                m_dsInfo.Tables[0].Rows.Add(dsRow);


            }
            return m_dsInfo.Tables[0];
        }

        protected override void ShowReport(DataSet dataSet, out BasePopupDialog basePopupDialog)
        {
            // The dialog is fed m_dsInfo and the stored time strings rather than the dataSet
            // argument.
            PointValueInfoReport report =
                new PointValueInfoReport()
                {
                    ReportDataSource = m_dsInfo,
                    DateFrom = m_beginTime,
                    DateTo = m_endTime
                };
            report.ShowDialog(null, false, true);


            base.ShowReport(dataSet, out basePopupDialog);
        }

        /// <summary>
        /// Writes a PointValueInfo root with one DataNode (class id, object id, machine code) and
        /// one PointValue per selected point; a false result leaves its reason in m_msgErrorTips
        /// for SaveReportFaileReason, except when an exception is caught.
        /// </summary>
        protected override bool SaveAs(string filePath)
        {
            try
            {
                UiTreeDataNode treeNode = m_PointValueInfoCtrl.SelectDataNode;

                XDocument xdoc = new XDocument();
                xdoc.Declaration = new XDeclaration("1.0", "utf-8", "yes");

                XElement root = new XElement("PointValueInfo");
                xdoc.Add(root);

                if (treeNode == null || m_PointValueInfoCtrl.SelectedDataRow == null)
                {
                    m_msgErrorTips = MultiLanguageHelper.GetMultiLanguage("PointValueInfo.NotSelectDevice", this);
                    return false;
                }
                else
                {
                    #region 保存设备ID

                    UiServerTcpCommunication communication = treeNode.GetMainCommunicator<UiServerTcpCommunication>();
                    string strMachineCode = communication.RemoteStringMachineCode;

                    XElement deviceNode = new XElement("DataNode");
                    deviceNode.SetAttributeValue("ClassId", ((int)treeNode.ObjectInfo.ObjectClassId).ToString());
                    deviceNode.SetAttributeValue("ObjectId", treeNode.ObjectInfo.Id.ToString());
                    deviceNode.SetAttributeValue("MecineCode", strMachineCode);

                    root.Add(deviceNode);
                    #endregion

                    #region  保存设备点

                    if (m_PointValueInfoCtrl.SelectedDataRow.Count == 0)
                    {
                        m_msgErrorTips = MultiLanguageHelper.GetMultiLanguage("PointValueInfo.NotSelectDevice", this);
                        return false;
                    }

                    foreach (object dataRow in m_PointValueInfoCtrl.SelectedDataRow)
                    {
                        XElement pointNode = new XElement("PointValue");

                        DataRow dr = dataRow as DataRow;
                        string devicePointClassName = string.Empty;
                        UiDevicePointClass pointClass = null;

                        if (dr != null)
                        {
                            // The selected row holds the point index at position 0, the name at 1
                            // and the point object at 3.
                            int pIndex = Convert.ToInt32(dr.ItemArray[0]);
                            string pointName = dr.ItemArray[1].ToString();
                            UiNameObject obj = dr.ItemArray[3] as UiNameObject;

                            int accuracy = -1;
                            if (obj.ObjectClassId == UiClassID.UiAnalogPoint)
                            {
                                UiAnalogPoint point = obj as UiAnalogPoint;

                                // Only analog points carry a precision, read from Format as an
                                // integer; a non-numeric Format, or any other point class, stores
                                // -1.
                                if (!int.TryParse(point.Format, out accuracy))
                                {
                                    accuracy = -1;
                                }
                            }

                            // The type name is stored only when the control's class map knows the
                            // point's type; otherwise an empty string is saved.
                            if (m_PointValueInfoCtrl.DicDevicePointClass != null &&
                                m_PointValueInfoCtrl.DicDevicePointClass.TryGetValue(((UiDevicePoint)obj).DevicePointType, out pointClass))
                            {
                                devicePointClassName = pointClass.FullName;
                            }

                            pointNode.SetAttributeValue("PointIndex", pIndex);
                            pointNode.SetAttributeValue("PointName", pointName);
                            pointNode.SetAttributeValue("PointType", devicePointClassName);
                            pointNode.SetAttributeValue("Accuracy", accuracy);
                        }

                        root.Add(pointNode);
                    }

                    #endregion

                    if (!File.Exists(filePath))
                    {
                        xdoc.Save(filePath);
                    }
                    else
                    {
                        using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite))
                        {
                            // Truncating first means a shorter document does not leave bytes from
                            // the old file behind.
                            fs.SetLength(0L);
                            xdoc.Save(fs);
                        }
                    }

                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }

        }

        protected override string SaveReportFaileReason()
        {
            return m_msgErrorTips;
        }

        /// <summary>
        /// Restores the device and points saved by SaveAs; a missing file leaves all state
        /// unchanged, while an existing file resets both maps even if it holds no device or point
        /// nodes.
        /// </summary>
        public override void LoadReportTemplate(string filePath)
        {
            if (File.Exists(filePath))
            {
                XmlDocument xdoc = new XmlDocument();
                // With no resolver, the document loads without resolving external references.
                xdoc.XmlResolver = null;
                xdoc.Load(filePath);

                m_currentDicDevicePointTemp = new Dictionary<int, DevicePointTempEntity>();
                m_dicDevicePointDegree = new Dictionary<long, int>();

                XmlNodeList deviceNodeList = xdoc.SelectNodes("/PointValueInfo/DataNode");
                XmlNodeList pointNodeList = xdoc.SelectNodes("/PointValueInfo/PointValue");

                if (deviceNodeList != null && pointNodeList != null && deviceNodeList.Count > 0 && pointNodeList.Count > 0)
                {
                    // Only the first DataNode is used; the device is found through its server's
                    // machine code and then by class and object id under that server.
                    XmlNode deviceNode = deviceNodeList[0];

                    UiClassID classid = (UiClassID)Convert.ToInt32(deviceNode.Attributes["ClassId"].Value.Trim());
                    string mecinecode = deviceNode.Attributes["MecineCode"].Value.Trim();

                    UiTreeDataNode treeNode = ServerManager.GlobalServerManager.TreeData.GetServerNodeByMachineCode(mecinecode);
                    int objectid = Convert.ToInt32(deviceNode.Attributes["ObjectId"].Value.Trim());

                    // When no server matches the machine code, the previously selected node is
                    // kept.
                    if (treeNode != null)
                    {
                        UiTreeDataNode currentTreeNode = ServerManager.GlobalServerManager.TreeData.GetNode(treeNode.TopLevelServerNodeID, classid, objectid);

                        this.m_currentSelectedTreeNode = currentTreeNode;
                    }

                    foreach (XmlNode pointNode in pointNodeList)
                    {
                        if (pointNode.Attributes.Count > 0)
                        {
                            // These fields only hold the values of the point being read; after the
                            // loop they keep the last point's values.
                            m_pointIndex = Convert.ToInt32(pointNode.Attributes["PointIndex"].Value.Trim());
                            m_pointName = pointNode.Attributes["PointName"].Value.Trim();
                            m_pointType = pointNode.Attributes["PointType"].Value.Trim();
                            m_accuracy = Convert.ToInt32(pointNode.Attributes["Accuracy"].Value.Trim());

                            DevicePointTempEntity entity = new DevicePointTempEntity();

                            entity.DevicePointName = m_pointName;
                            entity.PointType = m_pointType;
                            entity.Index = m_pointIndex;

                            // A repeated PointIndex is skipped, so the first entry and its
                            // precision win.
                            if (!m_currentDicDevicePointTemp.ContainsKey(m_pointIndex))
                            {
                                m_currentDicDevicePointTemp.Add(m_pointIndex, entity);
                                // The key is built as in AnalysisData, so the saved Accuracy
                                // controls how that point's values are formatted.
                                m_dicDevicePointDegree[(Convert.ToInt64(objectid) << 32) + m_pointIndex] = m_accuracy;
                            }
                        }
                    }
                }
            }
        }
    }
}
