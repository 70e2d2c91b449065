/*
 * Decides whether a tree item's checkbox is shown from three bound values: a show-checkbox flag, a
 * FilterItem list and the item's class id. With the flag off, the box is collapsed; with it on and
 * no list, it is visible. With a list, a filter for the exact class decides through its Enable.
 * Otherwise, the first filter marked IsControlSubs whose class is a base of the item's class
 * decides. If no filter applies, the box stays collapsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows;
using System.Collections;
using System.Globalization;
using WelneTro.Tree;
using WelneTro.UiObject;

namespace WelneTro.TypeConverterLib
{
    /// <summary>
    /// Description for TreeViewCheckBoxVisibilityConverterM.
    /// </summary>
    public class TreeViewCheckBoxVisibilityConverterM : IMultiValueConverter
    {
        public object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            if ( targetType != typeof( Visibility ) )
                throw new InvalidOperationException( "不是有效目标类型" );
            // Any value that is not yet resolved makes the whole result UnsetValue, before the
            // casts below can fail.
            foreach ( object o in values )
            {
                if ( o == DependencyProperty.UnsetValue )
                    return o;
            }

            bool IsShowCheckbox = (bool)values[0];
            IEnumerable<FilterItem> objectFilterList = ( values[1] as IEnumerable<FilterItem> );
            UiClassID objectClassId = (UiClassID)values[2];
            var result = Visibility.Collapsed;
            FilterItem filter = null;
            if ( IsShowCheckbox )
            {
                result = Visibility.Visible;
                if (objectFilterList != null)
                {
                    // Once a list is present, the default becomes collapsed. Example: a list
                    // holding only a filter for another, unrelated class leaves the box hidden.
                    result = Visibility.Collapsed;
                    filter = objectFilterList.Where( m => m.ClassaID == (int) objectClassId ).FirstOrDefault();
                    //如果是该类对象的过滤器设置，按此设置显示多选框
                    if ( filter != null )
                    {
                        if ( !filter.Enable )
                        {
                            result = Visibility.Collapsed;
                        }
                        else
                        {
                            result = Visibility.Visible;
                        }
                    }
                    // 如果不是该类对象的过滤器设置，看看该对象及其是否是过滤器项的子类，如果是，看看包括子类是否可用
                    else
                    {
                        var subFilterList = objectFilterList.Where( m => m.IsControlSubs );
                        // List order matters: only the first matching base-class filter is
                        // consulted.
                        foreach ( var item in subFilterList )
                        {
                            if ( UiNameObject.IsDerivedFrom( objectClassId, (UiClassID) item.ClassaID ) )
                            {
                                if ( !item.Enable )
                                {
                                    result = Visibility.Collapsed;
                                    break;
                                }
                                else
                                {
                                    result = Visibility.Visible;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        public object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture )
        {
            // Returns a single UnsetValue, so nothing is written back to the sources.
            return new object[] { DependencyProperty.UnsetValue };
        }
    }
}
