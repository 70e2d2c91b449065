/*
 * A WPF value converter that indents a TreeViewItem with a left margin of Length times its depth,
 * and gives anything else a zero margin. With Length 19 at depth 2, the margin is 38. Converting
 * back throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace WelneTro.ReportManage
{
    public class ReportMarginMultiplierConverter : IValueConverter
    {
        public double Length { get; set; }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            TreeViewItem item = value as TreeViewItem;
            if (item == null)
                return new Thickness(0);
            return new Thickness(Length * item.GetDepth(), 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
