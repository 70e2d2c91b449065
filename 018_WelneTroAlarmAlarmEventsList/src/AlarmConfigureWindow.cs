/*
 * Lets the user edit alarm and event reception settings and choose which grid-view types are
 * shown. Current values are loaded from the shared AlarmEventConfig singleton when the window
 * loads and written back on OK. The Loaded handler copies config values into the public fields and
 * properties, fills the text boxes and radio buttons, then builds the type list. btnOK_Click
 * parses and validates each count, writes the alarm, event and show-list settings into the same
 * singleton, saves it and raises a config-changed event. The caller passes the previously selected
 * type IDs, which decide the initial checks, and the mandatory types are kept checked throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WelneTro.Alarm.AlarmEventsList.Config;
using WelneTro.Common;
using WelneTro.Utility.MultiLanguage;
using VCom.Windows;

namespace WelneTro.Alarm.AlarmEventsList
{
    /// <summary>
    /// AlarmConfigureWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AlarmConfigureWindow : BasePopupDialog
    {

        #region 字段

        /// <summary>
        /// These counts are copied from AlarmEventConfig on load and refilled from the text boxes
        /// on OK; each must be above zero before anything is saved.
        /// </summary>
        public int MaxHistoryAlarm;
        public int MaxReceiveAlarmCount;
        public int MaxReceiveDoneAlarmCount;
        /// <summary>
        /// Saved type IDs from the caller, used in InitAlarmTypes. When it is null, the branch is
        /// taken where optional types are added with false.
        /// </summary>
        public HashSet<int> m_selectedIDs;

        #endregion

        #region 依赖属性

        /// <summary>
        /// 当车辆事件界面调用此界面时，设置此界面要显示的类型
        /// </summary>
        public Visibility AlarmTypeListVisibility
        {
            get { return (Visibility)GetValue(AlarmTypeListVisibilityProperty); }
            // Height changes only when the value is assigned through this wrapper: 465 when
            // Visible, 235 otherwise. Bindings, styles and XAML attribute values call SetValue on
            // the dependency property directly and leave Height unchanged.
            set 
            { 
                SetValue(AlarmTypeListVisibilityProperty, value);
                if (value == Visibility.Visible)
                {
                    this.Height = 65+400;
                }
                else
                {
                    this.Height = 65 + 170;
                }
                
            }
        }

        /// <summary>
        /// The default is Collapsed; assigning through the property wrapper is what also sets the
        /// window height.
        /// </summary>
        public static readonly DependencyProperty AlarmTypeListVisibilityProperty =
            DependencyProperty.Register("AlarmTypeListVisibility", typeof(Visibility), typeof(AlarmConfigureWindow),
                                        new UIPropertyMetadata(Visibility.Collapsed));


        #endregion

        #region 属性

        private bool m_IsNormalEvent = false;
        #endregion
        /// <summary>
        /// selectIDs is stored by reference, not copied, and is read only when the window loads.
        /// </summary>
        public AlarmConfigureWindow(HashSet<int> selectIDs)
        {
            this.InitializeComponent();
            this.m_selectedIDs = selectIDs;
            this.Loaded += new System.Windows.RoutedEventHandler(this.SetAlarmInfoConfig_Loaded);
        }

        /// <summary>
        /// These type IDs are always checked. InitAlarmTypes adds them with the three-argument
        /// SetItem, and the selection-changed handler re-checks them if the user clears them.
        /// </summary>
        private List<int> m_mustSelectedItems = new List<int>() 
        {
            (int)TypeOfGridView.Alarm,
            (int)TypeOfGridView.CarTypeChange,
            (int)TypeOfGridView.Vehicle
        };

        #region 属性

        public bool ReceiveAlarm
        {
            get;
            set;
        }

        public int MaxReceiveEventCount
        {
            get;
            set;
        }

        public bool IsReceiveEvent
        {
            get;
            set;
        }

        private bool IsNormalEvent
        {
            get;
            set;
        }


        #endregion

        #region 事件处理

        private void SetAlarmInfoConfig_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching first makes the load run once per window instance, even if Loaded fires
            // again when the window is re-attached to a visual tree.
            this.Loaded -= new System.Windows.RoutedEventHandler(this.SetAlarmInfoConfig_Loaded);

            IsNormalEvent = true;

            MaxHistoryAlarm = AlarmEventConfig.SingleInstance.AlarmCnfg.MaxHistoryCount;
            ReceiveAlarm = AlarmEventConfig.SingleInstance.AlarmCnfg.IsReceiveAlarm;
            MaxReceiveAlarmCount = AlarmEventConfig.SingleInstance.AlarmCnfg.MaxAlarmCount;
            MaxReceiveDoneAlarmCount = AlarmEventConfig.SingleInstance.AlarmCnfg.MaxDoneAlarmCount;

            if (IsNormalEvent)
            {
                MaxReceiveEventCount = AlarmEventConfig.SingleInstance.EventCnfg.MaxEventCount;
                IsReceiveEvent = AlarmEventConfig.SingleInstance.EventCnfg.IsReceiveEvent;
            }
            else
            {
                MaxReceiveEventCount = AlarmEventConfig.SingleInstance.CarEventCnfg.MaxEventCount;
                IsReceiveEvent = AlarmEventConfig.SingleInstance.CarEventCnfg.IsReceiveEvent;
            }

            // 显示内容
            txtReviceAlarmCount.Text = this.MaxHistoryAlarm.ToString();
            txtSaveReviceAlarm.Text = this.MaxReceiveAlarmCount.ToString();
            txtSaveReviceDoneAlarm.Text=this.MaxReceiveDoneAlarmCount.ToString();

            #region 告警接收条数

            // ReceiveAlarm is shown only through rdoReviceAlarm, the same radio button that
            // btnOK_Click reads back.
            rdoReviceAlarm.IsChecked = !ReceiveAlarm ? false : true;
            

            #endregion

            #region 告警事件设置

            if (IsReceiveEvent)
            {
                rdoReceive.IsChecked = true;
                rdoNotReveive.IsChecked = false;
            }
            else
            {
                rdoNotReveive.IsChecked = true;
                rdoReceive.IsChecked = false;
            }
            txtLen.Text = this.MaxReceiveEventCount.ToString();

            #endregion

            // Built last; it reads m_selectedIDs and m_mustSelectedItems.
            InitAlarmTypes();
        }

        /// <summary>
        /// Adds one column bound to each item's Value (the localized name), then one row per
        /// TypeOfGridView value except CarEvent. Rows are KeyValuePair&lt;int, string&gt; items,
        /// the shape the other handlers cast back to.
        /// </summary>
        private void InitAlarmTypes()
        {
            m_alarmTypeList.AddField(
                   MultiLanguageHelper.GetMultiLanguage("AlarmConfigureWindow.TypeName", this), "DataItem.Value", 60);

            // Keyed by the enum's numeric value, so two enum names sharing a number collapse into
            // one row, with the later one's text winning.
            Dictionary<int, string> dictionary = new Dictionary<int, string>();
            foreach (var item in Enum.GetValues(typeof(TypeOfGridView)))
            {
                //车辆事件的在此界面都不显示
                if (((TypeOfGridView)item) != TypeOfGridView.CarEvent)
                {
                    dictionary[(int)item] = WelneTro.Utility.MultiLanguage.Services.GetText((TypeOfGridView)item);
                }

            }
            foreach (var item in dictionary)
            {
                // 如果是窗口要显示的值，那么这个dataitem需要选中
                // 当没有保存的勾选过滤条件或者有保存的条件并且包含当前项，则需要勾选
                if (this.m_selectedIDs != null)
                {
                    // Mandatory types use the three-argument SetItem whatever the saved set holds.
                    // Other types pass whether the saved set contains their key; for example, a
                    // saved set of {5} gives true only for the type numbered 5.
                    if (this.m_mustSelectedItems.Contains(item.Key))
                    {
                        m_alarmTypeList.SetItem(item, false, true);
                    }
                    else
                    {
                        m_alarmTypeList.SetItem(item, this.m_selectedIDs.Contains(item.Key));
                    }
                }
                // 没有设置过过滤条件，添加需要必须选择的项
                else
                {
                    if (this.m_mustSelectedItems.Contains(item.Key))
                    {
                        m_alarmTypeList.SetItem(item, false, true);
                    }
                    else
                    {
                        m_alarmTypeList.SetItem(item, false);
                    }
                }
            }
        }

        /// <summary>
        /// Walks every item in the list, not only the selected ones, and re-checks each mandatory
        /// type, so clearing one of them is undone at once. Items must be KeyValuePair&lt;int,
        /// string&gt; as added by InitAlarmTypes, or the unboxing cast throws.
        /// </summary>
        private void m_alarmTypeList_SelectedItemsChanged(object sender, EventArgs e)
        {
            List<object> selectedItems = m_alarmTypeList.DataItems;
            if (selectedItems != null && selectedItems.Count > 0)
            {
                foreach (object item in selectedItems)
                {
                    KeyValuePair<int, string> pair = (KeyValuePair<int, string>)item;
                    if (this.m_mustSelectedItems.Contains(pair.Key))
                    {
                        this.m_alarmTypeList.SetItemIsChecked(item, true);
                    }
                }
            }

            
        }

        /// <summary>
        /// Turns the selected rows back into TypeOfGridView values. Null rows are skipped, and an
        /// empty or null selection yields an empty set, never null.
        /// </summary>
        public HashSet<TypeOfGridView> GetSelectedTyps()
        {
            List<object> selectedItems = m_alarmTypeList.SelectedDataItem;
            HashSet<TypeOfGridView> set = new HashSet<TypeOfGridView>();
            if (selectedItems != null && selectedItems.Count > 0)
            {
                foreach (object item in selectedItems)
                {
                    if (item != null)
                    {                        
                        KeyValuePair<int, string> pair = (KeyValuePair<int, string>)item;
                        set.Add((TypeOfGridView)pair.Key);
                    }
                }
            }
            return set;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {

           

            #region 告警接收条数

            // A null (indeterminate) IsChecked counts as not receiving.
            ReceiveAlarm = rdoReviceAlarm.IsChecked == true ? true : false;
            if (txtReviceAlarmCount.Text == "")
            {
                this.MaxHistoryAlarm = 0;
            }
            else
            {
                // Text that is not a valid int reads as 0 and is rejected below.
                MaxHistoryAlarm = ParseCount(txtReviceAlarmCount.Text);
            }

            // Validation stops at the first bad count and returns without setting DialogResult or
            // touching the config. For example, history text "abc" parses to 0 and shows this
            // message.
            if (MaxHistoryAlarm <= 0)
            {
                UiMessageBox.ShowDialog("历史告警的接收条数需大于0，如不需要显示告警，请选择不接受告警！");
                return;
            }

            if (txtSaveReviceAlarm.Text != "")
            {
                MaxReceiveAlarmCount = ParseCount(txtSaveReviceAlarm.Text);
            }
            else
            {
                MaxReceiveAlarmCount = 0;
            }

            if (txtSaveReviceDoneAlarm.Text != "")
            {

                this.MaxReceiveDoneAlarmCount=ParseCount(txtSaveReviceDoneAlarm.Text);

            }
            else
            {
                MaxReceiveDoneAlarmCount = 0;
            }

            if (MaxReceiveAlarmCount <= 0)
            {
                UiMessageBox.ShowDialog("待处理的告警缓存条数需大于0，如不需要显示告警，请选择不接受告警！");
                return;
            }

           

            if (MaxReceiveDoneAlarmCount <= 0)
            {

                UiMessageBox.ShowDialog("已处理的告警缓存条数需大于0，如不需要显示告警，请选择不接受告警！");
                return;
            }


            // The alarm settings are written into the shared singleton here, before the event
            // count is checked. A rejected event count below returns without SaveConfig or the
            // change event, while these values stay set in memory.
            AlarmEventConfig.SingleInstance.AlarmCnfg.IsReceiveAlarm = ReceiveAlarm;
            AlarmEventConfig.SingleInstance.AlarmCnfg.MaxHistoryCount = MaxHistoryAlarm;
            AlarmEventConfig.SingleInstance.AlarmCnfg.MaxAlarmCount = MaxReceiveAlarmCount;
            AlarmEventConfig.SingleInstance.AlarmCnfg.MaxDoneAlarmCount = MaxReceiveDoneAlarmCount;


            #endregion

            #region 车辆事件设置

            if (txtLen.Text != "")
            {
                MaxReceiveEventCount = ParseCount(txtLen.Text);
            }
            else
            {
                MaxReceiveEventCount = 0;
            }
            IsReceiveEvent = rdoReceive.IsChecked == true ? true : false;

            if (MaxReceiveEventCount <= 0)
            {
                UiMessageBox.ShowDialog("告警的事件条数需大于0，如不需要显示告警，请选择不接受事件！");
                return;
            }

            if (IsNormalEvent)
            {
                AlarmEventConfig.SingleInstance.EventCnfg.IsReceiveEvent = IsReceiveEvent;
                AlarmEventConfig.SingleInstance.EventCnfg.MaxEventCount = MaxReceiveEventCount;
            }
            else
            {
                AlarmEventConfig.SingleInstance.CarEventCnfg.IsReceiveEvent = IsReceiveEvent;
                AlarmEventConfig.SingleInstance.CarEventCnfg.MaxEventCount = MaxReceiveEventCount;
            }

            #endregion 车辆事件设置

            // The show list is rebuilt from scratch on each OK, so unchecked types drop out. It
            // holds the integer keys of the selected rows.
            AlarmEventConfig.SingleInstance.ShowListCnfg.ShowList.Clear();

            //保存面板上所选的项
            foreach (object item in m_alarmTypeList.SelectedDataItem)
            {
                KeyValuePair<int, string> itemPair = (KeyValuePair<int, string>)item;
                AlarmEventConfig.SingleInstance.ShowListCnfg.ShowList.Add(itemPair.Key);
            }

            //保存到xml文件
            AlarmEventConfig.SingleInstance.SaveConfig();

            //保存成功后发送配置文件改变事件
            AlarmEventConfig.SingleInstance.RaiseConfigChanged(new AlarmEventConfig.ConfigChangedEventArgs(
                                                               (IsNormalEvent ? AlarmEventConfig.ConfigType.Event : AlarmEventConfig.ConfigType.CarEvent)
                                                               | AlarmEventConfig.ConfigType.Alarm));
            // Reached only after SaveConfig and RaiseConfigChanged. The event carries Event |
            // Alarm as flags (CarEvent | Alarm on the other path), and
            // EventGridView.ProcessConfigChanged tests the Event bit of it.
            this.DialogResult = VCom.Windows.DialogResult.True;
        }

        /// <summary>
        /// Returns 0 for empty, non-numeric or out-of-int-range text such as "12a" or "3000000000".
        /// Callers treat 0 and negatives as invalid, so bad input and a typed 0 get the same
        /// message.
        /// </summary>
        private static int ParseCount(string text)
        {
            int value;
            return int.TryParse(text, out value) ? value : 0;
        }

        /// <summary>
        /// Writes nothing to AlarmEventConfig.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = VCom.Windows.DialogResult.False;
        }

        #endregion

    }
}
