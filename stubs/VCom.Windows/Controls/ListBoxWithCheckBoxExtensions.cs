// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// ListBoxWithCheckBox.SetItem(item, isChecked, isAlwaysChecked), which adds a row that stays checked.
using System.ComponentModel;
using System.Linq;

namespace VCom.Windows
{
    public static class ListBoxWithCheckBoxExtensions
    {
        /// <summary>Adds a row for the item, or sets its check; with <paramref name="isAlwaysChecked"/> the row is checked and clearing it checks it again.</summary>
        public static void SetItem(this ListBoxWithCheckBox list, object item, bool isChecked, bool isAlwaysChecked)
        {
            list.SetItem(item, isChecked || isAlwaysChecked);
            if (!isAlwaysChecked)
            {
                return;
            }
            NameObjectItemViewModel row = item as NameObjectItemViewModel ?? list.ItemsSource.Cast<NameObjectItemViewModel>().First(m => Equals(m.DataItem, item));
            row.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "IsChecked" && !row.IsChecked)
                {
                    row.IsChecked = true;
                }
            };
        }
    }
}
