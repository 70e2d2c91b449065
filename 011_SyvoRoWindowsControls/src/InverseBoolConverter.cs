/*
 * Negates a boolean for one-way bindings; Convert throws if the value is null or not a bool, and
 * ConvertBack always throws NotSupportedException.
 */
using System;
using System.Windows.Data;

namespace SyvoRo.Windows.Controls
{
    public class InverseBoolConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !((bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion IValueConverter Members
    }
}
