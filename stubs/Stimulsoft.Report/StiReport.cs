// Stand-in for the Stimulsoft reporting library (report engine): loads a template, takes the
// data, and lays the data out on pages. The template is plain XML:
//   <Report><Page Width="21" Height="29.7" Margins="1">
//     <Text Name="txtBegin" Left="0" Top="1" Width="6" Height="0.6" Text="..." Bold="True"/>
//     <DataBand Name="Data" DataSource="AlarmInfo" Top="3" Height="0.6" Sort="col DESC">
//       <Text Left="0" Width="4" Text="{AlarmInfo.column}"/></DataBand>
//     <Chart Name="..." DataSource="..." Top="5" Width="19" Height="8" Title="..."/>
//   </Page></Report>
// Sizes are centimetres. A data band prints once a row; what follows it moves down.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Stimulsoft.Report.Chart;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Dictionary;

namespace Stimulsoft.Report
{
    public class StiReport
    {
        private static readonly Regex s_expression = new Regex(@"\{(\w+)\.(\w+)\}");

        public List<StiPage> Pages { get; } = new List<StiPage>();

        public List<StiPage> RenderedPages { get; } = new List<StiPage>();

        public StiDictionary Dictionary { get; } = new StiDictionary();

        public string ReportName { get; set; }

        public void Load(string path)
        {
            Pages.Clear();
            XElement root = XDocument.Load(path).Root;
            foreach (XElement pageElement in root.Elements("Page"))
            {
                StiPage page = new StiPage();
                ReadComponent(pageElement, page);
                if (pageElement.Attribute("Width") == null) page.Width = 21;
                if (pageElement.Attribute("Height") == null) page.Height = 29.7;
                page.Margins = ReadDouble(pageElement, "Margins", 1);
                ReadChildren(pageElement, page, page);
                Pages.Add(page);
            }
        }

        private static void ReadChildren(XElement element, StiContainer container, StiPage page)
        {
            foreach (XElement child in element.Elements())
            {
                StiComponent component;
                switch (child.Name.LocalName)
                {
                    case "Text":
                        StiText text = new StiText();
                        text.Text = (string)child.Attribute("Text") ?? child.Value;
                        text.Bold = (string)child.Attribute("Bold") == "True";
                        component = text;
                        break;
                    case "DataBand":
                        StiDataBand band = new StiDataBand();
                        band.DataSourceName = (string)child.Attribute("DataSource");
                        string sort = (string)child.Attribute("Sort");
                        if (!string.IsNullOrEmpty(sort))
                        {
                            band.Sort.AddRange(sort.Split(',').Select(s => s.Trim()));
                        }
                        ReadChildren(child, band, page);
                        component = band;
                        break;
                    case "Chart":
                        StiChart chart = new StiChart();
                        chart.DataSourceName = (string)child.Attribute("DataSource");
                        chart.Title = (string)child.Attribute("Title");
                        component = chart;
                        break;
                    default:
                        continue;
                }
                ReadComponent(child, component);
                component.Page = page;
                container.Components.Add(component);
            }
        }

        private static void ReadComponent(XElement element, StiComponent component)
        {
            component.Name = (string)element.Attribute("Name");
            component.Left = ReadDouble(element, "Left", 0);
            component.Top = ReadDouble(element, "Top", 0);
            component.Width = ReadDouble(element, "Width", 0);
            component.Height = ReadDouble(element, "Height", 0.6);
        }

