/*
 * Multi-value converter that returns the logical AND of exactly two boolean inputs. Any other
 * count or type yields UnsetValue, so the binding falls back to its defaults. Converting back
 * gives UnsetValue for both sources, so nothing is written back.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace WelneTro.TypeConverterLib
{
    public class TreeViewCheckBoxThreeStateConverterM : IMultiValueConverter
    {

        public object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            if(values != null && values.Length == 2
              && values[0] is bool
              && values[1] is bool) 
            {
            	bool isFirstCreate = (bool) values[0];
            	bool isLicenseChecked = (bool) values[1];
            	return isFirstCreate && isLicenseChecked;
            }
            return DependencyProperty.UnsetValue;
        }
        
        public object[] ConvertBack( object value,Type[] targetTypes, object parameter, CultureInfo culture )
        {
            return new object[]{ DependencyProperty.UnsetValue, DependencyProperty.UnsetValue } ;
        }
    }
}
