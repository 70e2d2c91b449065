using System;
using System.IO;
using System.Reflection;
using System.Windows;
using SyvoRo.Windows.Controls;
using WelneTro.Reporting;
using WelneTro.Services;

namespace WelneTro.ReportManage
{
    public partial class ReportArea
    {
        /// <summary>
        /// Shows the cards (0) or the list (1).
        /// </summary>
        private void ShowView(int viewStatus)
        {
            iconPanel.Visibility = viewStatus == 0 ? Visibility.Visible : Visibility.Collapsed;
            listPanel.Visibility = viewStatus == 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Opens the report's window from WelneTro.Reporting.Reports.dll: the class is the card's
        /// LibraryName, or for a saved report its ParentLibraryName, whose conditions are then set
        /// from the template (over today until now when the report asks for a time span).
        /// </summary>
        private void OpenReportDialog(InformationCard info)
        {
            if (info == null)
            {
                return;
            }
            string className = string.IsNullOrEmpty(info.ParentLibraryName) ? info.LibraryName : info.ParentLibraryName;
            Assembly reportAssembly = Assembly.LoadFrom(UiServices.Path.AppPath + "WelneTro.Reporting.Reports.dll");
            BaseReportWindow reportWindow = reportAssembly.CreateInstance("WelneTro.Reporting.Reports." + className) as BaseReportWindow;
            if (reportWindow == null)
            {
                TestHelper.OutputMsg("No report " + className, true);
                return;
            }
            if (!string.IsNullOrEmpty(info.TemplatePath) && File.Exists(info.TemplatePath))
            {
                if (reportWindow.IsSelectTimeSpan)
                {
                    reportWindow.StartTime = DateTime.Today;
                    reportWindow.EndTime = DateTime.Now;
                }
                reportWindow.LoadReportTemplate(info.TemplatePath);
            }
            reportWindow.ShowDialog();
        }
    }
}
