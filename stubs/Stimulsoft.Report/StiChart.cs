// Stand-in for the Stimulsoft reporting library (charts): a chart component with an axis area and
// spline series read from a data source. Written from the callers in WelneTro.Reporting.
using System.Collections.Generic;
using System.Drawing;
using Stimulsoft.Base.Drawing;
using Stimulsoft.Report.Components;

namespace Stimulsoft.Report.Chart
{
    public class StiAxisRange
    {
        public bool Auto { get; set; } = true;
        public double Minimum { get; set; }
        public double Maximum { get; set; }
    }

    public class StiAxis
    {
        public bool StartFromZero { get; set; } = true;
        public double Step { get; set; }
        public StiAxisRange Range { get; set; } = new StiAxisRange();
        public bool AllowApplyStyle { get; set; } = true;
    }

    public class StiAxisArea
    {
        public StiAxis XAxis { get; } = new StiAxis();
        public StiAxis YAxis { get; } = new StiAxis();

        /// <summary>The value range the Y axis shows for the given values.</summary>
        public void GetYRange(IEnumerable<double> values, out double min, out double max)
        {
            if (!YAxis.Range.Auto)
            {
                min = YAxis.Range.Minimum;
                max = YAxis.Range.Maximum;
                return;
            }
            min = double.MaxValue;
            max = double.MinValue;
            foreach (double value in values)
            {
                if (value < min) min = value;
                if (value > max) max = value;
            }
            if (min > max)
            {
                min = 0;
                max = 1;
            }
            if (YAxis.StartFromZero && min > 0)
            {
                min = 0;
            }
            if (max == min)
            {
                max = min + 1;
            }
        }
    }

    public class StiSplineSeries
    {
        public string Title { get; set; }
        public string ArgumentDataColumn { get; set; }
        public string ValueDataColumn { get; set; }
        public Color LineColor { get; set; } = Color.SteelBlue;
        public StiPenStyle LineStyle { get; set; }
        public bool ShowLabels { get; set; }

        /// <summary>Filled when the report is rendered.</summary>
        public List<string> Arguments { get; } = new List<string>();
        public List<double> Values { get; } = new List<double>();
    }

    public class StiChart : StiComponent
    {
        public StiAxisArea Area { get; set; } = new StiAxisArea();
        public List<StiSplineSeries> Series { get; private set; } = new List<StiSplineSeries>();
        public string Title { get; set; }
        public string DataSourceName { get; set; }
        public Color BackColor { get; set; } = Color.White;

        public override StiComponent Clone()
        {
            StiChart clone = (StiChart)base.Clone();
            clone.Series = new List<StiSplineSeries>();
            foreach (StiSplineSeries series in Series)
            {
                clone.Series.Add(new StiSplineSeries
                {
                    Title = series.Title,
                    ArgumentDataColumn = series.ArgumentDataColumn,
                    ValueDataColumn = series.ValueDataColumn,
                    LineColor = series.LineColor,
                    LineStyle = series.LineStyle,
                    ShowLabels = series.ShowLabels,
                });
            }
            return clone;
        }
    }
}
