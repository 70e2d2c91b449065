/*
 * Picks the brush for an alarm row from a six-value WPF multi-binding. Only the fifth value (the
 * alarm) and the sixth (the filter type) pick the colour, through
 * AlarmShowManager.s_Single.GetCurrentAlarmFilterWayInfo. The other values are only checked for
 * being set, plus the two conversions to integers.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Media;
using WelneTro.UiObject;
using System.Globalization;
using WelneTro.Alarm.AlarmEventsList.WizarUserControl;

namespace WelneTro.Alarm.AlarmEventsList
{
    public class CardCondtionConvert : IMultiValueConverter
    {
        #region IMultiValueConverter 成员

        /// <summary>
        /// The values array must hold at least six entries, or indexing throws. If any of the six
        /// is still unset, the converter returns UnsetValue so the binding falls back to its own
        /// fallback value.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object vState = values[0];
            object vType = values[1];
            object vParent = values[2];
            object vIndex = values[3];
            object vAlarm = values[4];
            object vFilterType = values[5];
            if (vState == DependencyProperty.UnsetValue)
                return DependencyProperty.UnsetValue;
            if (vType == DependencyProperty.UnsetValue)
                return DependencyProperty.UnsetValue;
            if (vParent == DependencyProperty.UnsetValue)
                return DependencyProperty.UnsetValue;
            if (vIndex == DependencyProperty.UnsetValue)
                return DependencyProperty.UnsetValue;
            if (vAlarm == DependencyProperty.UnsetValue)
                return DependencyProperty.UnsetValue;
            if (vFilterType == DependencyProperty.UnsetValue)
                return DependencyProperty.UnsetValue;

            System.Convert.ToInt32(vState.ToString());
            System.Convert.ToInt32(vType.ToString());
            SolidColorBrush result = new SolidColorBrush(Colors.Black);
            // The as-cast yields null when the fifth value is not a UiAlarm, and that null alarm
            // is still passed on to the lookup.
            UiAlarm alarm = vAlarm as UiAlarm;

            string strFilterType = vFilterType.ToString();
            
            CustomTypeInfo customType = AlarmShowManager.s_Single.GetCurrentAlarmFilterWayInfo(strFilterType, alarm);
            // Black stays the result when no filter info matches, so rows with no configured
            // colour draw black.
            if (customType != null)
            {
                result = customType.Color;
            }
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue as object[];
        }

        #endregion
    }
}
