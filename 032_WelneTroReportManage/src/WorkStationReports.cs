/*
 * Holds the reports of one workstation. GetReportModel reads
 * WorkStationConfigPath/ReportManage/AllReport.xml and maps each Button element's ReportKey to its
 * ReportName. WorkStationConfigPath must be set first.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace WelneTro.ReportManage
{
    /// <summary>
    /// The reports of another installed workstation, read from its AllReport.xml.
    /// </summary>
    public class WorkStationReports
    {
        private Dictionary<string, string> m_reports = new Dictionary<string, string>();

        public string WorkStationName { get; set; }

        public string WorkStationConfigPath { get; set; }

        /// <summary>
        /// Report key to report name.
        /// </summary>
        public Dictionary<string, string> Reports
        {
            get { return m_reports; }
        }

        public void GetReportModel()
        {
            // The map is cleared first, so a missing file leaves it empty instead of stale.
            m_reports.Clear();
            // Path.Combine throws if WorkStationConfigPath is null.
            string filePath = Path.Combine(WorkStationConfigPath, ReportManage.FolderName, "AllReport.xml");
            if (!File.Exists(filePath))
            {
                return;
            }
            foreach (XElement button in XDocument.Load(filePath).Root.Elements("Button"))
            {
                // The indexer means a repeated key keeps the last name. A Button without ReportKey
                // gives a null key, which the dictionary rejects with an exception. A missing
                // ReportName stores null.
                m_reports[(string)button.Element("ReportKey")] = (string)button.Element("ReportName");
            }
        }
    }
}
