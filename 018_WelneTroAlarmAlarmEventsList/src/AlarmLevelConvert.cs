/*
 * Multi-value converter that turns the numeric alarm level in the first bound value into localized
 * level text for display; any further bound values are ignored, and ConvertBack returns null.
 */
using System;
using System.Windows.Data;
using System.Windows;
using WelneTro.Common;
using WelneTro.Utility.MultiLanguage;

namespace WelneTro.Alarm.AlarmEventsList
{
    /// <summary>
    /// 告警级别转换
    /// </summary>
    class AlarmLevelConvert : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // An unset first value passes through, so WPF uses the binding's fallback value
            // instead of converting.
            if (values[0] == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            string strLevel = "";
            
            // values[0] must be convertible to int, for example a boxed number or AlarmLevel.
            int level = System.Convert.ToInt32(values[0]);
            switch ((AlarmLevel)level)
            {
                case AlarmLevel.Low:
                    strLevel = WelneTro.Utility.MultiLanguage.Services.GetText(AlarmLevel.Low);
                    break;
                case AlarmLevel.Medium:
                    strLevel = WelneTro.Utility.MultiLanguage.Services.GetText(AlarmLevel.Medium);
                    break;
                case AlarmLevel.Severe:
                    strLevel = WelneTro.Utility.MultiLanguage.Services.GetText(AlarmLevel.Severe);
                    break;
                // None yields the empty string, while an undefined number (the default branch)
                // yields None's localized text.
                case AlarmLevel.None:
                    break;
                default:

                    strLevel = WelneTro.Utility.MultiLanguage.Services.GetText(AlarmLevel.None);
                    break;
            }

            return strLevel;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // UnsetValue is not an object[], so the as-cast always returns null.
            return DependencyProperty.UnsetValue as object[];
        }
    }
}
