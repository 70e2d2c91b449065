using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Viewer;

namespace WelneTro.Reporting
{
    /// <summary>
    /// Shows a report: a template, the data set given to it, the values of its text components and
    /// the sort order of its data.
    /// </summary>
    public class ReportingControl : UserControl
    {
        private StiReport m_report = new StiReport();
        private StiWpfViewerControl m_viewer = new StiWpfViewerControl();
        private DataSet m_dataSet;
        private Dictionary<string, string> m_componentValues = new Dictionary<string, string>();
        private List<KeyValuePair<string, bool>> m_sorts = new List<KeyValuePair<string, bool>>();

        public ReportingControl()
        {
            Content = m_viewer;
        }

        /// <summary>
        /// Full path of the report template (.mrt).
        /// </summary>
        public string ReportTempltePath { get; set; }

        /// <summary>
        /// Column of the data that holds the record's date.
        /// </summary>
        public string FilterDateColumnName { get; set; }

        /// <summary>
        /// True widens the page to the report's content.
        /// </summary>
        public bool IsAutoFitReportWidth { get; set; }

        public StiReport Report
        {
            get { return m_report; }
        }

        public void SetReportRecordDataList(DataSet dataSet)
        {
            m_dataSet = dataSet;
        }

        /// <summary>
        /// Sets the text of the named text component.
        /// </summary>
        public void SetComponentValue(string componentName, string value)
        {
            m_componentValues[componentName] = value;
        }

        /// <summary>
        /// Sorts the data by the column, ascending when isAscending is true; later calls sort within
        /// earlier ones.
        /// </summary>
        public void SetReportSort(string columnName, bool isAscending)
        {
            m_sorts.RemoveAll(s => s.Key == columnName);
            m_sorts.Add(new KeyValuePair<string, bool>(columnName, isAscending));
        }

        /// <summary>
        /// Loads the template, lays the data out and shows it.
        /// </summary>
        public void PreviewReport()
        {
            m_report = new StiReport();
            if (!string.IsNullOrEmpty(ReportTempltePath) && File.Exists(ReportTempltePath))
            {
                m_report.Load(ReportTempltePath);
            }
            if (m_dataSet != null)
            {
                m_report.RegData(m_dataSet);
            }
            foreach (KeyValuePair<string, string> value in m_componentValues)
            {
                StiText text = m_report.GetComponentByName(value.Key) as StiText;
                if (text != null)
                {
                    text.Text = value.Value;
                }
            }
            foreach (StiDataBand band in m_report.GetComponents().OfType<StiDataBand>())
            {
                if (m_sorts.Count > 0)
                {
                    band.Sort.Clear();
                    band.Sort.AddRange(m_sorts.Select(s => s.Key + (s.Value ? " ASC" : " DESC")));
                }
            }
            if (IsAutoFitReportWidth)
            {
                foreach (StiPage page in m_report.Pages)
                {
                    double right = m_report.GetComponents().Where(c => c.Page == page).Select(c => c.Left + c.Width).DefaultIfEmpty(0).Max();
                    page.Width = System.Math.Max(page.Width, right + 2 * page.Margins);
                }
            }
            m_report.Render();
            m_viewer.Report = m_report;
            m_viewer.Refresh();
        }
    }
}
