using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using VCom.Windows;
using WelneTro.MessageCommonStruct;
using WelneTro.Services;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using WelneTro.Utility.MultiLanguage;

namespace WelneTro.Reporting
{
    /// <summary>
    /// Wizard of a report: its pages take the conditions; Finish sends each server its SQL
    /// (GenerateSqlRequest), turns every answer table into report rows (AnalysisData, into the set
    /// from MakeDataSet) and shows the report (ShowReport) when all servers have answered.
    /// </summary>
    public abstract class BaseReportWindow : BaseWizardWindow
    {
        /// <summary>
        /// Command of a SQL query; the answer's table is MessageData[3].
        /// </summary>
        private const int SqlQueryCommand = 0x80001;

        private object m_lockObject = new object();
        private Button m_btnSaveAs;

        public BaseReportWindow()
        {
            m_btnSaveAs = new Button();
            m_btnSaveAs.Content = MultiLanguageHelper.GetMultiLanguage("BaseReportWindow.SaveAs");
            m_btnSaveAs.Height = 22;
            m_btnSaveAs.Visibility = Visibility.Collapsed;
            m_btnSaveAs.Click += new RoutedEventHandler(btnSaveAs_Click);
            AddOperateControl(m_btnSaveAs);
        }

        /// <summary>
        /// Start of the time span of a report opened from a saved template.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// End of the time span of a report opened from a saved template.
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Sort order (column, ascending) used when the window holds no OrderTypeControl.
        /// </summary>
        public List<KeyValuePair<string, bool>> CurrentOrderTypeList { get; set; }

        public bool IsShowSaveAsButton
        {
            get { return m_btnSaveAs.Visibility == Visibility.Visible; }
            set { m_btnSaveAs.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// True when the report can be run again from its conditions without the wizard pages.
        /// </summary>
        public bool IsShowQuickSearchButton { get; set; }

        /// <summary>
        /// True when a report opened from a saved template asks for a time span (StartTime, EndTime).
        /// </summary>
        public bool IsSelectTimeSpan { get; set; }

        /// <summary>
        /// The SQL to send to each server; null keeps the window open (the conditions are not
        /// complete).
        /// </summary>
        protected abstract Dictionary<UiServerTcpCommunication, string> GenerateSqlRequest();

        /// <summary>
        /// The empty report data set, before the servers answer.
        /// </summary>
        protected abstract DataSet MakeDataSet();

        /// <summary>
        /// Turns one server's answer table into report rows.
        /// </summary>
        protected abstract DataTable AnalysisData(DataTable dataTable, UiServerTcpCommunication communication);

        protected virtual void ShowReport(DataSet dataSet, out BasePopupDialog basePopupDialog)
        {
            basePopupDialog = null;
        }

        public virtual void ShowDoubleClickWindow(object selectItem, DataSet dataSet)
        {
        }

        /// <summary>
        /// Prepares data the report needs before it is added to the report list.
        /// </summary>
        public virtual void ConditionDealWithDataMethod()
        {
        }

        /// <summary>
        /// Saves the conditions as a template file.
        /// </summary>
        protected virtual bool SaveAs(string filePath)
        {
            return false;
        }

        protected virtual string SaveReportFaileReason()
        {
            return string.Empty;
        }

        /// <summary>
        /// Sets the conditions from a template file.
        /// </summary>
        public virtual void LoadReportTemplate(string filePath)
        {
        }

        public override void Finished(Action<bool> action)
        {
            Dictionary<UiServerTcpCommunication, string> requests = GenerateSqlRequest();
            if (requests == null)
            {
                if (action != null)
                {
                    action(false);
                }
                return;
            }
            DataSet dataSet = MakeDataSet();
            StringBuilder errors = new StringBuilder();
            int pending = requests.Count;
            if (pending == 0)
            {
                Complete(dataSet, errors, action);
                return;
            }
            foreach (KeyValuePair<UiServerTcpCommunication, string> request in requests)
            {
                UiMessageBag bag = new UiMessageBag(SqlQueryCommand, request.Key.TopLevelServerNO, MsgProperty.Reliable, false);
                bag.MessageData = new List<object> { request.Value };
                request.Key.SendMessageBag(bag, delegate(UiServerTcpCommunication comm, UiMessageBag responseBag, UiMessageBag sendedBag)
                {
                    lock (m_lockObject)
                    {
                        if (!ResultCodeEnumJudgeHelper.IsSucceeded(responseBag.Head.ErrorCode))
                        {
                            errors.AppendLine(WelneTro.Utility.MultiLanguage.Services.Text.GetText(responseBag.Head.ErrorCode));
                        }
                        else
                        {
                            DataTable table = (DataTable)responseBag.MessageData[3];
                            AnalysisData(table, comm);
                        }
                    }
                    // More parts of this answer follow.
                    if (responseBag.Head.HasFollowMsg)
                    {
                        return;
                    }
                    if (Interlocked.Decrement(ref pending) == 0)
                    {
                        Dispatcher.BeginInvoke(new Action(() => Complete(dataSet, errors, action)));
                    }
                });
            }
        }

        private void Complete(DataSet dataSet, StringBuilder errors, Action<bool> action)
        {
            if (errors.Length > 0)
            {
                UiMessageBox.ShowDialog(errors.ToString());
            }
            BasePopupDialog dialog;
            ShowReport(dataSet, out dialog);
            if (action != null)
            {
                action(true);
            }
        }

        private void btnSaveAs_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = "*.xml|*.xml";
            string folder = string.Format(@"{0}\{1}\Report\", UiServices.Path.CachePath, UiServices.Path.WorkStationName);
            if (Directory.Exists(folder))
            {
                dialog.InitialDirectory = folder;
            }
            if (dialog.ShowDialog() == true && !SaveAs(dialog.FileName))
            {
                UiMessageBox.ShowDialog(SaveReportFaileReason());
            }
        }
    }
}
