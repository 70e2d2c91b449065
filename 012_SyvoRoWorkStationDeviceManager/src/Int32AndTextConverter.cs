/*
 * Two-way WPF value converter between a boxed int and its decimal text, returning
 * DependencyProperty.UnsetValue whenever the target type or the runtime type of the value does not
 * match exactly.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace SyvoRo.WorkStation.DeviceManager
{
    internal class Int32AndTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType == typeof(string) && value != null && value != DependencyProperty.UnsetValue && value.GetType() == typeof(int))
            {
                return value.ToString();
            }
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType == typeof(int) && value != null && value != DependencyProperty.UnsetValue && value.GetType() == typeof(string))
            {
                int relust = 0;
                // A failed parse is ignored and 0 is returned, so "12a" or an empty box binds back
                // as 0.
                int.TryParse(value.ToString(),out relust);
                return relust;
            }
            return DependencyProperty.UnsetValue;
        }
    }
}
