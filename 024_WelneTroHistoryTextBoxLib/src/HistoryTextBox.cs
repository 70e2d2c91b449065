/*
 * An editable ComboBox that suggests text previously entered under an index name, using
 * HistoryMessage for storage. On Loaded it reads the stored entries into OriginalHistoryTextSource
 * and the bound HistoryTextSource, and it hooks the inner editable text box. It also arranges for
 * the current Text to be saved on Unloaded when ShouldDoRecord is set. Typing narrows
 * HistoryTextSource to the stored entries that contain the text and opens the drop-down. Each item
 * container's template button named Close deletes that entry from the file and reloads the list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace WelneTro.HistoryTextBoxLib
{
    public class HistoryTextBox : ComboBox
    {
        #region Property
        /// <summary>
        /// Items shown in the drop-down; Init binds ItemsSource to this property, so assigning a
        /// new collection changes what is listed.
        /// </summary>
        public static readonly DependencyProperty HistoryTextSourceProperty = DependencyProperty.Register(
            "HistoryTextSource", typeof(ObservableCollection<string>), typeof(HistoryTextBox), new UIPropertyMetadata(null));

        public ObservableCollection<string> HistoryTextSource
        {
            get { return (ObservableCollection<string>)GetValue(HistoryTextSourceProperty); }
            set { SetValue(HistoryTextSourceProperty, value); }
        }

        /// <summary>
        /// Key passed to HistoryMessage; while it is empty, loading, saving and deleting are all
        /// skipped.
        /// </summary>
        public static readonly DependencyProperty IndexNameProperty = DependencyProperty.Register(
            "IndexName", typeof(string), typeof(HistoryTextBox), new UIPropertyMetadata(""));
        public string IndexName
        {
            get { return (string)GetValue(IndexNameProperty); }
            set { SetValue(IndexNameProperty, value); }
        }

        public static readonly DependencyProperty ShouldDoRecordProperty = DependencyProperty.Register(
             "ShouldDoRecord", typeof(bool), typeof(HistoryTextBox), new UIPropertyMetadata(false));
        public bool ShouldDoRecord
        {
            get { return (bool)GetValue(ShouldDoRecordProperty); }
            set { SetValue(ShouldDoRecordProperty, value); }
        }
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register(
        "MaxLength", typeof(int), typeof(HistoryTextBox), new UIPropertyMetadata(0));
        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }
        /// <summary>
        /// Full unfiltered list as read from the file; filtering always selects from it, so
        /// narrowing the shown list never drops stored entries.
        /// </summary>
        public ObservableCollection<string> OriginalHistoryTextSource { get; set; } 
        #endregion

        #region ProtecedFunction

        #region GetContainerForItemOverride
        
        /// <summary>
        /// 重写此方法,获取当前项里包含的 close按钮
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            var item = base.GetContainerForItemOverride();
            var comboxBoxItem = item as ComboBoxItem;
            if (comboxBoxItem != null)
            {
                // The item's template is not applied yet, so the Close button lookup waits until
                // the container has loaded.
                comboxBoxItem.Loaded += comboBoxItem_Loaded;
            }
            return item;
        }


        private void comboBoxItem_Loaded(object sender, RoutedEventArgs e)
        {
            var comboxBoxItem = sender as ComboBoxItem;
            if (comboxBoxItem != null)
            {
                // Unsubscribed first so that a container loaded again does not attach a second
                // Click handler.
                comboxBoxItem.Loaded -= comboBoxItem_Loaded;
                var btnClose = comboxBoxItem.Template.FindName("Close", comboxBoxItem) as Button;
                if (btnClose != null)
                {
                    btnClose.Click += btnClose_Click;
                }
            }
        }

        #endregion

        #endregion

        #region Constructor
        public HistoryTextBox()
        {
            Init();
        } 
        #endregion

        #region Function
        public void Init()
        {
            IsReadOnly = false;
            IsEditable = true;

            // Looked up by key in the application resources; a missing key gives null through the
            // cast, and the control falls back to its default style.
            Style = Application.Current.Resources["HistoryTextBoxComboBoxStyle"] as Style;

            MouseDoubleClick += new MouseButtonEventHandler(HistoryTextBox_MouseDoubleClick);
            Name = "historyTextBox";
            IsTextSearchEnabled = false;

            // Binds ItemsSource to this control's own HistoryTextSource, so every reassignment of
            // that property refreshes the items.
            this.SetBinding(ComboBox.ItemsSourceProperty, new Binding("HistoryTextSource") { Source = this });

            Loaded += new RoutedEventHandler(HistoryTextBox_Loaded);
        }

        private void HistoryTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // IndexName must already be set when the control loads, or no history is read.
            if (!string.IsNullOrEmpty(IndexName))
            {
                OriginalHistoryTextSource = HistoryMessage.GetRecordXml(IndexName);
                HistoryTextSource = OriginalHistoryTextSource;
            }

            Unloaded += new RoutedEventHandler(HistoryTextBox_Unloaded);

            // PART_EditableTextBox is the standard name of the text box part in an editable
            // ComboBox template.
            TextBox tb = Template.FindName("PART_EditableTextBox", this) as TextBox;
            if (null != tb)
            {
                tb.TextChanged += new TextChangedEventHandler(textBox_TextChanged);
            }
        }

        private void HistoryTextBox_Unloaded(object sender, RoutedEventArgs e)
        {
            UpdateHistoryText();
        }

        /// <summary>
        /// SaveRecordXml moves an existing identical entry to the newest position and ignores empty
        /// or whitespace-only text.
        /// </summary>
        private void UpdateHistoryText()
        {
            if (ShouldDoRecord)
            {
                if (!string.IsNullOrEmpty(IndexName))
                {
                    HistoryMessage.SaveRecordXml(IndexName, Text);
                }
            }
        }

        void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (null != tb)
            {
                var selectionStart = tb.SelectionStart;
                // Detached while the list is swapped because replacing ItemsSource can rewrite the
                // box's text, and the reassignment of tb.Text below would otherwise re-enter this
                // handler.
                tb.TextChanged -= textBox_TextChanged;

                string s = tb.Text ?? string.Empty;

                if (!string.IsNullOrEmpty(s) && OriginalHistoryTextSource != null && OriginalHistoryTextSource.Count > 0)
                {
                    // Culture-sensitive, case-sensitive substring match: typing "ab" keeps "abc"
                    // and "xab". If nothing matches, the previously shown list stays unchanged.
                    var listItem = from et in OriginalHistoryTextSource where !(et.IndexOf(Text ?? string.Empty) == -1) select et;
                    if (listItem.Count() > 0)
                    {
                        var lstItem = new ObservableCollection<string>();
                        foreach (var item in listItem)
                        {
                            lstItem.Add(item);
                        }

                        HistoryTextSource = lstItem;
                    }
                }
                else
                {
                    // Empty text restores the full list.
                    HistoryTextSource = OriginalHistoryTextSource;
                }

                ShowDrowDown();

                // Puts back the typed text and caret position, which the list swap and the
                // drop-down opening may have changed.
                tb.Text = s;
                tb.SelectionStart = selectionStart;
                tb.TextChanged += textBox_TextChanged;
            }
        }


        void HistoryTextBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ShowDrowDown();
        }

        void ShowDrowDown()
        {
            if (!IsDropDownOpen)
            {
                IsDropDownOpen = true;
            }
        }

        void btnClose_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(IndexName))
                return;
            var value = "";
            var control = sender as Control;
            if (control != null)
            {
                // Each item's DataContext is the history string it displays, so that string
                // identifies the entry to delete.
                value = control.DataContext.ToString();
                if (!string.IsNullOrEmpty(value))
                {
                    HistoryMessage.DeleteRecord(IndexName, value);
                    OriginalHistoryTextSource = HistoryMessage.GetRecordXml(IndexName);
                    HistoryTextSource = OriginalHistoryTextSource;
                }
            }
        }
        #endregion
    }
}
