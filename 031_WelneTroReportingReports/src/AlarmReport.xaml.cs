/*
 * Shows a popup alarm report and lets a user open an alarm's linked recording files. On load it
 * picks a Stimulsoft template by the report type passed to the constructor, binds ReportDataSet,
 * writes StartTime and EndTime into the template, applies ordering and previews it, so callers
 * must set those properties before the window loads. A double-click on a report row maps its
 * RowHandle to an alarm ID and looks the alarm up in the AlarmInfo table. It then finds the server
 * connection whose top-level node matches and sends a dynamic SQL read for that alarm's linkage
 * files. The device, class, time and server fields are filled by the double-click handler and then
 * read by OpenLinkageResult.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using VCom.Windows;
using Stimulsoft.Report;
using WelneTro.Utility;
using WelneTro.MessageCommonStruct;
using WelneTro.Services;
using WelneTro.Utility.MultiLanguage;
using System.Windows.Threading;



namespace WelneTro.Reporting.Reports
{
    /// <summary>
    /// AlarmReport.xaml 的交互逻辑
    /// </summary>
    public partial class AlarmReport : BasePopupDialog
    {
        /// <summary>
        /// Filled from the AlarmInfo row just before OpenLinkageResult runs, which uses them to
        /// shape the query and address the message.
        /// </summary>
        private int m_DeviceId;
        private DateTime m_OccurTime;
        private UiServerNO m_ServerNO;
        private int m_deviceClassId;
        /// <summary>
        /// Serializes writes to the error text made inside the send callback.
        /// </summary>
        private object m_LockObject = new object();
        private bool m_bShowDlg = false;
        private bool m_bDbMouse = false;
        private int m_reportType = 0;
        /// <summary>
        /// The type is compared with AlarmReportType values in InitAllAlarmInfo; any value matching
        /// neither case uses AlarmReport.mrt.
        /// </summary>
        public AlarmReport(int type = 0)
        {
            InitializeComponent();
            m_reportType = type;
            Application.Current.MainWindow.Activated += new EventHandler(AlarmReport_Activated);   //初始化报警报表时给主窗体注册激活事件，主要解决报表界面不能在主界面上激活问题   
            rptAlamrReport.IsAutoFitReportWidth = false;
            this.Closed += new EventHandler(AlarmReport_Closed);
        }

        /// <summary>
        /// Removes both subscriptions; a new delegate with the same target and method compares
        /// equal, so removal works. Otherwise the main window's Activated event would keep a
        /// reference to this closed dialog.
        /// </summary>
        void AlarmReport_Closed(object sender, EventArgs e)
        {
            this.Closed -= new EventHandler(AlarmReport_Closed);
            Application.Current.MainWindow.Activated -= new EventHandler(AlarmReport_Activated);
        }

        void AlarmReport_Activated(object sender, EventArgs e)
        {
        }

        private void rptAlamrReport_MouseDoubleClick(object sender, EventArgs e)
        {
            // The flag blocks a second double-click from starting another lookup, and it is
            // cleared again when the handler ends.
            if (m_bDbMouse)
            {
                return;
            }
            m_bDbMouse = true;
            // The sender carries the clicked row's handle as a value convertible to int.
            int alarmID = Convert.ToInt32(sender);
            // The handle is embedded as a quoted literal, e.g. handle 5 gives the filter
            // "RowHandle = '5'".
            DataRow[] queryRows = ReportDataSet.Tables[0].Select("RowHandle = '" + alarmID + "'");
            if (queryRows.Length == 0)
            {
                m_bDbMouse = false;
                return;
            }
            int nAlarmID = Convert.ToInt32(queryRows[0]["nAlarmId"]);
            DataRow[] rows = ReportDataSet.Tables["AlarmInfo"].Select("nAlarmId = '" + nAlarmID + "'");
           
            // Find returns null when no connection has a matching top-level node ID; then nothing
            // is sent and the flag is reset at the end.
            UiServerTcpCommunication linkageCom = CommunicationList.Find(com => com.TopLevelServerNodeID == Convert.ToInt32(rows[0]["ServerNodeId"]));
            if (linkageCom != null)
            {
                try
                {
                    m_DeviceId = Convert.ToInt32(rows[0]["nDevice"]);
                    m_deviceClassId = Convert.ToInt32(rows[0]["nAlarmSourceClass"]);
                    m_OccurTime = Convert.ToDateTime(rows[0]["dtOccurTime"]);
                    m_ServerNO = new UiServerNO(Convert.ToInt32(rows[0]["nServerNO"]));
                    // Any exception from the conversions or the send is caught, both flags are
                    // cleared and a localized message is shown.
                    OpenLinkageResult(linkageCom, nAlarmID);
                }
                catch
                {
                    m_bDbMouse = false;
                    m_bShowDlg = false;
                    UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("AlarmReport.OpenFileFalse", this));
                }
            }
            m_bDbMouse = false;
        }

        /// <summary>
        /// 查询关联录像
        /// </summary>
        /// <param name="communication"></param>
        /// <param name="alarmID"></param>
        private void OpenLinkageResult(UiServerTcpCommunication communication, int alarmID)
        {
            string errorMsg = "";
            StringBuilder sbCommandText = new StringBuilder();
            sbCommandText.Append("select nMachineID,strFileName,strFileMD5,nFileLength,nActDeviceClassID,nActDeviceID from dvrlinkageResult ");
            // Only files with a length above zero are selected for this alarm.
            sbCommandText.Append("where nFileLength>0 and nAlarmID = '" + alarmID + "'");
            // Device classes derived from UiDeviceClass_Extend narrow the result to files linked
            // to the stored device.
            if (UiNameObject.IsDerivedFrom((UiClassID)m_deviceClassId, UiClassID.UiDeviceClass_Extend))
            {
                sbCommandText.Append(" and nLinkageDeviceID = '" + m_DeviceId + "'");
            }

            // The request is addressed to the alarm's server; its payload is a list whose single
            // element is the SQL text.
            UiMessageBag bagMessage = new UiMessageBag((int)NetMessageIndex.MSG_LocalServer_DynamicSQL_ReadReq, m_ServerNO, MsgProperty.None);
            bagMessage.MessageData = new List<object>();
            ((List<object>)bagMessage.MessageData).Add(sbCommandText.ToString());

            // On a failed result code the localized error text is stored under the lock; on
            // success the fourth element of the message data is read as a DataTable. A follow-up
            // flag ends the callback early.
            communication.SendMessageBag(bagMessage, delegate(UiServerTcpCommunication comm, UiMessageBag requestBag, UiMessageBag receBag)
            {
                if (!ResultCodeEnumJudgeHelper.IsSucceeded(requestBag.Head.ErrorCode))
                {
                    lock (m_LockObject)
                    {
                        errorMsg = WelneTro.Utility.MultiLanguage.Services.GetText(requestBag.Head.ErrorCode);
                    }
                }
                else
                {
                    DataTable data = (DataTable)((List<object>)requestBag.MessageData)[3];
                    foreach (DataRow row in data.Rows)
                    {

                    }
                }
                if (requestBag.Head.HasFollowMsg)
                {
                    return;
                }
            });

        }
        private void timer_Tick(object sender, EventArgs e)
        {
            // Stops the DispatcherTimer that raised the tick, so each Start yields a single tick.
            DispatcherTimer timer = sender as DispatcherTimer;
            timer.Stop();
        }

        /// <summary>
        /// 去除数据过滤列
        /// </summary>
        private DataSet SelectDistinctRow()
        {
            // Clone copies only the schema, so the returned set has the first table's columns and
            // no rows.
            DataTable temp = ReportDataSet.Tables[0].Clone();
            DataSet newDataset =  new DataSet
            {
                Tables = { temp },
            };
            return newDataset;
        } 

        private void InitAllAlarmInfo()
        {
            // Chooses the template file under the application's Reports folder by report type.
            if (m_reportType == (int)AlarmReportType.AlarmReportType_SystemAlarmReport)
            {
                rptAlamrReport.ReportTempltePath = UiServices.Path.AppPath + @"Reports\SystemAlarmDayReport.mrt";
            }else if(m_reportType == (int)AlarmReportType.AlarmReportType_StatisticalReport)
            {
                rptAlamrReport.ReportTempltePath = UiServices.Path.AppPath + @"Reports\AlarmDayReport1.mrt";
            }
            else
            {
                rptAlamrReport.ReportTempltePath = UiServices.Path.AppPath + @"Reports\AlarmReport.mrt";
            }
            // Names the column the report control uses for date filtering.
            rptAlamrReport.FilterDateColumnName = "dtOccurTime";
            rptAlamrReport.SetReportRecordDataList(this.ReportDataSet);

            // Both bounds are written in 24-hour form with seconds into the template's text
            // components.
            rptAlamrReport.SetComponentValue("txtBegin", StartTime.ToString("yyyy-MM-dd HH:mm:ss"));
            rptAlamrReport.SetComponentValue("txtEnd", EndTime.ToString("yyyy-MM-dd HH:mm:ss"));
            // Ordering is applied before the preview so the first render already uses it.
            OrderTypeHelper.SetReportOrder(this);
            rptAlamrReport.PreviewReport();
        }
		public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public List<UiServerTcpCommunication> CommunicationList { get; set; }

        public DataSet ReportDataSet { get; set; }

        /// <summary>
        /// Building the report is deferred until the window has loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            InitAllAlarmInfo();
        }
    }
}
