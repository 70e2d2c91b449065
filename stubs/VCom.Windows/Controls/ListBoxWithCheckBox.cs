// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// ListBoxWithCheckBox, its checkable multi-column list (a thin subclass of WPF's ListView), and
// NameObjectItemViewModel, the row wrapper it holds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace VCom.Windows
{
    /// <summary>One row of a ListBoxWithCheckBox: the data item and whether it is checked.</summary>
    public class NameObjectItemViewModel : INotifyPropertyChanged
    {
        bool m_IsChecked;
        int m_Index;

        public NameObjectItemViewModel(object dataItem, bool isChecked = false)
        {
            DataItem = dataItem;
            m_IsChecked = isChecked;
        }

        public object DataItem { get; set; }

        public bool IsChecked
        {
            get { return m_IsChecked; }
            set
            {
                if (m_IsChecked != value)
                {
                    m_IsChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }

        /// <summary>The row's number, from 1.</summary>
        public int Index
        {
            get { return m_Index; }
            internal set
            {
                m_Index = value;
                OnPropertyChanged("Index");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    /// <summary>A list whose rows carry a check box; the checked rows are its SelectedItems.</summary>
    public class ListBoxWithCheckBox : ListView
    {
        /// <summary>The list's rows (its DataContext).</summary>
        public class CommunityViewModel
        {
            public CommunityViewModel()
            {
                Members = new ObservableCollection<NameObjectItemViewModel>();
            }

            public ObservableCollection<NameObjectItemViewModel> Members { get; private set; }
        }

        public static readonly DependencyProperty EnableSearchProperty = DependencyProperty.Register("EnableSearch", typeof(bool), typeof(ListBoxWithCheckBox));
        public static readonly DependencyProperty SelectedCountColorProperty = DependencyProperty.Register("SelectedCountColor", typeof(Brush), typeof(ListBoxWithCheckBox));
        public static readonly DependencyProperty SelectedBackgroundProperty = DependencyProperty.Register("SelectedBackground", typeof(Brush), typeof(ListBoxWithCheckBox));
        public static readonly DependencyProperty SelectedForegroundProperty = DependencyProperty.Register("SelectedForeground", typeof(Brush), typeof(ListBoxWithCheckBox));
        public static readonly DependencyProperty HoverBackgroundProperty = DependencyProperty.Register("HoverBackground", typeof(Brush), typeof(ListBoxWithCheckBox));
        public static readonly DependencyProperty SelectTextColorProperty = DependencyProperty.Register("SelectTextColor", typeof(Brush), typeof(ListBoxWithCheckBox));
        public static readonly DependencyProperty CommunityHeaderTemplateProperty = DependencyProperty.Register("CommunityHeaderTemplate", typeof(DataTemplate), typeof(ListBoxWithCheckBox));
        public static readonly DependencyProperty ItemStyleProperty = DependencyProperty.Register("ItemStyle", typeof(Style), typeof(ListBoxWithCheckBox),
            new PropertyMetadata(null, (d, e) => ((ListBoxWithCheckBox)d).ItemContainerStyle = e.NewValue as Style));

        readonly CommunityViewModel m_Community = new CommunityViewModel();
        readonly GridView m_View = new GridView();

        public ListBoxWithCheckBox()
        {
            DataContext = m_Community;
            ItemsSource = m_Community.Members;
            View = m_View;
            SelectionMode = SelectionMode.Single;
            FrameworkElementFactory check = new FrameworkElementFactory(typeof(CheckBox));
            check.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsChecked") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            m_View.Columns.Add(new GridViewColumn { Width = 30, CellTemplate = new DataTemplate { VisualTree = check } });
        }

        public event EventHandler<EventArgs> SelectedItemsChanged;

        public bool EnableSearch
        {
            get { return (bool)GetValue(EnableSearchProperty); }
            set { SetValue(EnableSearchProperty, value); }
        }

        public Brush SelectedCountColor
        {
            get { return (Brush)GetValue(SelectedCountColorProperty); }
            set { SetValue(SelectedCountColorProperty, value); }
        }

        public Brush SelectedBackground
        {
            get { return (Brush)GetValue(SelectedBackgroundProperty); }
            set { SetValue(SelectedBackgroundProperty, value); }
        }

        public Brush SelectedForeground
        {
            get { return (Brush)GetValue(SelectedForegroundProperty); }
            set { SetValue(SelectedForegroundProperty, value); }
        }

        public Brush HoverBackground
        {
            get { return (Brush)GetValue(HoverBackgroundProperty); }
            set { SetValue(HoverBackgroundProperty, value); }
        }

        public Brush SelectTextColor
        {
            get { return (Brush)GetValue(SelectTextColorProperty); }
            set { SetValue(SelectTextColorProperty, value); }
        }

        public DataTemplate CommunityHeaderTemplate
        {
            get { return (DataTemplate)GetValue(CommunityHeaderTemplateProperty); }
            set { SetValue(CommunityHeaderTemplateProperty, value); }
        }

        public Style ItemStyle
        {
            get { return (Style)GetValue(ItemStyleProperty); }
            set { SetValue(ItemStyleProperty, value); }
        }

        /// <summary>Whether the columns follow their content's width.</summary>
        public bool IsColumWidthAutoFit { get; set; }

        /// <summary>The checked rows.</summary>
        public new List<NameObjectItemViewModel> SelectedItems
        {
            get { return m_Community.Members.Where(m => m.IsChecked).ToList(); }
        }

        /// <summary>The data items of the checked rows.</summary>
        public List<object> SelectedDataItem
        {
            get { return m_Community.Members.Where(m => m.IsChecked).Select(m => m.DataItem).ToList(); }
        }

        /// <summary>The data items of all rows.</summary>
        public List<object> DataItems
        {
            get { return m_Community.Members.Select(m => m.DataItem).ToList(); }
        }

        /// <summary>The highlighted row.</summary>
        public NameObjectItemViewModel CurrentSelectedItem
        {
            get { return SelectedItem as NameObjectItemViewModel; }
            set { SelectedItem = value; }
        }

        /// <summary>Adds a column showing <paramref name="bindingPath"/> of each row (e.g. "DataItem.Name").</summary>
        public void AddField(string header, string bindingPath, double width = double.NaN)
        {
            m_View.Columns.Add(new GridViewColumn { Header = header, DisplayMemberBinding = new Binding(bindingPath), Width = IsColumWidthAutoFit ? double.NaN : width });
        }

        /// <summary>Adds a column with the row numbers.</summary>
        public void AddOrderField(string header, double width)
        {
            m_View.Columns.Insert(1, new GridViewColumn { Header = header, DisplayMemberBinding = new Binding("Index"), Width = width });
        }

        /// <summary>Adds a row for the item, or sets the check of its row.</summary>
        public void SetItem(object item, bool isChecked = false)
        {
            NameObjectItemViewModel row = Find(item);
            if (row != null)
            {
                row.IsChecked = isChecked;
                return;
            }
            Add(item as NameObjectItemViewModel ?? new NameObjectItemViewModel(item, isChecked));
        }

        /// <summary>Puts these rows (row wrappers or data items) in place of the list's.</summary>
        public void SetItems(IEnumerable items)
        {
            ClearRows();
            if (items != null)
            {
                foreach (object item in items)
                {
                    Add(item as NameObjectItemViewModel ?? new NameObjectItemViewModel(item));
                }
            }
            RaiseSelectedItemsChanged();
        }

        public void SetItemIsChecked(object item, bool isChecked)
        {
            NameObjectItemViewModel row = Find(item);
            if (row != null)
            {
                row.IsChecked = isChecked;
            }
        }

        public void DeleteItem(object item)
        {
            NameObjectItemViewModel row = Find(item);
            if (row != null)
            {
                Remove(row);
                RaiseSelectedItemsChanged();
            }
        }

        /// <summary>Removes the checked rows.</summary>
        public void DeleteSelectedItem()
        {
            foreach (NameObjectItemViewModel row in SelectedItems)
            {
                Remove(row);
            }
            RaiseSelectedItemsChanged();
        }

        public void Clear()
        {
            ClearRows();
            RaiseSelectedItemsChanged();
        }

        public void ScrollToItem(object item)
        {
            NameObjectItemViewModel row = Find(item);
            if (row != null)
            {
                ScrollIntoView(row);
            }
        }

        NameObjectItemViewModel Find(object item)
        {
            NameObjectItemViewModel row = item as NameObjectItemViewModel;
            if (row != null && m_Community.Members.Contains(row))
            {
                return row;
            }
            return m_Community.Members.FirstOrDefault(m => Equals(m.DataItem, item));
        }

        void Add(NameObjectItemViewModel row)
        {
            row.PropertyChanged += Row_PropertyChanged;
            m_Community.Members.Add(row);
            row.Index = m_Community.Members.Count;
        }

        void Remove(NameObjectItemViewModel row)
        {
            row.PropertyChanged -= Row_PropertyChanged;
            m_Community.Members.Remove(row);
            for (int i = 0; i < m_Community.Members.Count; i++)
            {
                m_Community.Members[i].Index = i + 1;
            }
        }

        void ClearRows()
        {
            foreach (NameObjectItemViewModel row in m_Community.Members)
            {
                row.PropertyChanged -= Row_PropertyChanged;
            }
            m_Community.Members.Clear();
        }

        void Row_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked")
            {
                RaiseSelectedItemsChanged();
            }
        }

        void RaiseSelectedItemsChanged()
        {
            EventHandler<EventArgs> handler = SelectedItemsChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
