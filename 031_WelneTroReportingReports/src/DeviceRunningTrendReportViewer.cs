/*
 * Builds a device running trend report from a DataSet. The constructor stores the data, the series
 * names and the requested chart kinds. OnBuildTableAndCharts turns each requested kind into either
 * a dynamic table or one spline chart per DataTable. Before charting, empty cells in columns from
 * ordinal 8 onward are filled from neighbouring rows, and each such column becomes one series
 * named from the name list at the same ordinal. The header and width overrides both read
 * Tables[0], so ReportDataSet must hold at least one table when they run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using Stimulsoft.Base.Drawing;
using Stimulsoft.Report.Components;
using VCom.Windows;

namespace WelneTro.Reporting.Reports
{
    public class DeviceRunningTrendReportViewer : BaseReportViewer
    {
        /// <summary>
        /// Series and header names. The chart loop reads this list by column ordinal, so entry n
        /// names the nth column of each table, and the list needs at least as many entries as a
        /// table has columns.
        /// </summary>
        private List<string> m_listNames;
        /// <summary>
        /// Requested outputs in build order. A Table entry appends the dynamic table, and any other
        /// entry builds one chart per DataTable.
        /// </summary>
        private List<ChartType> m_listChartType;

        /// <summary>
        /// 获得或设置报表的起始时间。
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// 获得或设置报表的结束时间。
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// 获得或设置报表数据集。
        /// </summary>
        public DataSet ReportDataSet { get; set; }

        /// <summary>
        /// 获得或设置超限统计图显示超限次数大于均值显示图表数量
        /// </summary>
        public int AlarmAmount { get; set; }

        /// <summary>
        /// 设备运行趋势报表的初始化。
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="nameList"></param>
        /// <param name="chartTypes"></param>
        public DeviceRunningTrendReportViewer(DataSet ds, List<string> nameList, List<ChartType> chartTypes)
        {
            // The same DataSet instance becomes both ReportDataSet and ReportDataSource, so the
            // gap filling done later in OnBuildTableAndCharts changes the data the report binds
            // to.
            ReportDataSet = ds;
            m_listNames = nameList;
            m_listChartType = chartTypes;
            // Excluded column names are handed over as one comma-separated string with no spaces.
            NotDynamiCreateColumnsStrs = "AreaID,AreaDesc,AreaSort,nDeviceID,nIndex,value,nIndexName";
            ReportModelFileName = "DeviceRunningTrendReport.mrt";
            ReportDataSource = ReportDataSet;
        }

        /// <summary>
        /// 为温湿度曲线对比图报表设置文本值
        /// 子类可以重写此方法为报表界面的时间设置文本值。
        /// </summary>
        /// <returns>返回GridColumn列名称与ReportViewer控件文本名称的对应列表。注意，当列名称或文本名称不存在时，应返回错误信息。</returns>
        public override Dictionary<string, string> OnSetTimeTextValue()
        {
            // Maps the template text box txtRange to "start～end". Both times use yyyy-MM-dd
            // HH:mm:ss on a 24-hour clock, and a full-width tilde separates them.
            return new Dictionary<string, string> { { "txtRange", string.Format("{0}～{1}", StartTime.ToString("yyyy-MM-dd HH:mm:ss"), EndTime.ToString("yyyy-MM-dd HH:mm:ss")) } }; //设置时间
        }

        public override void OnBuildTableAndCharts()
        {
            // 对象真正初始化时的考虑，不要写到构造函数中 防止其它对象调用 ModifyReport 之前报表已被兑现，比如重新弹出设置窗口
            foreach (ChartType chartType in m_listChartType)
            {
                // A chart kind listed twice builds its charts twice under the same names.
                if (chartType == ChartType.Table) { AppendDynamicTable(); }
                else
                {
                    // Charts are built only when the first table has at least two rows. The check
                    // looks at Tables[0] alone, yet the loop below charts every table.
                    if (ReportDataSet != null && ReportDataSet.Tables.Count > 0 && ReportDataSet.Tables[0].Rows.Count > 1)
                    {
                        Color colors = Color.FromArgb(231, 232, 234);
                        foreach (DataTable dt in ReportDataSet.Tables)
                        {
                            try
                            {
                                // Forward pass: a null cell takes the value of the row above. A
                                // column [null, 5, null, 7] becomes [null, 5, 5, 7].
                                for (int i = 0; i < dt.Rows.Count - 1; i++)
                                {
                                    DataRow dr = dt.Rows[i];
                                    DataRow dn = dt.Rows[i + 1];

                                    // Only columns from ordinal 8 on are filled; the first eight
                                    // are left as they are.
                                    for (int index = 8; index < dt.Columns.Count; index++)
                                    {
                                        if (dn[index] == DBNull.Value) { dn[index] = dr[index]; }
                                    }
                                }

                                // Backward pass: it fills leading nulls from the row below. After
                                // it, [null, 5, 5, 7] becomes [5, 5, 5, 7], so a column with at
                                // least one value has no nulls left.
                                for (int i = dt.Rows.Count - 1; i > 0; i--)
                                {
                                    DataRow dm = dt.Rows[i];
                                    DataRow dn = dt.Rows[i - 1];
                                    for (int index = 8; index < dt.Columns.Count; index++)
                                    {
                                        if (dn[index] == DBNull.Value) { dn[index] = dm[index]; }
                                    }
                                }
                            }
                            catch
                            {
                            }

                            // For chart kind Line and table "T1", the name is
                            // "HumitureCompareReportLineT1". The background color is set under
                            // this name, and the chart is then created under
                            // "HumitureCompareReportLineT1spliteSeriesCountT1".
                            string chartName = "HumitureCompareReport" + chartType + dt.TableName;

                            ModifyChartBackColor(colors, chartName, 90, 0, "", "");
                            chartName = chartName + "spliteSeriesCount" + dt.TableName; //区分报警图表

                            // The chart is appended under the suffixed name, so the series and
                            // color calls below must use that same name.
                            AppendDynamicChart(chartName, WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("", this), 10, StiDockStyle.Top,
                                StiLablePosition.Left);

                            for (int index = 8; index < dt.Columns.Count; index++)
                            {
                                // Each value column becomes a spline series keyed by the name at
                                // the same ordinal. That key is reused to color the series.
                                string charid = m_listNames[index];
                                ChartAddSplineSeries(chartName, charid, dt.TableName, "date", dt.Columns[index].ColumnName, false, true, true, 0d, 0d, 0, StiPenStyle.Solid);

                                Color color;
                                // Palette position is the column ordinal minus 8, so column 8
                                // takes entry 0. With a five-color palette, columns 13 and beyond
                                // all get the same fixed fallback color.
                                if (index - 8 < ColorInfoEntity.ListColorInfos.Count())
                                {
                                    color = ColorInfoEntity.ListColorInfos[index - 8];
                                }
                                else
                                {
                                    color = Color.FromArgb(1, 136, 140);
                                }
                                ModifyChartSeriesColor(color, chartName, charid);
                            }

                            //设置Y轴坐标
                            var chart = GetStiChart();
                            if (chart != null)
                            {
                                var axisArea = chart.Area as Stimulsoft.Report.Chart.StiAxisArea;
                                if (axisArea != null)
                                {
                                    // StartFromZero is off and the range is automatic, so the axis
                                    // is not pinned to zero. Style application is turned off so a
                                    // chart style does not replace these settings.
                                    axisArea.YAxis.StartFromZero = false;
                                    var rng = new Stimulsoft.Report.Chart.StiAxisRange();
                                    rng.Auto = true;
                                    rng.Maximum = 0.0d;
                                    rng.Minimum = 0.0d;
                                    axisArea.YAxis.Step = 0;
                                    axisArea.YAxis.Range = rng;
                                    axisArea.YAxis.AllowApplyStyle = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        public override List<string> OnSetColumnHeaderList()
        {
            // Registers the first table in the report dictionary under its own name, then returns
            // the names list as the column headers.
            ResetReportDictionary(ReportDataSet.Tables[0].TableName, ReportDataSet.Tables[0]);
            return m_listNames;
        }

        /// <summary>
        /// 温湿度对比图报表初始化列宽度。
        /// </summary>
        /// <returns>The column width list.</returns>
        public override List<double> OnSetColumnWidthList()
        {
            // One width of 4 is added per column of the first table; other tables are not counted.
            // For example, 12 columns give 12 entries.
            List<double> list = new List<double>();
            for (int i = 0; i < ReportDataSet.Tables[0].Columns.Count; i++)
            {
                list.Add(4);
            }
            return list;
        }
    }
}
