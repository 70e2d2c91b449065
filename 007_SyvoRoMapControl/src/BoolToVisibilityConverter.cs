/*
 * Maps a nullable bool to a Visibility and back: true is Visible, false is Collapsed, and null or
 * a non-bool is Hidden. ConvertBack inverts this, so the three states survive a round trip.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// Bool值到Visibility转换类
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool? bValue = value as bool?;
            // A null or non-bool value takes the third state, Hidden, which keeps the element's
            // layout space, unlike Collapsed.
            if (bValue == null)
                return Visibility.Hidden;
            if (bValue.Value == true && bValue != null)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility? visibility = value as Visibility?;

            if (visibility == null)
                return false;
            switch (visibility.Value)
            {
                // Hidden goes back to null, matching what Convert produced for it. Any other
                // value, in practice Collapsed, becomes false.
                case Visibility.Hidden:
                    return null;
                case Visibility.Visible:
                    return true;
                default:
                    return false;
            }
        }
    }
}
