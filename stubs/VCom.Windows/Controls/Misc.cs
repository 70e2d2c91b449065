// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// small helpers its callers use: the Editor check boxes, DragDropAdorner, the MultiText markup
// extension, GridHelper's attached grid layout, DialogButtonStyle.
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

namespace VCom.Windows.Editor
{
    public class CheckBox : System.Windows.Controls.CheckBox
    {
    }

    public class IconCheckBox : System.Windows.Controls.CheckBox
    {
    }

    public class RadioButton : System.Windows.Controls.RadioButton
    {
    }
}

namespace VCom.Windows.DragDrop
{
    /// <summary>Draws a picture of the dragged element at the mouse over the adorned element.</summary>
    public class DragDropAdorner : Adorner
    {
        readonly UIElement m_Dragged;
        readonly Point m_Offset;
        Point m_Position;
        AdornerLayer m_Layer;

        public DragDropAdorner(UIElement adornedElement, UIElement dragged, Point offset)
            : base(adornedElement)
        {
            m_Dragged = dragged;
            m_Offset = offset;
            IsHitTestVisible = false;
            m_Layer = AdornerLayer.GetAdornerLayer(adornedElement);
            if (m_Layer != null)
            {
                m_Layer.Add(this);
            }
        }

        /// <summary>Whether a line is drawn under the picture.</summary>
        public bool IsShowLine { get; set; }

        public void SetMousePosition(Point position)
        {
            m_Position = position;
            InvalidateVisual();
        }

        /// <summary>Removes the picture.</summary>
        public void Clear()
        {
            if (m_Layer != null)
            {
                m_Layer.Remove(this);
                m_Layer = null;
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (m_Dragged == null)
            {
                return;
            }
            Rect rect = new Rect(new Point(m_Position.X - m_Offset.X, m_Position.Y - m_Offset.Y), m_Dragged.RenderSize);
            drawingContext.PushOpacity(0.6);
            drawingContext.DrawRectangle(new VisualBrush(m_Dragged), null, rect);
            drawingContext.Pop();
            if (IsShowLine)
            {
                drawingContext.DrawLine(new Pen(Brushes.Black, 1), rect.BottomLeft, new Point(AdornedElement.RenderSize.Width, rect.Bottom));
            }
        }
    }
}

namespace VCom.Windows
{
    /// <summary>The text of a language key: the application resource of that key, else the key.</summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class MultiText : MarkupExtension
    {
        public MultiText()
        {
        }

        public MultiText(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            object value = Application.Current != null && Text != null ? Application.Current.TryFindResource(Text) : null;
            return value as string ?? Text;
        }
    }

    /// <summary>Attached properties laying out a Grid from text: Rows="67,Auto", Columns="*,*".</summary>
    public static class GridHelper
    {
        public static readonly DependencyProperty RowCountProperty = DependencyProperty.RegisterAttached("RowCount", typeof(int), typeof(GridHelper), new PropertyMetadata(0, (d, e) => SetDefinitions(d as System.Windows.Controls.Grid, true, (int)e.NewValue, null)));
        public static readonly DependencyProperty ColumnCountProperty = DependencyProperty.RegisterAttached("ColumnCount", typeof(int), typeof(GridHelper), new PropertyMetadata(0, (d, e) => SetDefinitions(d as System.Windows.Controls.Grid, false, (int)e.NewValue, null)));
        public static readonly DependencyProperty RowsProperty = DependencyProperty.RegisterAttached("Rows", typeof(string), typeof(GridHelper), new PropertyMetadata(null, (d, e) => SetDefinitions(d as System.Windows.Controls.Grid, true, 0, e.NewValue as string)));
        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.RegisterAttached("Columns", typeof(string), typeof(GridHelper), new PropertyMetadata(null, (d, e) => SetDefinitions(d as System.Windows.Controls.Grid, false, 0, e.NewValue as string)));
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(GridHelper), new PropertyMetadata(0, (d, e) => System.Windows.Controls.Grid.SetRow((UIElement)d, (int)e.NewValue)));
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(GridHelper), new PropertyMetadata(0, (d, e) => System.Windows.Controls.Grid.SetColumn((UIElement)d, (int)e.NewValue)));

        public static int GetRowCount(DependencyObject d) { return (int)d.GetValue(RowCountProperty); }
        public static void SetRowCount(DependencyObject d, int value) { d.SetValue(RowCountProperty, value); }
        public static int GetColumnCount(DependencyObject d) { return (int)d.GetValue(ColumnCountProperty); }
        public static void SetColumnCount(DependencyObject d, int value) { d.SetValue(ColumnCountProperty, value); }
        public static string GetRows(DependencyObject d) { return (string)d.GetValue(RowsProperty); }
        public static void SetRows(DependencyObject d, string value) { d.SetValue(RowsProperty, value); }
        public static string GetColumns(DependencyObject d) { return (string)d.GetValue(ColumnsProperty); }
        public static void SetColumns(DependencyObject d, string value) { d.SetValue(ColumnsProperty, value); }
        public static int GetRow(DependencyObject d) { return (int)d.GetValue(RowProperty); }
        public static void SetRow(DependencyObject d, int value) { d.SetValue(RowProperty, value); }
        public static int GetColumn(DependencyObject d) { return (int)d.GetValue(ColumnProperty); }
        public static void SetColumn(DependencyObject d, int value) { d.SetValue(ColumnProperty, value); }

        static void SetDefinitions(System.Windows.Controls.Grid grid, bool rows, int count, string sizes)
        {
            if (grid == null)
            {
                return;
            }
            string[] parts = string.IsNullOrEmpty(sizes) ? new string[0] : sizes.Split(',');
            int n = Math.Max(count, parts.Length);
            if (rows)
            {
                n = Math.Max(n, grid.RowDefinitions.Count);
            }
            else
            {
                n = Math.Max(n, grid.ColumnDefinitions.Count);
            }
            GridLengthConverter converter = new GridLengthConverter();
            for (int i = 0; i < n; i++)
            {
                GridLength length = i < parts.Length ? (GridLength)converter.ConvertFromInvariantString(parts[i].Trim()) : new GridLength(1, GridUnitType.Star);
                if (rows)
                {
                    if (i >= grid.RowDefinitions.Count)
                    {
                        grid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition());
                    }
                    if (i < parts.Length)
                    {
                        grid.RowDefinitions[i].Height = length;
                    }
                }
                else
                {
                    if (i >= grid.ColumnDefinitions.Count)
                    {
                        grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition());
                    }
                    if (i < parts.Length)
                    {
                        grid.ColumnDefinitions[i].Width = length;
                    }
                }
            }
        }
    }

    /// <summary>The buttons of a message box (as UiMessageButtons).</summary>
    public enum DialogButtonStyle
    {
        OK = UiMessageButtons.OK,
        OKCancel = UiMessageButtons.OKCancel,
    }
}
