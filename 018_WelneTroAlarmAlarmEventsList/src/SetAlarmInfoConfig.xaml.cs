/*
 * A dialog that edits the alarm reception settings held by AlarmEventConfig.SingleInstance. On
 * load it copies the history count, the cached alarm count and the receive flag into its fields
 * and controls. On OK it validates the two counts, writes all three values back, saves the config
 * and raises a ConfigChanged event of type Alarm. Cancel closes with DialogResult.Cancel and
 * writes nothing.
 */
using System;
using System.Windows;
using VCom.Windows;
using WelneTro.Alarm.AlarmEventsList.Config;

namespace WelneTro.Alarm.AlarmEventsList
{
    /// <summary>
    /// SetAlarmInfoConfig.xaml 的交互逻辑
    /// </summary>
    public partial class SetAlarmInfoConfig : BasePopupDialog
    {
        public int MaxHistoryAlarm;
        public bool ReceiveAlarm { get; set; }
        public int MaxReceiveAlarmCount;
        public SetAlarmInfoConfig()
        {
            InitializeComponent();

            Loaded += new RoutedEventHandler(SetAlarmInfoConfig_Loaded);
        }

        void SetAlarmInfoConfig_Loaded(object sender, RoutedEventArgs e)
        {
            // Unhooking first makes the load run once, so a later Loaded event does not overwrite
            // what the user typed.
            Loaded -= new RoutedEventHandler(SetAlarmInfoConfig_Loaded);

            MaxHistoryAlarm = AlarmEventConfig.SingleInstance.AlarmCnfg.MaxHistoryCount;
            ReceiveAlarm = AlarmEventConfig.SingleInstance.AlarmCnfg.IsReceiveAlarm;
            MaxReceiveAlarmCount = AlarmEventConfig.SingleInstance.AlarmCnfg.MaxAlarmCount;
            // txtReviceAlarmCount shows the history count and txtSaveReviceAlarm shows the cached
            // alarm count; btnOK_Click reads them back in the same pairing.
            txtReviceAlarmCount.Text = MaxHistoryAlarm.ToString();
            txtSaveReviceAlarm.Text = MaxReceiveAlarmCount.ToString();
            rdoReviceAlarm.IsChecked = ReceiveAlarm;

        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The flag is stored in the property before validation, so a rejected OK leaves the
            // property updated while the config stays unchanged.
            ReceiveAlarm = rdoReviceAlarm.IsChecked == true;

            if (txtReviceAlarmCount.Text == "")
            {
                MaxHistoryAlarm = 0;
            }
            else
            {
                // Non-numeric or out-of-range text becomes 0, as does an empty box, and fails
                // the check below.
                int.TryParse(txtReviceAlarmCount.Text, out MaxHistoryAlarm);
            }
            // Both counts must be above zero even when receiving is switched off; a failed check
            // shows a message and returns, which keeps the dialog open with nothing saved.
            if (MaxHistoryAlarm <= 0)
            {
                UiMessageBox.ShowDialog("历史告警的接收条数需大于0，如不需要显示告警，请选择不接受告警！", null);
                return;
            }
            if (txtSaveReviceAlarm.Text != "")
            {
                int.TryParse(txtSaveReviceAlarm.Text, out MaxReceiveAlarmCount);
            }
            else
            {
                MaxReceiveAlarmCount = 0;
            }
            if (MaxReceiveAlarmCount <= 0)
            {
                UiMessageBox.ShowDialog("告警的缓存条数需大于0，如不需要显示告警，请选择不接受告警！", null);
                return;
            }
            
            AlarmEventConfig.SingleInstance.AlarmCnfg.IsReceiveAlarm = ReceiveAlarm;
            AlarmEventConfig.SingleInstance.AlarmCnfg.MaxHistoryCount = MaxHistoryAlarm;
            AlarmEventConfig.SingleInstance.AlarmCnfg.MaxAlarmCount = MaxReceiveAlarmCount;
            AlarmEventConfig.SingleInstance.SaveConfig();

            AlarmEventConfig.SingleInstance.RaiseConfigChanged(new AlarmEventConfig.ConfigChangedEventArgs(AlarmEventConfig.ConfigType.Alarm));
            
            DialogResult = DialogResult.Ok;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
