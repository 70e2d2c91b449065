/*
 * Shows a log report dialog and builds the list of selectable log categories. LogInfoReport points
 * its reporting control at the log template, sets logTime as the date filter column, loads the
 * DataSet, applies the saved ordering and then previews, in that order. LogInfoHelper reads
 * categories from the workstation's default XML and checks those whose condition value appears
 * quoted in the cached custom XML.
 */
using System.Collections.Generic;
using System.Data;
using System.Xml;
using WelneTro.Services;
using VCom.Windows;

namespace WelneTro.Reporting.Reports
{
    /// <summary>
    /// LogInfoReport.xaml 的交互逻辑
    /// </summary>
    public partial class LogInfoReport : BasePopupDialog
    {
        /// <summary>
        /// Creates the dialog with no data or template; only the DataSet constructor loads and
        /// previews a report.
        /// </summary>
        public LogInfoReport()
        {
            this.InitializeComponent();
        }

        public LogInfoReport(DataSet ds)
        {
            this.InitializeComponent();
            this.InitLogInfo(ds);
        }

        private void InitLogInfo(DataSet ds)
        {
            this.reportingControl.ReportTempltePath = UiServices.Path.AppPath + "Reports\\LogInfoReport.mrt";
            this.reportingControl.FilterDateColumnName = "logTime";
            this.reportingControl.SetReportRecordDataList(ds);
            // Ordering is applied after the data is set and before the preview is built.
            OrderTypeHelper.SetReportOrder(this);
            this.reportingControl.PreviewReport();
        }
    }

    public class LogInfoHelper
    {
        public List<LogInfo> GetAllCheckBox()
        {
            List<LogInfo> list = new List<LogInfo>();
            // Default category list. Without this file the method returns an empty list.
            string goldPath = UiServices.Path.WorkStationConfigPath + @"\ReportManage\Log\Default.xml";
            string customPath = string.Format(@"{0}\{1}\Report\Log\Custom.xml", UiServices.Path.CachePath, UiServices.Path.WorkStationName);
            // Stays empty when no custom file exists, so then no category is checked.
            string custom = "";
            if (System.IO.File.Exists(customPath))
            {
                XmlDocument xd = new XmlDocument();
                xd.XmlResolver = null;
                xd.Load(customPath);
                //根节点
                custom = xd.DocumentElement.FirstChild.InnerText;
            }
            if (System.IO.File.Exists(goldPath))
            {
                XmlDocument xd = new XmlDocument();
                xd.XmlResolver = null;
                xd.Load(goldPath);
                //根节点
                XmlNode xn = xd.DocumentElement.FirstChild;
                // Entries are the children of the root's first child, and every entry takes that
                // group node's Title attribute.
                foreach (XmlNode xnl in xn.ChildNodes)
                {
                    LogInfo info = new LogInfo();
                    info.Title = WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage(xn.Attributes["Title"].Value);
                    info.Content = WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage(xnl["Caption"].InnerText.ToString());
                    info.ClassId = (xnl["ClassId"].InnerText);
                    info.Tag = xnl["Tag"].InnerText;
                    // Only the exact text True sets the flag; true or TRUE leave it false.
                    info.IsSearchChild = xnl["IsSearchChild"].InnerText == "True" ? true : false;
                    info.ConditionValue = xnl.Attributes["Value"].Value;
                    // Matching is on the quoted value. With custom text '3','17', values 3 and 17
                    // are checked, but 1 is not, since '1' is not a substring.
                    if (custom.Contains("'" + info.ConditionValue + "'"))
                    {
                        info.IsChecked = true;
                    }
                    list.Add(info);
                }
            }
            return list;
        }
    }
}
