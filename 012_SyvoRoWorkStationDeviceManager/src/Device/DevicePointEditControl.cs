/*
 * Base editor for device points. It builds a two-column grid inside a vertically scrolling view
 * and fills it with label/editor rows for the fields all points share. Derived editors append
 * their own rows, wide rows and OK/Cancel buttons, in call order. The properties read and write
 * the controls directly and turn bad number text into 0, while ExitPage refuses to leave a wizard
 * page whose number is not an integer. The point-class combo box remembers a wanted class and
 * selects it by id when either it or the offered list is set, so the two can come in any order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VCom.Windows;
using WelneTro.UiMessage;
using WelneTro.UiObject;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// The fields every device point editor shows: name, number, point class, description, shown
    /// and output. Each editor adds its own rows below them; the caller reads the properties and
    /// writes the point.
    /// </summary>
    public class DevicePointEditControl : BaseUserControl, IWizardContent
    {
        /// <summary>
        /// Column 0 holds the labels, sized to the widest one; column 1 holds the editors and takes
        /// the rest of the width.
        /// </summary>
        private readonly Grid m_Grid = new Grid { Margin = new Thickness(5) };
        private readonly TextBox m_txtName = new TextBox();
        private readonly TextBox m_txtNumber = new TextBox { Text = "0" };
        private readonly ComboBox m_cmbClass = new ComboBox { DisplayMemberPath = "FullName" };
        private readonly TextBox m_txtDesc = new TextBox();
        private readonly CheckBox m_chkDisplay = new CheckBox { IsChecked = true };
        private readonly CheckBox m_chkOutput = new CheckBox();
        private readonly FrameworkElement m_OutputRow;
        private UiDevicePointClass m_SelectItem;

        public DevicePointEditControl()
        {
            m_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            m_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            this.Content = new ScrollViewer { Content = m_Grid, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            AddRow("名称:", m_txtName);
            AddRow("编号:", m_txtNumber);
            AddRow("点类型:", m_cmbClass);
            AddRow("描述:", m_txtDesc);
            AddRow("显示:", m_chkDisplay);
            // The label of this row is kept so OutputVisibility can hide the whole row, not only
            // the check box.
            m_OutputRow = AddRow("输出:", m_chkOutput);
        }

        /// <summary>
        /// Adds a label and its editor as the next row; returns the label.
        /// </summary>
        protected FrameworkElement AddRow(string label, FrameworkElement editor)
        {
            // The new row's index is the current row count, so rows stack in call order. The six
            // common rows come first because the base constructor runs before a derived editor
            // adds its rows.
            int row = m_Grid.RowDefinitions.Count;
            m_Grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            TextBlock text = new TextBlock { Text = label, Margin = new Thickness(0, 3, 8, 3), VerticalAlignment = VerticalAlignment.Center };
            editor.Margin = new Thickness(0, 3, 0, 3);
            Grid.SetRow(text, row);
            Grid.SetRow(editor, row);
            Grid.SetColumn(editor, 1);
            m_Grid.Children.Add(text);
            m_Grid.Children.Add(editor);
            return text;
        }

        /// <summary>
        /// Adds a control over both columns as the next row (OK/Cancel buttons, larger editors).
        /// </summary>
        protected void AddWideRow(FrameworkElement element, bool fill = false)
        {
            int row = m_Grid.RowDefinitions.Count;
            // With fill the row gets a star height and takes the grid's spare height; otherwise it
            // is sized to its content.
            m_Grid.RowDefinitions.Add(new RowDefinition { Height = fill ? new GridLength(1, GridUnitType.Star) : GridLength.Auto });
            element.Margin = new Thickness(0, 3, 0, 3);
            Grid.SetRow(element, row);
            Grid.SetColumnSpan(element, 2);
            m_Grid.Children.Add(element);
        }

        /// <summary>
        /// Adds OK and Cancel, which raise <paramref name="finished"/> with true or false.
        /// </summary>
        protected void AddOkCancel(Action<bool> finished)
        {
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            Button ok = new Button { Content = "确定", MinWidth = 75, Margin = new Thickness(0, 0, 8, 0), IsDefault = true };
            Button cancel = new Button { Content = "取消", MinWidth = 75, IsCancel = true };
            // IsDefault and IsCancel also let Enter and Escape press these buttons, so both keys
            // reach finished as well.
            ok.Click += (s, e) => finished(true);
            cancel.Click += (s, e) => finished(false);
            panel.Children.Add(ok);
            panel.Children.Add(cancel);
            AddWideRow(panel);
        }

        /// <summary>
        /// Shows the fields of an existing point.
        /// </summary>
        protected void ShowPoint(UiDevicePoint point)
        {
            // A new point (null) keeps the defaults: empty name, number 0, shown checked and
            // output unchecked.
            if (point == null)
            {
                return;
            }
            PointName = point.FullName;
            PointNumber = point.Index;
            Desc = point.Description;
            Display = point.NameObjectAttribute.TestAttribute(UiClassID.UiDevicePoint, ObjectPointAttributeDefine.IsShowContent);
            // Either direction flag counts as output, so a point with only IsOut set still checks
            // the box.
            Output = (point.Direction & (UiDevicePoint.IoDirection.Output | UiDevicePoint.IoDirection.IsOut)) != 0;
        }

        protected static int ToInt(string text)
        {
            int value;
            // Any text that is not a whole number, including empty text or "3.5", gives 0.
            return int.TryParse(text, out value) ? value : 0;
        }

        protected static float ToFloat(string text)
        {
            float value;
            // Parsed with the invariant culture, so "1.5" reads as 1.5 on any machine; "1,5" fails
            // and gives 0.
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f;
        }

        public string WizardContentTitle { get; set; }

        public virtual bool EnterPage(object initiator)
        {
            return true;
        }

        /// <summary>
        /// Refuses to leave the page while the number is not a whole number.
        /// </summary>
        public virtual bool ExitPage(object dataAccepter)
        {
            int number;
            // PointNumber would silently read such text as 0, so the page is held here instead.
            if (!int.TryParse(m_txtNumber.Text, out number))
            {
                UiMessageBox.ShowDialog("编号必须是整数!");
                return false;
            }
            return true;
        }

        public UiServerTcpCommunication Comm { get; set; }

        public string PointName
        {
            get { return m_txtName.Text.Trim(); }
            set { m_txtName.Text = value; }
        }

        public int PointNumber
        {
            get { return ToInt(m_txtNumber.Text); }
            set { m_txtNumber.Text = value.ToString(); }
        }

        public string Desc
        {
            get { return m_txtDesc.Text; }
            set { m_txtDesc.Text = value; }
        }

        public bool Display
        {
            get { return m_chkDisplay.IsChecked == true; }
            set { m_chkDisplay.IsChecked = value; }
        }

        public bool Output
        {
            get { return m_chkOutput.IsChecked == true; }
            set { m_chkOutput.IsChecked = value; }
        }

        public Visibility OutputVisibility
        {
            get { return m_OutputRow.Visibility; }
            set
            {
                m_OutputRow.Visibility = value;
                // With both the label and the check box collapsed, the Auto-height row has nothing
                // to size and takes no space.
                m_chkOutput.Visibility = value;
            }
        }

        /// <summary>
        /// The point classes offered (of the remote machine).
        /// </summary>
        public List<UiDevicePointClass> NameObjectData
        {
            get { return m_cmbClass.ItemsSource as List<UiDevicePointClass>; }
            set
            {
                m_cmbClass.ItemsSource = value;
                SelectClass();
            }
        }

        /// <summary>
        /// The chosen point class; set before or after NameObjectData, matched by id.
        /// </summary>
        public UiDevicePointClass SelectItem
        {
            // When no item matches yet (list not set, or no class with that id), the remembered
            // class is returned.
            get { return m_cmbClass.SelectedItem as UiDevicePointClass ?? m_SelectItem; }
            set
            {
                m_SelectItem = value;
                SelectClass();
            }
        }

        private void SelectClass()
        {
            List<UiDevicePointClass> list = NameObjectData;
            if (m_SelectItem != null && list != null)
            {
                // Matching by Id lets a class object from another list select its counterpart
                // here; with no match, SelectedItem becomes null.
                m_cmbClass.SelectedItem = list.FirstOrDefault(c => c.Id == m_SelectItem.Id);
            }
        }
    }
}
