/*
 * Provides a wizard page where the user picks an alarm filter scheme for a machine and sets, for
 * each filter type in that scheme, a color, visibility, sound file, play type, play count and
 * sound format. The constructor fills cmbType with schemes from
 * AlarmEventManageCenter.s_AlarmFilterWayList and reselects the saved scheme.
 * cmbType_SelectionChanged then rebuilds the grid rows, merging saved settings matched by a 64-bit
 * key that packs the scheme id and the type id. Edits to one row's sound options are copied to the
 * other selected rows through PropertyChanged, with IsTriggerChange preventing re-entry.
 * SaveAlarmFilterWayInfo writes the chosen scheme id and every row back to AlarmShowManager under
 * the constructor's machine code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VCom.Windows;
using VCom.Windows.SystemDialogControl;
using VCom.Windows.UiDataGridViewControl;
using System.Collections.ObjectModel;
using SyvoRo.Windows.Controls;
using System.ComponentModel;
using WelneTro.Utility.SoundManage;
using WelneTro.Utility.MultiLanguage;
using WelneTro.Alarm.AlarmEventsList.WizarUserControl;

namespace WelneTro.Alarm.AlarmEventsList
{
    /// <summary>
    /// Interaction logic for AlarmColorSet.xaml
    /// </summary>
    public partial class AlarmColorSet : UserControl, IWizardContent
    {

        /// <summary>
        /// Rows shown in xdgCustomType. A new collection replaces this one on every scheme change,
        /// and SaveAlarmFilterWayInfo saves it as a list.
        /// </summary>
        private ObservableCollection<CustomTypeInfo> m_AlarmInfoSettingList = new ObservableCollection<CustomTypeInfo>();
        /// <summary>
        /// Schemes loaded into cmbType, keyed by scheme id, so a saved id can be turned back into
        /// the combo box item. Ids must be unique across all machines included, since Add throws on
        /// a repeated key.
        /// </summary>
        private Dictionary<int, AlarmFilterTypeInfo> m_AlarmFilterTypeInfoList = new Dictionary<int, AlarmFilterTypeInfo>();

        /// <summary>
        /// Key for reading and saving settings in AlarmShowManager. When it is empty, InitType
        /// lists the schemes of every machine.
        /// </summary>
        private string m_CurrentMachineCode = "";

        /// <summary>
        /// 当前报警显示类型信息
        /// </summary>
        private Dictionary<string, int> m_AlarmColorShowTypeList = new Dictionary<string, int>();
        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmColorSet"/> class.
        /// </summary>
        public AlarmColorSet(string machineCode)
        {
            InitializeComponent();
            m_CurrentMachineCode = machineCode;
            // Must run after InitializeComponent, because it fills cmbType, which the XAML
            // creates.
            InitType(machineCode);
            m_AlarmColorShowTypeList = AlarmShowManager.s_Single.GetSelectAlarmFilterWayId();
        }


        /// <summary>
        /// Holds each SoundPlayType value paired with its localized text. It stays null until
        /// InitType fills it.
        /// </summary>
        public static readonly DependencyProperty SourcePlayTypeListProperty =
            DependencyProperty.Register("SourcePlayTypeList", typeof(List<KeyValuePair<SoundPlayType, string>>), typeof(AlarmColorSet), new UIPropertyMetadata(null));
        public List<KeyValuePair<SoundPlayType, string>> SourcePlayTypeList
        {
            get { return (List<KeyValuePair<SoundPlayType, string>>)GetValue(SourcePlayTypeListProperty); }
            set { SetValue(SourcePlayTypeListProperty, value); }
        }

        /// <summary>
        /// Holds each AlarmSoundFormat value paired with its localized text. Like
        /// SourcePlayTypeList, it is set once in InitType.
        /// </summary>
        public static readonly DependencyProperty SoundFormatListProperty =
            DependencyProperty.Register("SoundFormatList", typeof(List<KeyValuePair<AlarmSoundFormat, string>>), typeof(AlarmColorSet), new UIPropertyMetadata(null));
        public List<KeyValuePair<AlarmSoundFormat, string>> SoundFormatList
        {
            get { return (List<KeyValuePair<AlarmSoundFormat, string>>)GetValue(SoundFormatListProperty); }
            set { SetValue(SoundFormatListProperty, value); }
        }

        /// <summary>
        /// Focuses an editable cell on mouse down, so the matching mouse-up handler can switch it
        /// into edit mode with a single click.
        /// </summary>
        private void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGridCell cellSender = sender as DataGridCell;
            if (cellSender != null && !cellSender.IsEditing && !cellSender.IsReadOnly)
            {
                if (!cellSender.IsFocused)
                {
                    cellSender.Focus();
                }
            }
        }

        /// <summary>
        /// Puts an editable cell into edit mode on release. Read-only cells and cells already
        /// editing are left as they are.
        /// </summary>
        private void DataGridCell_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DataGridCell cellSender = sender as DataGridCell;
            if (cellSender != null && !cellSender.IsEditing && !cellSender.IsReadOnly)
            {
                cellSender.IsEditing = true;
            }
        }

        #region IWizardContent

        public string WizardContentTitle
        {
            get;
            set;
        }

        public string WizardContentDescription
        {
            get;
            set;
        }

        /// <summary>
        /// Both page hooks return true unconditionally. The page has no entry or exit checks and
        /// saves only through SaveAlarmFilterWayInfo.
        /// </summary>
        public bool ExitPage(object dataAccepter)
        {
            return true;
        }

        public bool EnterPage(object initiator)
        {
            return true;
        }

        #endregion

        #region IWizardContent

        public Uri IconPath
        {
            get;
            set;
        }

        #endregion


        /// <summary>
        /// Adds all schemes of every machine when machineCode is empty, otherwise only the schemes
        /// stored under that exact key. The saved scheme is reselected only if its id is positive
        /// and was loaded here. Otherwise cmbType has no selection and the grid has no rows until
        /// the user picks a scheme.
        /// </summary>
        private void InitType(string machineCode)
        {
            m_AlarmFilterTypeInfoList = new Dictionary<int, AlarmFilterTypeInfo>();

            AlarmFilterTypeInfo filterType;
            foreach (var machineFilterWay in AlarmEventManageCenter.s_AlarmFilterWayList.Keys)
            {
                if (string.IsNullOrEmpty(machineCode) || machineFilterWay == machineCode)
                {
                    foreach (var filter in AlarmEventManageCenter.s_AlarmFilterWayList[machineFilterWay].Values)
                    {
                        // The machine key is kept on the item so that cmbType_SelectionChanged
                        // looks the scheme up under its own machine, even when several machines
                        // are listed.
                        filterType = new AlarmFilterTypeInfo(filter.filterWay.Id, filter.filterWay.FullName, machineFilterWay);
                        m_AlarmFilterTypeInfoList.Add(filter.filterWay.Id, filterType);
                        cmbType.Items.Add(filterType);
                    }
                }
            }

            int selectFilterWayId = AlarmShowManager.s_Single.GetSelectAlarmFilterWayId(machineCode);
            // A zero or negative id counts as no saved selection.
            if (selectFilterWayId > 0 && m_AlarmFilterTypeInfoList.ContainsKey(selectFilterWayId))
            {
                cmbType.SelectedItem = m_AlarmFilterTypeInfoList[selectFilterWayId];
            }

            List<KeyValuePair<SoundPlayType, string>> list = new List<KeyValuePair<SoundPlayType, string>>();
            // Enum.GetValues returns the values in ascending order of their underlying numbers,
            // and each value is paired with its localized name.
            foreach (var item in Enum.GetValues(typeof(SoundPlayType)))
            {
                SoundPlayType type = (SoundPlayType)item;
                list.Add(new KeyValuePair<SoundPlayType, string>(type, WelneTro.Utility.MultiLanguage.Services.GetText(type)));
            }
            SourcePlayTypeList = list;

            List<KeyValuePair<AlarmSoundFormat, string>> list1 = new List<KeyValuePair<AlarmSoundFormat, string>>();
            foreach (var item in Enum.GetValues(typeof(AlarmSoundFormat)))
            {
                AlarmSoundFormat type = (AlarmSoundFormat)item;
                list1.Add(new KeyValuePair<AlarmSoundFormat, string>(type, WelneTro.Utility.MultiLanguage.Services.GetText(type)));
            }
            SoundFormatList = list1;
        }

        /// <summary>
        /// Writes nothing, not even the rows, when no scheme is selected. Both calls use
        /// m_CurrentMachineCode rather than the scheme's own MachineCode, so with an empty
        /// constructor code the settings are stored under the empty key.
        /// </summary>
        public void SaveAlarmFilterWayInfo()
        {
            if (cmbType.SelectedItem != null)
            {
                // Every item in cmbType is an AlarmFilterTypeInfo added by InitType, so the
                // as-cast gives a value here.
                int filterWayId = (cmbType.SelectedItem as AlarmFilterTypeInfo).Id;
                AlarmShowManager.s_Single.UpdateSelectAlarmWayId(m_CurrentMachineCode, filterWayId);
                AlarmShowManager.s_Single.UpdateAlarmShowInfo(m_CurrentMachineCode, m_AlarmInfoSettingList.ToList());
            }
        }

        /// <summary>
        /// Opens a wave-file dialog, and on OK stores the chosen path as the sound file. When more
        /// than one row is selected, every selected row gets it. Otherwise only the row carried in
        /// the clicked button's Tag does. All of this runs in the callback passed to ShowDialog.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            VCom.Windows.SystemDialogControl.UiOpenFileDialog fileDialog = new VCom.Windows.SystemDialogControl.UiOpenFileDialog();
            string soundFileName = "";
            fileDialog.Filter = "Wave Files(*.wav)|*.wav";

            fileDialog.ShowDialog((bs, bsX) =>
                {

                    if (fileDialog.DialogResult != DialogResult.OK)
                    {
                        return;
                    }
                    soundFileName = fileDialog.FileName;

                    // SelectedItems is read inside the callback, so the selection at the time the
                    // dialog closes is the one that counts.
                    System.Collections.IList list = xdgCustomType.SelectedItems;
                    if (list.Count > 1)
                    {
                        foreach (var item in list)
                        {
                            CustomTypeInfo info = item as CustomTypeInfo;
                            if (soundFileName != null)
                            {
                                info.SoundFile = soundFileName;
                            }
                        }
                    }
                    else
                    {
                        Button btn = sender as Button;
                        if (btn != null)
                        {
                            CustomTypeInfo info = btn.Tag as CustomTypeInfo;
                            if (info != null)
                            {
                                if (soundFileName != null)
                                {
                                    info.SoundFile = soundFileName;
                                }
                            }
                        }
                    }
                });
        }

        /// <summary>
        /// Applies a picked color to all selected rows only when more than one row is selected.
        /// With one or no selection this handler changes nothing.
        /// </summary>
        private void img_SelectedColorChanged(object sender, DialogEventArgs e)
        {
            var color = e.SelectedColor;
            System.Collections.IList list = xdgCustomType.SelectedItems;
            ColorPickerControlView img = null;
            if (list.Count > 1)
            {
                foreach (var item in list)
                {
                    CustomTypeInfo info = item as CustomTypeInfo;
                    if (info != null)
                    {
                        info.Color = color;
                    }
                    if (item != null)
                    {
                        // Rows without a generated container are skipped for the picker update,
                        // although their Color has already been set above.
                        DataGridRow row = xdgCustomType.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                        if (row == null)
                        {
                            continue;
                        }
                        // The picker is found by the name "img" in the template of the row's
                        // second cell (index 1). The color column must therefore stay second for
                        // the shown color to update.
                        img = DataGridRowHelper.GetDataGridCells(row)[1].Template.FindName("img", DataGridRowHelper.GetDataGridCells(row)[1]) as ColorPickerControlView;
                        if (img != null)
                        {
                            img.CurrentColor = color;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets the sound file to the localized "not chosen" text, the same default that
        /// cmbType_SelectionChanged gives new rows. With more than one row selected, every selected
        /// row is reset. Otherwise only the row in the button's Tag is reset.
        /// </summary>
        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            System.Collections.IList list = xdgCustomType.SelectedItems;
            if (list.Count > 1)
            {
                foreach (var item in list)
                {
                    CustomTypeInfo typeInfo = item as CustomTypeInfo;
                    typeInfo.SoundFile = (MultiLanguageHelper.GetMultiLanguage("AlarmEventsList.Color.NotChooice"));
                }
            }
            else
            {
                Button btn = sender as Button;
                if (btn != null)
                {
                    CustomTypeInfo info = btn.Tag as CustomTypeInfo;
                    if (info != null)
                    {
                        info.SoundFile = (MultiLanguageHelper.GetMultiLanguage("AlarmEventsList.Color.NotChooice"));
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the grid rows from the scheme's filter types. Saved settings are merged only
        /// when this scheme is the one saved under the machine code given to the constructor;
        /// any other scheme shows defaults.
        /// </summary>
        private void cmbType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Starts a fresh collection so the previous scheme's rows are dropped. If there is no
            // selection or no scheme is found, the grid is bound to this empty collection.
            m_AlarmInfoSettingList = new ObservableCollection<CustomTypeInfo>();
            AlarmFilterTypeInfo filterInfo = cmbType.SelectedItem as AlarmFilterTypeInfo;
            if (filterInfo != null)
            {
                var way = AlarmFilterWayUtility.Singleton.GetAlarmFilterWay(filterInfo.MachineCode, filterInfo.Id);
                if (way != null)
                {
                    int filterWayId = AlarmShowManager.s_Single.GetSelectAlarmFilterWayId(m_CurrentMachineCode);
                    List<CustomTypeInfo> infoList = null;
                    if (way.Id == filterWayId)
                    {
                        infoList = AlarmShowManager.s_Single.GetAlarmShowInfoList(m_CurrentMachineCode);
                    }
                    foreach (var ft in way.FilterTypeList)
                    {
                        CustomTypeInfo selectInfo = null;
                        if (infoList != null)
                        {
                            foreach (var info in infoList)
                            {
                                // CustomTypeId holds the scheme id in its high 32 bits and the
                                // type id in its low 32 bits, as built by MakeFilterTypeKey. For
                                // example, key 0x0000000300000007 gives scheme 3 and type 7. The
                                // int cast keeps only the low 32 bits, so a negative type id comes
                                // back intact.
                                int computeWayId = (int)(info.CustomTypeId >> 32);
                                int computeTyeId = (int)(info.CustomTypeId);
                                if (computeWayId == way.Id && computeTyeId == ft.ID)
                                {
                                    selectInfo = info;
                                    break;
                                }
                            }
                        }
                        // Each row starts with defaults: the "not chosen" sound text and a key
                        // built from the scheme id and type id. A matching saved entry then
                        // overwrites these values.
                        CustomTypeInfo newInfo = new CustomTypeInfo();
                        // Subscribing lets a change to this row's PlayCount, PlayType or
                        // SoundFormat spread to the other selected rows.
                        newInfo.PropertyChanged += new PropertyChangedEventHandler(info_PropertyChanged);
                        newInfo.CustomTypeName = ft.StrName;
                        newInfo.MachineCode = filterInfo.MachineCode;
                        newInfo.SoundFile = (MultiLanguageHelper.GetMultiLanguage("AlarmEventsList.Color.NotChooice"));
                        newInfo.CustomTypeId = MakeFilterTypeKey(way.Id, ft.ID);

                        if (selectInfo != null)
                        {
                            newInfo.Color = selectInfo.Color;
                            newInfo.FilterWayId = selectInfo.FilterWayId;
                            newInfo.CustomTypeId = selectInfo.CustomTypeId;
                            newInfo.IsShow = selectInfo.IsShow;
                            newInfo.PlayCount = selectInfo.PlayCount;
                            newInfo.SoundFile = selectInfo.SoundFile;
                            newInfo.PlayType = selectInfo.PlayType;
                            newInfo.SoundFormat = selectInfo.SoundFormat;
                        }
                        m_AlarmInfoSettingList.Add(newInfo);
                    }
                }
            }
            xdgCustomType.ItemsSource = m_AlarmInfoSettingList;
        }

        /// <summary>
        /// Copies a change to PlayCount, PlayType or SoundFormat from the edited row to every other
        /// selected row, but only when more than one row is selected. Other properties are not
        /// copied. Each target has IsTriggerChange set while it is written, so its own
        /// PropertyChanged re-enters this handler and stops at the guard instead of spreading the
        /// change again.
        /// </summary>
        private void info_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CustomTypeInfo info = sender as CustomTypeInfo;
            if (info != null && !info.IsTriggerChange)
            {
                System.Collections.IList list = xdgCustomType.SelectedItems;
                if (list.Count > 1)
                {
                    foreach (var item in list)
                    {
                        CustomTypeInfo info1 = item as CustomTypeInfo;
                        if (info1 != null && info1 != info)
                        {
                            info1.IsTriggerChange = true;
                            switch (e.PropertyName)
                            {
                                case "PlayCount":
                                    info1.PlayCount = info.PlayCount;
                                    break;
                                case "PlayType":
                                    info1.PlayType = info.PlayType;
                                    break;
                                case "SoundFormat":
                                    info1.SoundFormat = info.SoundFormat;
                                    break;
                            }
                            info1.IsTriggerChange = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The uint cast stops a negative type id from sign-extending into the high half. For
        /// scheme 3 and type -1 the key is 0x00000003FFFFFFFF. Without the cast, the OR would give
        /// -1.
        /// </summary>
        private long MakeFilterTypeKey(int filterWayId, int filterTypeId)
        {
            return ((long)filterWayId << 32) | ((uint)filterTypeId);
        }

        /// <summary>
        /// Compares the exact runtime type of Tag, so instances of subclasses are ignored.
        /// IsChecked.Value requires the box not to be in its indeterminate (null) state.
        /// </summary>
        private void cbIsShow_Click(object sender, RoutedEventArgs e)
        {
            CheckBox box = sender as CheckBox;
            if (box != null && box.Tag != null)
            {
                if (box.Tag.GetType() == typeof(AlarmLevelInfo))
                {
                    (box.Tag as AlarmLevelInfo).IsShow = box.IsChecked.Value;
                }
                else if (box.Tag.GetType() == typeof(AlarmTypeInfo))
                {
                    (box.Tag as AlarmTypeInfo).IsShow = box.IsChecked.Value;
                }
                else if (box.Tag.GetType() == typeof(CustomTypeInfo))
                {
                    (box.Tag as CustomTypeInfo).IsShow = box.IsChecked.Value;
                }
            }
        }

        /// <summary>
        /// Marks every row of the current scheme as shown, whatever the grid selection is.
        /// </summary>
        private void m_selectAll_Click(object sender, RoutedEventArgs e)
        {
            if (m_AlarmInfoSettingList != null && m_AlarmInfoSettingList.Count > 0)
            {
                foreach (CustomTypeInfo customTypeInfo in m_AlarmInfoSettingList)
                {
                    customTypeInfo.IsShow = true;
                }
            }
        }

        /// <summary>
        /// Flips IsShow on each row of the current scheme independently, regardless of which rows
        /// are selected.
        /// </summary>
        private void m_InvertSelect_Click(object sender, RoutedEventArgs e)
        {
            if (m_AlarmInfoSettingList != null && m_AlarmInfoSettingList.Count > 0)
            {
                foreach (CustomTypeInfo customTypeInfo in m_AlarmInfoSettingList)
                {
                    customTypeInfo.IsShow = !customTypeInfo.IsShow;
                }
            }
        }
    }
}
