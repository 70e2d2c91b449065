using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using Stimulsoft.Base.Drawing;
using Stimulsoft.Report;
using Stimulsoft.Report.Chart;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Viewer;
using VCom.Windows;
using WelneTro.Services;

namespace WelneTro.Reporting
{
    /// <summary>
    /// Report dialog whose table and charts are built in code over a template from the Reports
    /// folder: subclasses give the time texts, the column headers and widths, and build the table and
    /// charts in OnBuildTableAndCharts.
    /// </summary>
    public class BaseReportViewer : BasePopupDialog
    {
        private StiReport m_report = new StiReport();
        private StiWpfViewerControl m_viewer = new StiWpfViewerControl();
        private StiChart m_currentChart;
        private double m_nextTop;

        public BaseReportViewer()
        {
            Content = m_viewer;
            Loaded += new RoutedEventHandler(BaseReportViewer_Loaded);
        }

        /// <summary>
        /// Comma-separated columns of the data that get no column in the dynamic table.
        /// </summary>
        public string NotDynamiCreateColumnsStrs { get; set; }

        /// <summary>
        /// File name of the template in the Reports folder.
        /// </summary>
        public string ReportModelFileName { get; set; }

        public DataSet ReportDataSource { get; set; }

        public virtual Dictionary<string, string> OnSetTimeTextValue()
        {
            return new Dictionary<string, string>();
        }

        public virtual void OnBuildTableAndCharts()
        {
        }

        public virtual List<string> OnSetColumnHeaderList()
        {
            return new List<string>();
        }

        public virtual List<double> OnSetColumnWidthList()
        {
            return new List<double>();
        }

        private void BaseReportViewer_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= new RoutedEventHandler(BaseReportViewer_Loaded);
            BuildReport();
            m_viewer.Report = m_report;
            m_viewer.Refresh();
        }

        /// <summary>
        /// Loads the template, registers the data, sets the time texts and lets the subclass add the
        /// table and charts, then renders.
        /// </summary>
        public void BuildReport()
        {
            m_report = new StiReport();
            string path = UiServices.Path.AppPath + "Reports\\" + ReportModelFileName;
            if (!string.IsNullOrEmpty(ReportModelFileName) && File.Exists(path))
            {
                m_report.Load(path);
            }
            if (m_report.Pages.Count == 0)
            {
                m_report.Pages.Add(new StiPage());
            }
            if (ReportDataSource != null)
            {
                m_report.RegData(ReportDataSource);
            }
            m_nextTop = m_report.Pages[0].Components.Select(c => c.Top + c.Height).DefaultIfEmpty(0).Max();
            foreach (KeyValuePair<string, string> text in OnSetTimeTextValue())
            {
                StiText component = m_report.GetComponentByName(text.Key) as StiText;
                if (component != null)
                {
                    component.Text = text.Value;
                }
            }
            OnBuildTableAndCharts();
            m_report.Render();
        }

        /// <summary>
        /// Registers the table under the name again, replacing what was registered before.
        /// </summary>
        public void ResetReportDictionary(string name, DataTable table)
        {
            m_report.Dictionary.DataSources.Remove(name);
            m_report.Dictionary.RegData(name, table);
        }

        /// <summary>
        /// Adds a header line and a data band for the first table: one column for every column that
        /// is not in NotDynamiCreateColumnsStrs, with the header text and width of that column's index.
        /// </summary>
        public void AppendDynamicTable()
        {
            if (ReportDataSource == null || ReportDataSource.Tables.Count == 0)
            {
                return;
            }
            List<string> headers = OnSetColumnHeaderList();
            List<double> widths = OnSetColumnWidthList();
            DataTable table = ReportDataSource.Tables[0];
            HashSet<string> skipped = new HashSet<string>((NotDynamiCreateColumnsStrs ?? "").Split(','));
            StiPage page = m_report.Pages[0];
            StiDataBand band = new StiDataBand { Name = "DynamicTable", DataSourceName = table.TableName, Top = m_nextTop + 0.6, Height = 0.6 };
            double left = 0;
            for (int i = 0; i < table.Columns.Count; i++)
            {
                string column = table.Columns[i].ColumnName;
                if (skipped.Contains(column))
                {
                    continue;
                }
                double width = i < widths.Count ? widths[i] : 3;
                string header = i < headers.Count ? headers[i] : column;
                page.Components.Add(new StiText { Name = "Header" + column, Text = header, Bold = true, Left = left, Top = m_nextTop, Width = width, Height = 0.6, Page = page });
                band.Components.Add(new StiText { Name = "Cell" + column, Text = "{" + table.TableName + "." + column + "}", Left = left, Width = width, Height = 0.6, Page = page });
                left += width;
            }
            band.Width = left;
            band.Page = page;
            page.Components.Add(band);
            page.Width = System.Math.Max(page.Width, left + 2 * page.Margins);
            m_nextTop = band.Top + band.Height;
        }

        /// <summary>
        /// Sets the back colour of the named chart, when the report holds it.
        /// </summary>
        public void ModifyChartBackColor(Color color, string chartName, int angle, int focus, string seriesName, string format)
        {
            StiChart chart = m_report.GetComponentByName(chartName) as StiChart;
            if (chart != null)
            {
                chart.BackColor = color;
            }
        }

        /// <summary>
        /// Adds a chart the width of the page under what the report holds; it becomes the current
        /// chart (GetStiChart).
        /// </summary>
        public void AppendDynamicChart(string chartName, string title, double height, StiDockStyle dockStyle, StiLablePosition labelPosition)
        {
            StiPage page = m_report.Pages[0];
            StiChart chart = new StiChart
            {
                Name = chartName,
                Title = title,
                Top = m_nextTop + 0.5,
                Height = height,
                Width = page.Width - 2 * page.Margins,
                DockStyle = dockStyle,
                Page = page,
            };
            page.Components.Add(chart);
            m_nextTop = chart.Top + chart.Height;
            m_currentChart = chart;
        }

        /// <summary>
        /// Adds a spline series to the named chart: the values of valueColumn over argumentColumn of
        /// the data source.
        /// </summary>
        public void ChartAddSplineSeries(string chartName, string seriesTitle, string dataSourceName, string argumentColumn, string valueColumn,
            bool showLabels, bool showLegend, bool showMarker, double labelAngle, double lineWidth, int labelStep, StiPenStyle penStyle)
        {
            StiChart chart = m_report.GetComponentByName(chartName) as StiChart;
            if (chart == null)
            {
                return;
            }
            chart.DataSourceName = dataSourceName;
            chart.Series.Add(new StiSplineSeries
            {
                Title = seriesTitle,
                ArgumentDataColumn = argumentColumn,
                ValueDataColumn = valueColumn,
                ShowLabels = showLabels,
                LineStyle = penStyle,
            });
        }

        public void ModifyChartSeriesColor(Color color, string chartName, string seriesTitle)
        {
            StiChart chart = m_report.GetComponentByName(chartName) as StiChart;
            if (chart == null)
            {
                return;
            }
            foreach (StiSplineSeries series in chart.Series.Where(s => s.Title == seriesTitle))
            {
                series.LineColor = color;
            }
        }

        /// <summary>
        /// The chart added last.
        /// </summary>
        public StiChart GetStiChart()
        {
            return m_currentChart;
        }
    }
}