        private static double ReadDouble(XElement element, string name, double defaultValue)
        {
            string value = (string)element.Attribute(name);
            double result;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public void RegData(DataSet dataSet)
        {
            foreach (DataTable table in dataSet.Tables)
            {
                Dictionary.RegData(table.TableName, table);
            }
        }

        public void RegData(string name, DataTable table)
        {
            Dictionary.RegData(name, table);
        }

        public StiComponent GetComponentByName(string name)
        {
            foreach (StiPage page in Pages)
            {
                StiComponent component = page.GetComponentByName(name);
                if (component != null)
                {
                    return component;
                }
            }
            return null;
        }

        public List<StiComponent> GetComponents()
        {
            List<StiComponent> list = new List<StiComponent>();
            foreach (StiPage page in Pages)
            {
                AddComponents(page, list);
            }
            return list;
        }

        private static void AddComponents(StiContainer container, List<StiComponent> list)
        {
            foreach (StiComponent component in container.Components)
            {
                list.Add(component);
                if (component is StiContainer)
                {
                    AddComponents((StiContainer)component, list);
                }
            }
        }

        /// <summary>Lays the components and the data out on the rendered pages.</summary>
        public void Render()
        {
            RenderedPages.Clear();
            foreach (StiPage template in Pages)
            {
                StiPage page = NewPage(template);
                double offset = 0;
                foreach (StiComponent component in template.Components.OrderBy(c => c.Top))
                {
                    StiDataBand band = component as StiDataBand;
                    if (band != null)
                    {
                        double top = component.Top + offset;
                        foreach (DataRow row in GetRows(band))
                        {
                            if (top + band.Height > template.Height - 2 * template.Margins)
                            {
                                page = NewPage(template);
                                top = 0;
                            }
                            foreach (StiText cell in band.Components.OfType<StiText>())
                            {
                                StiText text = (StiText)cell.Clone();
                                text.Top = top;
                                text.Height = band.Height;
                                text.Text = Evaluate(cell.Text, band.DataSourceName, row);
                                Place(page, text);
                            }
                            top += band.Height;
                        }
                        offset = top - (band.Top + band.Height);
                        continue;
                    }
                    StiComponent placed = component.Clone();
                    placed.Top = component.Top + offset;
                    if (placed.Top + placed.Height > template.Height - 2 * template.Margins && page.Components.Count > 0)
                    {
                        page = NewPage(template);
                        offset -= placed.Top;
                        placed.Top = 0;
                    }
                    StiText staticText = placed as StiText;
                    if (staticText != null)
                    {
                        staticText.Text = Evaluate(staticText.Text, null, null);
                    }
                    StiChart chart = placed as StiChart;
                    if (chart != null)
                    {
                        FillChart(chart);
                    }
                    Place(page, placed);
                }
            }
        }

        private StiPage NewPage(StiPage template)
        {
            StiPage page = new StiPage();
            page.Name = template.Name;
            page.Width = template.Width;
            page.Height = template.Height;
            page.Margins = template.Margins;
            RenderedPages.Add(page);
            return page;
        }

        private static void Place(StiPage page, StiComponent component)
        {
            component.Page = page;
            page.Components.Add(component);
        }

        private IEnumerable<DataRow> GetRows(StiDataBand band)
        {
            DataTable table = Dictionary.GetDataSource(band.DataSourceName);
            if (table == null)
            {
                return new DataRow[0];
            }
            List<string> sort = band.Sort.Where(s => table.Columns.Contains(s.Split(' ')[0])).ToList();
            if (sort.Count == 0)
            {
                return table.Rows.Cast<DataRow>();
            }
            DataView view = new DataView(table);
            view.Sort = string.Join(",", sort);
            return view.Cast<DataRowView>().Select(v => v.Row);
        }

        /// <summary>Replaces each {Source.Column} by the row's value (or the first row of the source).</summary>
        private string Evaluate(string text, string sourceName, DataRow row)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            return s_expression.Replace(text, match =>
            {
                DataRow current = row;
                if (current == null || match.Groups[1].Value != sourceName)
                {
                    DataTable table = Dictionary.GetDataSource(match.Groups[1].Value);
                    current = table != null && table.Rows.Count > 0 ? table.Rows[0] : null;
                }
                string column = match.Groups[2].Value;
                if (current == null || !current.Table.Columns.Contains(column))
                {
                    return string.Empty;
                }
                return Convert.ToString(current[column]);
            });
        }

        private void FillChart(StiChart chart)
        {
            DataTable table = Dictionary.GetDataSource(chart.DataSourceName);
            foreach (StiSplineSeries series in chart.Series)
            {
                series.Arguments.Clear();
                series.Values.Clear();
                if (table == null || !table.Columns.Contains(series.ValueDataColumn))
                {
                    continue;
                }
                foreach (DataRow row in table.Rows)
                {
                    double value;
                    if (!double.TryParse(Convert.ToString(row[series.ValueDataColumn]), out value))
                    {
                        continue;
                    }
                    series.Values.Add(value);
                    series.Arguments.Add(table.Columns.Contains(series.ArgumentDataColumn) ? Convert.ToString(row[series.ArgumentDataColumn]) : series.Arguments.Count.ToString());
                }
            }
        }
    }
}
