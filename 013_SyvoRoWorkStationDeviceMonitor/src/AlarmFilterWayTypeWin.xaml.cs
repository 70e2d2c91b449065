/*
 * Edits one alarm filter in a popup dialog: its name, predefined and custom alarm levels 1 to 4,
 * which card-swipe results it matches and which alarm classes it includes. The constructor stores
 * the filter and connection, builds the XAML controls, then `init` copies the filter's current
 * values into checkboxes and two alarm lists. Alarm classes arrive through callbacks from
 * `AlarmDataUtility`, so the lists fill when the callback runs. On Save the controls are read back
 * into the same filter object, which the `UiFilterType` property returns, and the dialog closes
 * with OK; Cancel leaves the filter untouched.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using WelneTro.UiObject;
using WelneTro.UiMessage;
using VCom.Windows;
using WelneTro.Utility.MultiLanguage;
using System.Collections.Generic;

namespace SyvoRo.WorkStation.DeviceMonitor
{
    /// <summary>
    /// AlarmFilterWayTypeWin.xaml 的交互逻辑
    /// </summary>
    public partial class AlarmFilterWayTypeWin : BasePopupDialog
    {
        private UiServerTcpCommunication m_Communication;
        /// <summary>
        /// Set only by the indexed constructor, and only after `init` has already run.
        /// </summary>
        private int? m_index = null;
        public UiFilterType UiFilterType
        {
            get
            {
                return m_UiFilterType;
            }
        }

        private UiFilterType m_UiFilterType;
        private List<CheckBox> m_CheckBoxList = new List<CheckBox>();
        public AlarmFilterWayTypeWin(UiFilterType uiFilterType,WelneTro.UiMessage.UiServerTcpCommunication com)
        {
            m_Communication = com;
            m_UiFilterType = uiFilterType;
            InitializeComponent();
            init();
        }

        /// <summary>
        /// Chains to the two-argument constructor, so `InitializeComponent` and `init` finish
        /// before `m_index` is assigned.
        /// </summary>
        public AlarmFilterWayTypeWin(UiFilterType uiFilterType,int index,WelneTro.UiMessage.UiServerTcpCommunication com)
            : this(uiFilterType,com)
        {
            this.m_UiFilterType = uiFilterType;
            this.m_index = index;
        }

        /// <summary>
        /// Must run after `InitializeComponent`, because every step writes to controls declared in
        /// the XAML.
        /// </summary>
        private void init()
        {
            this.txtAlarmFilterName.Text = m_UiFilterType.StrName;
            // The binding paths start with `DataItem` because each row is a
            // `NameObjectItemViewModel` wrapping an `AlarmData`.
            this.m_Alarm.AddField(MultiLanguageHelper.GetMultiLanguage("AlarmFilterWayTypeWin.AlarmName", this), "DataItem.AlarmName", 60);
            this.m_Alarm.AddField(MultiLanguageHelper.GetMultiLanguage("AlarmFilterWayTypeWin.AlarmType", this), "DataItem.AlarmLeavelName", 60);

            this.m_CustomAlarm.AddField(MultiLanguageHelper.GetMultiLanguage("AlarmFilterWayTypeWin.CustomAlarmName", this), "DataItem.AlarmName", 60);
            this.m_CustomAlarm.AddField(MultiLanguageHelper.GetMultiLanguage("AlarmFilterWayTypeWin.CustomAlarmType", this), "DataItem.AlarmLeavelName", 60);

            // Levels are set before the alarm lists load; the lists are filled later, when the
            // callbacks run.
            setSelectAlarmLevel(m_UiFilterType.PreDefAlarmLevel);
            setSelectCustomAlarmLevel(m_UiFilterType.CustomAlarmLevel);
            loadSoldCard();
            loadAlarm();
            loadCustomAlarm();
        }
        /// <summary>
        /// Builds one checkbox per entry of the swipe-result dictionary. The display text goes in
        /// `Content` and the integer key in `Tag`, which `GetSelectSlotCardIds` reads back. A box
        /// starts checked when the filter's `BrushResult` already holds that key.
        /// </summary>
        private void loadSoldCard()
        {
            Dictionary<int, string> dic = WelneTro.Services.MJDataMultiLanguageServer.Singleton.UiBrushCardResultCollection;
            foreach(KeyValuePair<int,string> kvp in dic)
            {
                CheckBox chk = new CheckBox();
                chk.Content = kvp.Value;
                chk.Tag = kvp.Key;
                unGridSlotCard.Children.Add(chk);
                m_CheckBoxList.Add(chk);
                if (m_UiFilterType.BrushResult.Contains(kvp.Key))
                {
                    chk.IsChecked = true;
                }
            }
        }
        /// <summary>
        /// Collects the `Tag` keys of checked boxes; `IsChecked == true` treats an indeterminate
        /// (null) state as unchecked, and any child that is not a `CheckBox` is skipped.
        /// </summary>
        private HashSet<int> GetSelectSlotCardIds()
        {
            HashSet<int> result = new HashSet<int>();
            foreach (UIElement ele in unGridSlotCard.Children)
            {
                CheckBox chk = ele as CheckBox;
                if (chk != null)
                {
                    if (chk.IsChecked==true)
                    {
                        result.Add((int)chk.Tag);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Levels outside 1 to 4 match no case and are ignored. For {2, 5} only `chkAlarmLevel2` is
        /// checked, so saving gives back {2} and the 5 is dropped.
        /// </summary>
        private void setSelectAlarmLevel(HashSet<int> value)
        {
            foreach (var level in value)
            {
                switch (level)
                {
                    case 1:
                        chkAlarmLevel1.IsChecked = true;
                        break;
                    case 2:
                        chkAlarmLevel2.IsChecked = true;
                        break;
                    case 3:
                        chkAlarmLevel3.IsChecked = true;
                        break;
                    case 4:
                        chkAlarmLevel4.IsChecked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Same mapping as `setSelectAlarmLevel`, applied to the custom-alarm level boxes.
        /// </summary>
        private void setSelectCustomAlarmLevel(HashSet<int> value)
        {
            foreach (var level in value)
            {
                switch (level)
                {
                    case 1:
                        chkCustomAlarmLevel1.IsChecked = true;
                        break;
                    case 2:
                        chkCustomAlarmLevel2.IsChecked = true;
                        break;
                    case 3:
                        chkCustomAlarmLevel3.IsChecked = true;
                        break;
                    case 4:
                        chkCustomAlarmLevel4.IsChecked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the level set from the four predefined-level boxes; with nothing checked it
        /// returns an empty set rather than null.
        /// </summary>
        private HashSet<int> GetSelectAlarmLevel()
        {
            var result = new HashSet<int>();
            if (chkAlarmLevel1.IsChecked==true)
                result.Add(1);
            if (chkAlarmLevel2.IsChecked == true)
                result.Add(2);
            if (chkAlarmLevel3.IsChecked == true)
                result.Add(3);
            if (chkAlarmLevel4.IsChecked == true)
                result.Add(4);
            return result;
        }

        private HashSet<int> GetSelectCustomAlarmLevel()
        {
            var result = new HashSet<int>();
            if (chkCustomAlarmLevel1.IsChecked == true)
                result.Add(1);
            if (chkCustomAlarmLevel2.IsChecked == true)
                result.Add(2);
            if (chkCustomAlarmLevel3.IsChecked == true)
                result.Add(3);
            if (chkCustomAlarmLevel4.IsChecked == true)
                result.Add(4);
            return result;
        }

        /// <summary>
        /// Fills both alarm grids from a single alarm-class request. Inherent classes go to
        /// `m_Alarm` and the rest to `m_CustomAlarm`. A row starts selected when the filter's
        /// `AlarmClass` contains that class `Id`.
        /// </summary>
        private void loadAlarm()
        {
            ObservableCollection<NameObjectItemViewModel> alarmdatas = new ObservableCollection<NameObjectItemViewModel>();
            ObservableCollection<NameObjectItemViewModel> customalarmdatas = new ObservableCollection<NameObjectItemViewModel>();
            AlarmDataUtility.Singleton.GetAlarmClassList(m_Communication.RemoteStringMachineCode, (listAlarmClass) =>
            {
                // With a null list neither grid gets `SetItems`, so both keep whatever they held
                // before.
                if (listAlarmClass != null)
                {
                    foreach (var item in listAlarmClass)
                    {
                        var alarmdata = new AlarmData();
                        // Items that are not `UiAlarmClass` are skipped and never shown.
                        var alarm = item as UiAlarmClass;
                        if (alarm != null)
                        {
                            alarmdata.AlarmName = alarm.FullName;
                            // The numeric level is cast to the `AlarmLevel` enum so the localized
                            // text service can give its display name.
                            alarmdata.AlarmLeavelName = WelneTro.Utility.MultiLanguage.Services.GetText((WelneTro.Common.AlarmLevel)alarm.Level);
                            alarmdata.Alarm = alarm;
                            NameObjectItemViewModel nv = null;
                            if (m_UiFilterType.AlarmClass != null && m_UiFilterType.AlarmClass.Contains(alarm.Id))
                            {
                                nv = new NameObjectItemViewModel(alarmdata, true);
                            }
                            else
                            {
                                nv = new NameObjectItemViewModel(alarmdata);
                            }
                            if (alarm.Inherent)
                            {
                                alarmdatas.Add(nv);
                            }
                            else
                            {
                                customalarmdatas.Add(nv);
                            }
                        }
                    }
                    this.m_Alarm.SetItems(alarmdatas);
                    this.m_CustomAlarm.SetItems(customalarmdatas);
                }
            });

        }

        /// <summary>
        /// Requests the alarm-class list again and shows the custom-alarm group box only when that
        /// list is non-empty.
        /// </summary>
        private void loadCustomAlarm()
        {
            AlarmDataUtility.Singleton.GetAlarmClassList(m_Communication.RemoteStringMachineCode, (listAlarmClass) =>
            {
                if (listAlarmClass != null)
                {
                    ObservableCollection<NameObjectItemViewModel> alarmdatas = new ObservableCollection<NameObjectItemViewModel>();
                    foreach (var item in listAlarmClass)
                    {
                        if (UiNameObject.IsDerivedFrom(item.ObjectClassId, UiClassID.IWorkStationCustomAlarm))
                        {
                            var alarmdata = new AlarmData();
                            var alarm = item as UiAlarmClass;
                            if (alarm != null)
                            {
                                alarmdata.AlarmName = alarm.FullName;
                                alarmdata.AlarmLeavelName = WelneTro.Utility.MultiLanguage.Services.GetText((WelneTro.Common.AlarmLevel)alarm.Level);
                                alarmdata.Alarm = alarm;
                                NameObjectItemViewModel nv = null;
                                if (m_UiFilterType.AlarmClass.Contains((int)alarm.ObjectClassId))
                                {
                                    nv = new NameObjectItemViewModel(alarmdata, true);
                                }
                                else
                                {
                                    nv = new NameObjectItemViewModel(alarmdata);
                                }
                                alarmdatas.Add(nv);
                            }
                        }
                    }
                }
                // The test uses the whole returned list, not only custom classes. A list holding
                // only inherent alarms still makes the box visible.
                if (listAlarmClass == null || listAlarmClass.Count == 0)
                {
                    this.m_CustomAlarmGroupBox.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.m_CustomAlarmGroupBox.Visibility = Visibility.Visible;
                }
            });

        }
        /// <summary>
        /// Reads every control back into the filter and closes with OK. A blank or whitespace-only
        /// name shows a message and returns, leaving the dialog open and the filter unchanged.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (this.txtAlarmFilterName.Text == null || this.txtAlarmFilterName.Text.Trim() == "")
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("AlarmFilterWayTypeWin.NameError",this), null);
                return;
            }
            UiFilterType uiFilterType = this.m_UiFilterType;
            // Cleared first, so the saved set holds exactly the rows selected now. Ids from both
            // grids are merged into this one set.
            uiFilterType.AlarmClass.Clear();
            foreach (NameObjectItemViewModel item in this.m_Alarm.SelectedItems)
            {
                // Rows whose `DataItem` is not `AlarmData` are skipped.
                AlarmData alarmdata = item.DataItem as AlarmData; ;
                if (alarmdata != null)
                {
                    uiFilterType.AlarmClass.Add(alarmdata.Alarm.Id);
                }
            }
            foreach (NameObjectItemViewModel item in this.m_CustomAlarm.SelectedItems)
            {
                AlarmData alarmdata = item.DataItem as AlarmData; ;
                if (alarmdata != null)
                {
                    uiFilterType.AlarmClass.Add(alarmdata.Alarm.Id);
                }
            }
            // Swipe results and both level sets are replaced with fresh sets built from the
            // checkboxes, not merged with old values.
            uiFilterType.BrushResult = GetSelectSlotCardIds();
            uiFilterType.CustomAlarmLevel = GetSelectCustomAlarmLevel();
            uiFilterType.PreDefAlarmLevel = GetSelectAlarmLevel();
            // Stored as typed; the trim above is only used for the emptiness check.
            uiFilterType.StrName = txtAlarmFilterName.Text;
            this.m_UiFilterType = uiFilterType;
            this.DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing with Cancel happens before any field is written, so the filter keeps its
            // original values.
            this.DialogResult = DialogResult.Cancel;
        }

    }

    /// <summary>
    /// Row object shown in both alarm grids. `AlarmName` and `AlarmLeavelName` feed the two
    /// columns, and `Alarm` keeps the source class whose `Id` Save writes into the filter.
    /// </summary>
    public class AlarmData
    {
        public string AlarmName { get; set; }
        public string AlarmLeavelName { get; set; }
        public UiAlarmClass Alarm { get; set; }
    }
}
