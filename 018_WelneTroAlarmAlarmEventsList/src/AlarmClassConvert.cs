/*
 * Turns an alarm class ID and a server name from a multi-binding into the display name of that
 * alarm class, using AlarmEventRecord.GetAlarmClassDesc for the lookup.
 */
using System;
using System.Windows;
using System.Windows.Data;
using VCom.Windows;
using WelneTro.Utility.MultiLanguage;
using WelneTro.Alarm.AlarmEventsList.Utility;

namespace WelneTro.Alarm.AlarmEventsList
{
    public class AlarmClassConvert : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object alarmClassID = values[0];
            object serverName = values[1];

            // If either input is still unset, the bindings are not resolved yet; returning
            // UnsetValue lets WPF use the binding's fallback instead of showing text.
            if (alarmClassID == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            if (serverName == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            int alarmClassIDValue = System.Convert.ToInt32(alarmClassID);
            if (null == serverName)
            {
                return MultiLanguageHelper.GetMultiLanguage("AlarmClassConvert.ServerNameIsNull", typeof(AlarmClassConvert));
            }
            
            string serverNameString = serverName.ToString();
            return AlarmEventRecord.GetAlarmClassDesc(alarmClassIDValue, serverNameString);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // The as-cast yields null because UnsetValue is not an object array.
            return DependencyProperty.UnsetValue as object[];
        }
    }
}
