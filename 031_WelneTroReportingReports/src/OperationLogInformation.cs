/*
 * Runs an operation-log report window around an OperationLogUserControl. GenerateSqlRequest takes
 * one SQL string per server communicator from that control. MakeDataSet creates the seven-column
 * LogInfo table in m_dsTempInfo. AnalysisData appends each server's result rows to that table,
 * adding a readable class label, the server name and the user, and ShowReport opens LogInfoReport
 * on the accumulated rows. SaveAs writes the servers, log categories and search text to an XML
 * template, and LoadReportTemplate reads that layout back into the control.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using VCom.Windows;
using WelneTro.UiMessage;
using WelneTro.Tree;
using WelneTro.UiObject;
using WelneTro.Utility.MultiLanguage;

namespace WelneTro.Reporting.Reports
{
    /// <summary>
    /// 操作日志报表窗体。
    /// </summary>
    public class OperationLogInformation : BaseReportWindow
    {
        /// <summary>
        /// Options control that supplies the SQL requests, the servers, the log categories and the
        /// search text used by the overrides below.
        /// </summary>
        private OperationLogUserControl m_operationUserControl = new OperationLogUserControl();

        /// <summary>
        /// Display DataSet created by MakeDataSet. MakeDataSet must run before AnalysisData, which
        /// reads its first table.
        /// </summary>
        DataSet m_dsTempInfo;
        public OperationLogInformation()
        {
            this.m_operationUserControl.WizardContentTitle = WelneTro.Utility.MultiLanguage.Services.Text.GetText("OperationLogInformation.Title", this);
            // The result is ordered by logTime, then by row_index.
            this.m_operationUserControl.OrderColumns = new List<string>() { "logTime", "row_index" };
            this.m_operationUserControl.ParentContainerClassName = this.GetType().ToString();
            this.m_operationUserControl.WizardContentDescription = WelneTro.Utility.MultiLanguage.Services.Text.GetText("OperationLogInformation.WizardContentDescription", this);
            this.AddContentControl(this.m_operationUserControl);
            this.IsShowSaveAsButton = true;
            this.IsSelectTimeSpan = true;
            // The handler removes itself on close, so it runs at most once per window.
            this.Closed += new EventHandler(OperationLogInformation_Closed);
        }

        void OperationLogInformation_Closed(object sender, EventArgs e)
        {
            this.Closed -= new EventHandler(OperationLogInformation_Closed);
            // Invoke runs GC.Collect synchronously on the application dispatcher thread after the
            // window closes.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                GC.Collect();
            }));
        }

        ~OperationLogInformation()
        {
        }

        /// <summary>
        /// 产生SQL查询语句。
        /// </summary>
        protected override Dictionary<UiServerTcpCommunication, string> GenerateSqlRequest()
        {
            // One SQL string per server communicator; null means no log category was chosen.
            Dictionary<UiServerTcpCommunication, string> request = this.m_operationUserControl.GenrateSQLDic();
            if (request != null)
            {
                return request;
            }
            else
            {
                // On null, a message box asks the user to pick a log type, and null is returned.
                UiMessageBox.ShowDialog("请选择一种日志类型进行数据的查询！", null);
            }
            return null;
        }

        protected override DataSet MakeDataSet()
        {
            //用来显示的dataset
            DataSet ds = new DataSet();
            // Column order matters, because AnalysisData copies source values by position into the
            // leading columns.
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
            m_dsTempInfo = ds;
            return m_dsTempInfo;
        }

        protected override DataTable AnalysisData(DataTable dataTable, UiServerTcpCommunication communication)
        {
            foreach (DataRow drSource in dataTable.Rows)
            {
                DataRow drReport = m_dsTempInfo.Tables[0].NewRow();
                // With seven columns the bound is 7 - 3 = 4, so ordinals 0 to 3 (row_index,
                // logTime, StrName, Description) are copied by position. Null cells become empty
                // strings, and other values are trimmed text.
                for (int i = 0; i < m_dsTempInfo.Tables[0].Columns.Count - 3; i++) //控件可视范围内不包括"ClassId"与"serverId"数据绑定
                {
                    if (drSource[i] == DBNull.Value)
                    {
                        drReport[i] = "";
                    }
                    else
                    {
                        drReport[i] = drSource[i].ToString().Trim();
                    }
                }
                // Source column 4 holds the numeric class id; a non-numeric value makes
                // Convert.ToInt32 throw.
                int iClassId = Convert.ToInt32(drSource[4].ToString());
                // Checks run in order and the first match wins: area group, area, any class
                // derived from device, container, then a generic label.
                if (iClassId == (int)UiClassID.UiAreaGroup)
                {
                    drReport["ClassId"] = WelneTro.Utility.MultiLanguage.Services.Text.GetText("OperationLogInformation.AreaGroupOperatLog", this);
                }
                else if (iClassId == (int)UiClassID.UiArea)
                {
                    drReport["ClassId"] = WelneTro.Utility.MultiLanguage.Services.Text.GetText("OperationLogInformation.AreaOperatLog", this);
                }
                else
                {
                    if (UiNameObject.IsDerivedFrom((UiClassID)iClassId, UiClassID.UiDevice))
                    {
                        drReport["ClassId"] = WelneTro.Utility.MultiLanguage.Services.Text.GetText("OperationLogInformation.DeviceOperatLog", this);
                    }
                    else if (iClassId == (int)UiClassID.UiContainer)
                    {
                        drReport["ClassId"] = WelneTro.Utility.MultiLanguage.Services.Text.GetText("OperationLogInformation.ContainerOperatLog", this);
                    }
                    else
                    {
                        drReport["ClassId"] = WelneTro.Utility.MultiLanguage.Services.Text.GetText("OperationLogInformation.OtherOperatLog", this);
                    }
                }
                // Each row is stamped with the server name and the user of the communicator that
                // returned it.
                drReport["ServerId"] = communication.ServerInfo.ServerName;
                drReport["MakeUser"] = communication.UserName;
                // Rows accumulate in the shared table across calls, so the returned table also
                // holds rows from earlier servers.
                m_dsTempInfo.Tables[0].Rows.Add(drReport);
            }
            return m_dsTempInfo.Tables[0];
        }

        protected override void ShowReport(DataSet dataSet, out BasePopupDialog basePopupDialog)
        {
            Console.WriteLine("ShowReport:" + DateTime.Now);
            // The dialog is built from the accumulated m_dsTempInfo rather than from the dataSet
            // argument, and the base ShowReport then runs with the argument.
            LogInfoReport logReport = new LogInfoReport(m_dsTempInfo);
            logReport.ShowDialog(null, false, true);
            base.ShowReport(dataSet, out basePopupDialog);
        }

        protected override bool SaveAs(string filePath)
        {
            try
            {
                // Saved layout: the root OperationLogInformation holds one Server element per
                // communicator, with a MechineCode attribute. Each Server holds its categories as
                // CheckedElement or NotCheckedElement items, and a SearchCondition element sits
                // beside the Server elements.
                List<UiServerTcpCommunication> communicators = m_operationUserControl.SQLUiServerTcpCommunicationList;

                XDocument doc = new XDocument();
                doc.Declaration = new XDeclaration("1.0", "utf-8", "yes");
                XElement xeTemplate = new XElement("OperationLogInformation");
                doc.Add(xeTemplate);

                // With no communicator, nothing is written and false is returned.
                if (communicators.Count == 0)
                {
                    return false;
                }

                foreach (UiServerTcpCommunication com in communicators)
                {
                    string machineCode = com.RemoteStringMachineCode;

                    XElement xeConnector = new XElement("Server");
                    xeConnector.SetAttributeValue("MechineCode", machineCode);

                    xeTemplate.Add(xeConnector);
                    if (m_operationUserControl.ListLogInfos != null)
                    {
                        foreach (var item in m_operationUserControl.ListLogInfos)
                        {
                            if (item.IsChecked)
                            {
                                XElement xleItem = new XElement("CheckedElement");
                                xleItem.SetAttributeValue("ClassID", item.ClassId);
                                xleItem.SetAttributeValue("IsSearchChild", item.IsSearchChild);
                                xleItem.SetAttributeValue("ConditionValue", item.ConditionValue);
                                xeConnector.Add(xleItem);
                            }
                            else
                            {
                                XElement xleItem = new XElement("NotCheckedElement");
                                xleItem.SetAttributeValue("ClassID", item.ClassId);
                                xleItem.SetAttributeValue("IsSearchChild", item.IsSearchChild);
                                xleItem.SetAttributeValue("ConditionValue", item.ConditionValue);
                                xeConnector.Add(xleItem);
                            }
                        }
                    }
                    // SearchCondition is added under the root once per server, so two servers give
                    // two identical elements; loading reads only the first.
                    XElement xleSearch = new XElement("SearchCondition");
                    xleSearch.SetAttributeValue("Value", m_operationUserControl.txtSearch.Text.Trim());
                    xeTemplate.Add(xleSearch);
                }

                // An existing file is opened and truncated to zero length before saving, so no
                // trailing bytes of a longer previous file remain.
                if (!File.Exists(filePath))
                {
                    doc.Save(filePath);
                }
                else
                {
                    using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite))     //可读可写模式打开文件。
                    {
                        fs.SetLength(0);//清空文件。
                        doc.Save(fs);
                    }
                }
                return true;
            }
            catch (Exception)
            {
            }

            // Any exception while building or writing ends here, and the method reports false.
            return false;
        }

        public override void LoadReportTemplate(string filePath)
        {
            if (File.Exists(filePath))
            {
                // Times and the communicator list are reset before reading. A template with no
                // resolvable servers therefore leaves an empty communicator list.
                m_operationUserControl.CurrentStartTime = this.StartTime;
                m_operationUserControl.CurrentEndTime = this.EndTime;
                m_operationUserControl.CurrentCommunicators = new List<UiServerTcpCommunication>();
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(filePath);
                XmlNodeList connectors = doc.SelectNodes("/OperationLogInformation/Server");
                List<LogInfo> logInfo = new List<LogInfo>();
                if (connectors != null)
                {
                    if (connectors.Count > 0)
                    {
                        foreach (XmlNode xn in connectors)
                        {
                            // Servers are matched by machine code in the server tree. An unknown
                            // code skips that server together with its categories and search text.
                            string machinecode = xn.Attributes["MechineCode"].Value;
                            UiTreeServerDataNode serverNode =
                                VCom.Windows.FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetServerNodeByMachineCode(
                                    machinecode);
                            if (serverNode != null)
                            {
                                m_operationUserControl.CurrentCommunicators.Add(UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(serverNode));
                                //加载所有选钩
                                XmlNodeList xnlChecked = xn.SelectNodes("CheckedElement");
                                // Checked entries are added before unchecked ones, so the loaded
                                // order groups entries by checked state. Title and Content are not
                                // saved, so loaded entries lack them.
                                foreach (XmlNode xnl in xnlChecked)
                                {
                                    LogInfo info = new LogInfo();
                                    // Convert.ToBoolean accepts the true or false text that
                                    // SetAttributeValue wrote for the bool, in any letter case.
                                    info.IsSearchChild = Convert.ToBoolean(xnl.Attributes["IsSearchChild"].Value);
                                    info.ClassId = xnl.Attributes["ClassID"].Value;
                                    info.ConditionValue = xnl.Attributes["ConditionValue"].Value;
                                    info.IsChecked = true;
                                    logInfo.Add(info);
                                }

                                //加载所有未选钩
                                XmlNodeList xnlUnChecked = xn.SelectNodes("NotCheckedElement");
                                foreach (XmlNode xnl in xnlUnChecked)
                                {
                                    LogInfo info = new LogInfo();
                                    info.IsSearchChild = Convert.ToBoolean(xnl.Attributes["IsSearchChild"].Value);
                                    info.ClassId = xnl.Attributes["ClassID"].Value;
                                    info.IsChecked = false;
                                    info.ConditionValue = xnl.Attributes["ConditionValue"].Value;
                                    logInfo.Add(info);
                                }

                                // The path is absolute, so it reads the first SearchCondition of
                                // the whole document for every server, not one under this node.
                                XmlNodeList xnlSearch = xn.SelectNodes("/OperationLogInformation/SearchCondition");
                                if (xnlSearch != null)
                                {
                                    if (xnlSearch.Count > 0)
                                    {
                                        m_operationUserControl.CurrentSearchCondition = xnlSearch[0].Attributes["Value"].Value;
                                    }
                                }
                                //操作列表
                                m_operationUserControl.CurrentListInfoLogs = logInfo;
                            }
                            }
                        }
                    }
                }
        }
    }
}
