/*
 * Turns a bound value into display text for WPF bindings, with the converter parameter choosing a
 * named transformation or else serving as a format string; ConvertBack returns the value
 * unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WelneTro.Reporting
{
    /// <summary>
    /// String format converter.
    /// </summary>
    public class StringFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null shows as empty text; with no parameter the value passes through as the original
            // object, not as a string.
            if (value == null)
            {
                return string.Empty;
            }

            if (parameter == null)
            {
                return value;
            }

            string stringValue = value.ToString();
            switch (parameter.ToString())
            {
                //Display in upper case
                case "ToUpper":
                    stringValue = stringValue.ToUpper(culture);
                    break;
                
                //Display in lowercase
                case "ToLower":
                    stringValue = stringValue.ToLower(culture);
                    break;

                //Number without decimals.
                case "TrimDecimal":
                    // Parsing the value's text throws on non-numeric input; 3.6 shows as "4".
                    stringValue = string.Format("{0:0.}", double.Parse(stringValue));
                    break;

                //Number with up to two decimals.
                case "DoublePrecisionDecimal":
                    // 2.50 shows as "2.5", 2.456 as "2.46".
                    stringValue = string.Format("{0:0.##}", double.Parse(stringValue));
                    break;

                //Format datetime and display.
                case "DateTime":
                    // Text that cannot be parsed as a date throws here.
                    stringValue = System.DateTime.Parse(stringValue).ToString("yyyy/MM/dd");
                    break;

                default:
                    // The value's text is argument 0, so "{0} kg" turns 5 into "5 kg".
                    stringValue = string.Format(parameter.ToString(), stringValue);
                    break;
            }
            return stringValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
