/*
 * A multi-value binding converter that passes a nullable check state through only when the second
 * bound value is true, and otherwise leaves the target property unset.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace WelneTro.TypeConverterLib
{
    /// <summary>
    /// 树型控件的特殊转换器
    /// </summary>
    [ValueConversion(typeof(Nullable<bool>), typeof(Nullable<bool>))]
    public class TreeViewCheckBoxIsCheckedConverterM:IMultiValueConverter
    {
        #region IMultiValueConverter 成员

        /// <summary>
        /// 转换方向的缺省实现
        /// </summary>
        /// <param name="values"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Only bool? targets are accepted, and any other target type throws.
            if (targetType != typeof(Nullable<bool>))
            {
                throw new InvalidOperationException("不是有效目标类型");
            }
            foreach (var value in values)
            {
                // Any unset input is returned unchanged before the casts below run.
                if (value == DependencyProperty.UnsetValue)
                {
                    return value;
                }
            }
            Nullable<bool> conditionvalue = (Nullable<bool>)values[0];
            bool istreeviewitem = (bool)values[1];
            if (istreeviewitem)
            {
                return conditionvalue;
            }

            // When values[1] is false, the result is UnsetValue, so the binding behaves as if the
            // converter produced no value.
            return System.Windows.DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// 转换回去的方向的缺省实现
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetTypes"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Writes the check state back to the first source and always true to the second.
            return new object[] { (Nullable<bool>)value, true };
        }

        #endregion
    }
}
