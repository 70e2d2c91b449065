/*
 * Collapses an item when its displayer wraps a name object whose class id appears in the UiClassID
 * array given as the converter parameter, and shows it otherwise. A null value, a missing or
 * non-array parameter, or a displayer that is not a name-object displayer yields Visible. A target
 * type other than Visibility yields null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Globalization;
using WelneTro.Common;
using WelneTro.UiObject;

namespace WelneTro.TypeConverterLib
{
    public class ItemDisplayerToVisibility : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (targetType != typeof(System.Windows.Visibility))
            {
                return null;
            }

            var visibility = System.Windows.Visibility.Visible;
            ItemDisplayer itemDisplayer = null;
            var idList = parameter as UiClassID[];

            if (value != null)
            {
                itemDisplayer = value as ItemDisplayer;
                if (idList != null && itemDisplayer.IsNameObjectDisplayer)
                {
                    var nameObjectDisplayer = itemDisplayer as WelneTro.Common.ItemNameObjectDisplayer;

                    // The first matching id decides, so duplicate ids in the list change nothing.
                    foreach (UiClassID id in idList)
                    {
                        if (nameObjectDisplayer.NameObject.ObjectClassId == id)
                        {
                            visibility = System.Windows.Visibility.Collapsed;
                            break;
                        }
                     }

                }
            }

            return visibility;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
