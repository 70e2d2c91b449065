/*
 * Edits the receive switch and maximum event count for either normal events or vehicle events,
 * chosen by IsNormalEvent, in the shared AlarmEventConfig instance. Setting IsNormalEvent loads
 * that section into the properties, the Loaded handler copies them into the radio buttons and text
 * box, and OK validates the input, writes it back to the same section, saves the config and raises
 * a change event naming that section.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using VCom.Windows;
using WelneTro.Alarm.AlarmEventsList.Config;
using WelneTro.Utility.MultiLanguage;

namespace WelneTro.Alarm.AlarmEventsList
{
    /// <summary>
    /// SetEventInfoConfig.xaml 的交互逻辑
    /// </summary>
    public partial class SetEventInfoConfig : BasePopupDialog
    {
        /// <summary>
        /// Backing field for IsNormalEvent; it decides which config section is both read and
        /// written.
        /// </summary>
        private bool m_IsNormalEvent;

        #region Properties

        /// <summary>
        /// 最大接收数据条数
        /// </summary>
        public int MaxReceiveEventCount { get; set; }

        /// <summary>
        /// 是否接收事件
        /// </summary>
        public bool IsReceiveEvent { get; set; }

        /// <summary>
        /// 是否是一般事件
        /// </summary>
        public bool IsNormalEvent
        {
            get { return m_IsNormalEvent; }
            set
            {
                m_IsNormalEvent = value;
                // Setting the flag reloads both values from the chosen section; true reads
                // EventCnfg and false reads CarEventCnfg.
                this.MaxReceiveEventCount = value
                    ? AlarmEventConfig.SingleInstance.EventCnfg.MaxEventCount
                    : AlarmEventConfig.SingleInstance.CarEventCnfg.MaxEventCount;
                this.IsReceiveEvent = value
                    ? AlarmEventConfig.SingleInstance.EventCnfg.IsReceiveEvent
                    : AlarmEventConfig.SingleInstance.CarEventCnfg.IsReceiveEvent;
            }
        }

        #endregion Properties

        #region 构造

        public SetEventInfoConfig()
        {
            InitializeComponent();

            // IsNormalEvent is still false here, so the vehicle settings load first; setting it
            // afterwards loads the settings of that kind again.
            if (IsNormalEvent)
            {
                this.MaxReceiveEventCount = 
                    AlarmEventConfig.SingleInstance.EventCnfg.MaxEventCount;

                this.IsReceiveEvent =
                    AlarmEventConfig.SingleInstance.EventCnfg.IsReceiveEvent;
            }
            else
            {
                this.MaxReceiveEventCount =
                    AlarmEventConfig.SingleInstance.CarEventCnfg.MaxEventCount;

                this.IsReceiveEvent =
                    AlarmEventConfig.SingleInstance.CarEventCnfg.IsReceiveEvent;
            }

            // Controls are filled on Loaded rather than here, so values set on the properties
            // before the dialog is shown are the ones displayed.
            this.Loaded += new RoutedEventHandler(SetEventInfoConfig_Loaded);
        }

        #endregion ////构造

        #region 初始化相关
        
        private void SetEventInfoConfig_Loaded(object sender, RoutedEventArgs e)
        {
            //判断设置的最大接收数据条数和是否接收事件来确定控件显示状态
            if (IsReceiveEvent)
            {
                this.rdoReceive.IsChecked = true;
                this.rdoNotReveive.IsChecked = false;
            }
            else
            {
                this.rdoNotReveive.IsChecked = true;
                this.rdoReceive.IsChecked = false;
            }

            // The count is shown as plain digits; OK parses this same box back.
            this.txtLen.Text = MaxReceiveEventCount.ToString();

        }

        #endregion
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel leaves the config untouched.
            DialogResult = VCom.Windows.DialogResult.Cancel;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // An empty box falls back to 3000. Non-empty text that is not a valid number counts
            // as 0 and is rejected below.
            if (this.txtLen.Text!="")
            {
                int count;
                // For example "500" gives 500, while "abc" or "-5" gives 0 or -5, and both are
                // rejected below.
                this.MaxReceiveEventCount = int.TryParse(this.txtLen.Text, out count) ? count : 0;
            }
            else
            {
                this.MaxReceiveEventCount = 3000;
            }
            // IsChecked is a nullable bool, so comparing with true treats an undetermined state as
            // not receiving.
            this.IsReceiveEvent = (this.rdoReceive.IsChecked == true);

            // On rejection the message box is shown, DialogResult is not set, and the user can
            // correct the value.
            if (this.MaxReceiveEventCount <= 0)
            {
                VCom.Windows.UiMessageBox.ShowDialog("告警的事件条数需大于0，如不需要显示告警，请选择不接受事件！", null);
                return;
            }

            if (IsNormalEvent)
            {
                AlarmEventConfig.SingleInstance.EventCnfg.IsReceiveEvent = this.IsReceiveEvent;
                AlarmEventConfig.SingleInstance.EventCnfg.MaxEventCount = this.MaxReceiveEventCount;
            }
            else
            {
                AlarmEventConfig.SingleInstance.CarEventCnfg.IsReceiveEvent = this.IsReceiveEvent;
                AlarmEventConfig.SingleInstance.CarEventCnfg.MaxEventCount = this.MaxReceiveEventCount;
            }
            // Values are written to the chosen section, saved, and only then announced, with a
            // ConfigType that matches the section.
            AlarmEventConfig.SingleInstance.SaveConfig();
            AlarmEventConfig.SingleInstance.RaiseConfigChanged
                (new AlarmEventConfig.ConfigChangedEventArgs(
                IsNormalEvent ? AlarmEventConfig.ConfigType.NormalEvent
                : AlarmEventConfig.ConfigType.CarEvent));

            // OK is set only after the config has been saved and the change raised.
            DialogResult = VCom.Windows.DialogResult.OK;
        }       
    }
}
