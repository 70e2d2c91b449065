/*
 * Editor page for a numeric point. Below the common rows it adds units, display format, pulse
 * signal, thresholds, two saving schemes, a list of value descriptions and a conversion
 * expression. An existing point fills the controls once, in the constructor. The value
 * descriptions live in an observable collection that the list view shows and the Add, Edit and
 * Delete buttons change. EditValue never adds a second record for a value already listed, and
 * DicValueDescription turns the collection back into a dictionary. The numeric boxes read back
 * through ToInt, so unparsable text gives 0.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using VCom.Windows;
using WelneTro.UiMessage;
using WelneTro.UiObject;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// Wizard page of a numeric point: the common fields, conversion expression, units, value
    /// descriptions (edited in IntValueDescriptionDialog), thresholds, saving and display format.
    /// </summary>
    public class ValueDevicePoint : DevicePointEditControl
    {
        private readonly TextBox m_txtUnits = new TextBox();
        private readonly ComboBox m_cmbDisplayFormat = new ComboBox();
        private readonly CheckBox m_chkSignalType = new CheckBox();
        private readonly TextBox m_txtThreshold = new TextBox { Text = "0" };
        private readonly CheckBox m_chkSaveDataBase = new CheckBox();
        private readonly TextBox m_txtSaveintervalTime = new TextBox { Text = "0" };
        private readonly CheckBox m_chkPointSaveToDB = new CheckBox();
        private readonly TextBox m_txtSaveThreshold = new TextBox { Text = "0" };
        private readonly TextBox m_txtPointIntervalTime = new TextBox { Text = "0" };
        /// <summary>
        /// Bound as the ItemsSource of m_lstValues, so each add, remove or replace here shows in
        /// the list at once.
        /// </summary>
        private readonly ObservableCollection<ValueDecriptionRecord> m_Values = new ObservableCollection<ValueDecriptionRecord>();
        private readonly ListView m_lstValues = new ListView { Height = 90 };
        private readonly UiDevicePointConvertContainer m_Conversion;

        public event Action<bool> Finished;

        /// <summary>
        /// Edits <paramref name="nameObject"/> of device <paramref name="deviceId"/>.
        /// </summary>
        public ValueDevicePoint(UiNumericPoint nameObject, int deviceId, UiServerTcpCommunication comm)
            : this(comm, deviceId, nameObject)
        {
        }

        public ValueDevicePoint(UiServerTcpCommunication comm, int deviceId, UiNumericPoint nameObject = null)
        {
            Comm = comm;
            AddRow("单位:", m_txtUnits);
            AddRow("显示格式:", m_cmbDisplayFormat);
            // Item order matters: the selected index itself is the stored format, 0 for the first
            // item and 1 for the second.
            m_cmbDisplayFormat.Items.Add("整数");
            m_cmbDisplayFormat.Items.Add("小数");
            m_cmbDisplayFormat.SelectedIndex = 0;
            AddRow("脉冲信号:", m_chkSignalType);
            AddRow("阈值:", m_txtThreshold);
            AddRow("保存到数据库:", m_chkSaveDataBase);
            AddRow("保存间隔(秒):", m_txtSaveintervalTime);
            AddRow("按阈值保存:", m_chkPointSaveToDB);
            AddRow("保存阈值:", m_txtSaveThreshold);
            AddRow("保存时间间隔:", m_txtPointIntervalTime);
            AddRow("数值描述:", CreateValuesEditor());
            m_Conversion = new UiDevicePointConvertContainer(comm, nameObject, deviceId) { Height = 160 };
            AddRow("转换表达式:", m_Conversion);
            if (nameObject != null)
            {
                ShowPoint(nameObject);
                PointUnits = nameObject.Units;
                // DataType 1 selects the second item; any other value falls back to the first.
                m_cmbDisplayFormat.SelectedIndex = nameObject.DataType == 1 ? 1 : 0;
                // Only SignalType 1 checks the box; any other value leaves it clear.
                m_chkSignalType.IsChecked = nameObject.SignalType == 1;
                m_txtThreshold.Text = nameObject.Threshold.ToString();
                m_chkSaveDataBase.IsChecked = nameObject.SaveToDBCondition == "1";
                m_txtSaveintervalTime.Text = nameObject.IntervalTime.ToString();
                m_chkPointSaveToDB.IsChecked = nameObject.PointSaveToDB;
                m_txtSaveThreshold.Text = nameObject.SaveThreshold.ToString();
                m_txtPointIntervalTime.Text = nameObject.PointIntervalTime.ToString();
                // A point without descriptions leaves the list empty.
                if (nameObject.Values != null)
                {
                    foreach (KeyValuePair<int, string> value in nameObject.Values)
                    {
                        m_Values.Add(new ValueDecriptionRecord { IntValue = value.Key, ValueDescription = value.Value });
                    }
                }
                m_Conversion.Convert(nameObject.Conversion);
            }
        }

        public string Conversion
        {
            get { return m_Conversion.DevicePointExpress; }
        }

        public string PointUnits
        {
            get { return m_txtUnits.Text; }
            set { m_txtUnits.Text = value; }
        }

        /// <summary>
        /// 0 whole number, 1 decimal.
        /// </summary>
        public int DisplayFormat
        {
            // With nothing selected (index -1) the format reads as 0.
            get { return m_cmbDisplayFormat.SelectedIndex < 0 ? 0 : m_cmbDisplayFormat.SelectedIndex; }
        }

        /// <summary>
        /// true: pulse signal; false: 存在状态.
        /// </summary>
        public bool SignalType
        {
            get { return m_chkSignalType.IsChecked == true; }
        }

        public int PointThreshold
        {
            get { return ToInt(m_txtThreshold.Text); }
        }

        public bool SaveDataBase
        {
            get { return m_chkSaveDataBase.IsChecked == true; }
        }

        public int SaveintervalTime
        {
            get { return ToInt(m_txtSaveintervalTime.Text); }
        }

        public bool PointSaveToDB
        {
            get { return m_chkPointSaveToDB.IsChecked == true; }
        }

        public int SaveThreshold
        {
            get { return ToInt(m_txtSaveThreshold.Text); }
        }

        public int PointIntervalTime
        {
            get { return ToInt(m_txtPointIntervalTime.Text); }
        }

        /// <summary>
        /// The value descriptions as listed.
        /// </summary>
        public Dictionary<int, string> DicValueDescription
        {
            // The dictionary is built fresh on each read. ToDictionary throws if two records share
            // a value, and EditValue never creates such a pair because it replaces a listed value
            // instead of adding it.
            get { return m_Values.ToDictionary(v => v.IntValue, v => v.ValueDescription); }
        }

        /// <summary>
        /// The list of value descriptions with Add (a new value, or a new text for a listed one),
        /// Edit (the text of the selected value) and Delete.
        /// </summary>
        private FrameworkElement CreateValuesEditor()
        {
            GridView columns = new GridView();
            columns.Columns.Add(new GridViewColumn { Header = "数值", Width = 80, DisplayMemberBinding = new Binding("IntValue") });
            columns.Columns.Add(new GridViewColumn { Header = "描述", Width = 200, DisplayMemberBinding = new Binding("ValueDescription") });
            m_lstValues.View = columns;
            m_lstValues.ItemsSource = m_Values;

            Button add = new Button { Content = "添加", MinWidth = 60, Margin = new Thickness(0, 0, 5, 0) };
            Button edit = new Button { Content = "编辑", MinWidth = 60, Margin = new Thickness(0, 0, 5, 0) };
            Button delete = new Button { Content = "删除", MinWidth = 60 };
            // Passing null makes EditValue open an empty dialog in which the value can be typed.
            add.Click += (s, e) => EditValue(null);
            edit.Click += (s, e) =>
            {
                ValueDecriptionRecord record = m_lstValues.SelectedItem as ValueDecriptionRecord;
                // Edit does nothing while no row is selected, and Delete below behaves the same.
                if (record != null)
                {
                    EditValue(record);
                }
            };
            delete.Click += (s, e) =>
            {
                ValueDecriptionRecord record = m_lstValues.SelectedItem as ValueDecriptionRecord;
                if (record != null)
                {
                    m_Values.Remove(record);
                }
            };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 3, 0, 0) };
            buttons.Children.Add(add);
            buttons.Children.Add(edit);
            buttons.Children.Add(delete);
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(m_lstValues);
            return panel;
        }

        private void EditValue(ValueDecriptionRecord record)
        {
            IntValueDescriptionDialog dialog = new IntValueDescriptionDialog();
            dialog.Header = "数值描述";
            dialog.Width = 300;
            dialog.Height = 180;
            if (record != null)
            {
                dialog.IntValue = record.IntValue;
                dialog.ValueDescription = record.ValueDescription;
                // The value of an edited record is fixed, so the save below finds that same record
                // and replaces it.
                dialog.IsValueEditable = false;
            }
            // The callback runs when the dialog closes, and only OK changes the list.
            dialog.ShowDialog((sender, args) =>
            {
                if (dialog.DialogResult != VCom.Windows.DialogResult.OK)
                {
                    return;
                }
                // Looking up by value decides between replace and add. With 1 and 2 listed, adding
                // 2 with a new text replaces the record at index 1 and the count stays 2. Adding 3
                // appends a third record.
                ValueDecriptionRecord listed = m_Values.FirstOrDefault(v => v.IntValue == dialog.IntValue);
                ValueDecriptionRecord changed = new ValueDecriptionRecord { IntValue = dialog.IntValue, ValueDescription = dialog.ValueDescription };
                if (listed != null)
                {
                    // Replacing by index keeps the record's position and makes the collection
                    // raise a replace notification that the list view shows.
                    m_Values[m_Values.IndexOf(listed)] = changed;
                }
                else
                {
                    m_Values.Add(changed);
                }
            });
        }
    }
}
