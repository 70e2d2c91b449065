/*
 * A WPF user control that holds server alarm and record-limit settings as dependency properties,
 * so that values can be bound or set from outside. Validate runs separately and checks two named
 * text inputs from the control's markup. On the first empty input, it shows a localized message
 * and returns false.
 */
using System.Windows;
using System.Windows.Controls;
using VCom.Windows;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// ServerPropertySettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class ServerPropertySettingControl : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the markup, and the named editors that Validate reads are only
        /// assigned after it runs.
        /// </summary>
        public ServerPropertySettingControl()
        {
            InitializeComponent();
        }

        #region 依赖属性

        /// <summary>
        /// Alarm confirmation and its verification both start off until a value is set or bound.
        /// </summary>
        public static readonly DependencyProperty IsEnableAlarmConfirmProperty = DependencyProperty.Register("IsEnableAlarmConfirm", typeof(bool), typeof(ServerPropertySettingControl), new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsEnableAlarmConfirmVerifyProperty = DependencyProperty.Register("IsEnableAlarmConfirmVerify", typeof(bool), typeof(ServerPropertySettingControl), new UIPropertyMetadata(false));

        /// <summary>
        /// Unlike the two confirm flags above, auto-confirm defaults to true.
        /// </summary>
        public static readonly DependencyProperty IsAlarmAutoConfirmProperty = DependencyProperty.Register("IsAlarmAutoConfirm", typeof(bool), typeof(ServerPropertySettingControl), new UIPropertyMetadata(true));

        /// <summary>
        /// The default of 10000 applies while no local or bound value exists.
        /// </summary>
        public static readonly DependencyProperty RecordMaxCountProperty = DependencyProperty.Register("RecordMaxCount", typeof(int), typeof(ServerPropertySettingControl), new UIPropertyMetadata(10000));

        /// <summary>
        /// The default is 3, and the unit is not fixed by this code.
        /// </summary>
        public static readonly DependencyProperty AlarmDisplayTimeProperty = DependencyProperty.Register("AlarmDisplayTime", typeof(int), typeof(ServerPropertySettingControl), new UIPropertyMetadata(3));

        /// <summary>
        /// The default is Visible, so the alarm section shows unless a caller hides it.
        /// </summary>
        public static readonly DependencyProperty AlarmConfigControlVisibilityProperty = DependencyProperty.Register("AlarmConfigControlVisibility", typeof(Visibility), typeof(ServerPropertySettingControl), new UIPropertyMetadata(Visibility.Visible));

        public bool IsEnableAlarmConfirm
        {
            get { return (bool)GetValue(IsEnableAlarmConfirmProperty); }
            set { SetValue(IsEnableAlarmConfirmProperty, value); }
        }

        public bool IsEnableAlarmConfirmVerify
        {
            get { return (bool)GetValue(IsEnableAlarmConfirmVerifyProperty); }
            set { SetValue(IsEnableAlarmConfirmVerifyProperty, value); }
        }

        public bool IsAlarmAutoConfirm
        {
            get { return (bool)GetValue(IsAlarmAutoConfirmProperty); }
            set { SetValue(IsAlarmAutoConfirmProperty, value); }
        }


        public int RecordMaxCount
        {
            get { return (int)GetValue(RecordMaxCountProperty); }
            set { SetValue(RecordMaxCountProperty, value); }
        }

        public int AlarmDisplayTime
        {
            get { return (int)GetValue(AlarmDisplayTimeProperty); }
            set { SetValue(AlarmDisplayTimeProperty, value); }
        }

        public Visibility AlarmConfigControlVisibility
        {
            get { return (Visibility)GetValue(AlarmConfigControlVisibilityProperty); }
            set { SetValue(AlarmConfigControlVisibilityProperty, value); }
        }

        #endregion

        /// <summary>
        /// The record count is checked before the confirm time, so if both are empty only the
        /// record-count message appears.
        /// </summary>
        public bool Validate()
        {
            // This is only an emptiness test on the raw text, so a string of spaces passes and
            // numeric content is not checked here.
            if (string.IsNullOrEmpty(txtMaxRecordCount.Text))
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ServerPropertySettingControl.ReportSearchMaxRecordNotEmpty", this), null);
                return false;
            }

            if (string.IsNullOrEmpty(alarmComfirmTimeEditor.Text))
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ServerPropertySettingControl.AlarmComfirmTimeNotEmpty", this), null);
                return false;
            }

            // This is reached only when both inputs hold some text.
            return true;
        }
    }
}
