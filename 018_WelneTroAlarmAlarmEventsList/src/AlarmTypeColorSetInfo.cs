/*
 * Builds a wizard window holding one AlarmColorSet page for the given machine, plus an extra
 * button that opens text-to-speech settings. Finish saves the page's scheme and row settings, then
 * reports success through the callback.
 */
using System;
using System.Windows.Controls;
using VCom.Windows;
using System.Windows;
using WelneTro.TTSVoiceManager;
using WelneTro.Utility.MultiLanguage;

namespace WelneTro.Alarm.AlarmEventsList
{
    public class AlarmTypeColorSetInfo : BaseWizardWindow
    {
        private AlarmColorSet m_alarmControl;
        public AlarmTypeColorSetInfo(string machineCode)
        {
            m_alarmControl = new AlarmColorSet(machineCode);

            AddContentControl(m_alarmControl);

            FinishButtonText = WelneTro.Utility.MultiLanguage.Services.Text.GetText("AlarmTypeColorSetInfo.FinishButtonText", this);

            Width = 1024;
            Height = 700;

            // Title and description are read from the same localized key, so both show the same
            // text.
            m_alarmControl.WizardContentTitle = MultiLanguageHelper.GetMultiLanguage("AlarmTypeColorSetInfo.AlarmColorSet", this);
            m_alarmControl.WizardContentDescription = MultiLanguageHelper.GetMultiLanguage("AlarmTypeColorSetInfo.AlarmColorSet", this);

            Button btnTTSSetting = new Button();
            btnTTSSetting.Content = MultiLanguageHelper.GetMultiLanguage("AlarmTypeColorSetInfo.TTSSetting", this);
            btnTTSSetting.Height = 22;
            btnTTSSetting.Click += new RoutedEventHandler(btnTTSSetting_Click);
            AddOperateControl(btnTTSSetting);
        }

        /// <summary>
        /// Applies the dialog's values to the TTSVoiceManager singleton only on OK. The pause
        /// settings are assigned before SetTTSParameters applies the language index and the rate.
        /// </summary>
        private void btnTTSSetting_Click(object sender, RoutedEventArgs e)
        {
            TTSSettingDialog dialog = new TTSSettingDialog();
            dialog.ShowDialog((obj, args) =>
                {
                    if (dialog.DialogResult == VCom.Windows.DialogResult.OK)
                    {
                        TTSVoiceManager.TTSVoiceManager.Single.PauseTypeIndex = dialog.PauseTypeIndex;
                        TTSVoiceManager.TTSVoiceManager.Single.PauseTime = dialog.PauseTime;
                        TTSVoiceManager.TTSVoiceManager.Single.PauseChar = dialog.PauseChar;

                        TTSVoiceManager.TTSVoiceManager.Single.SetTTSParameters(dialog.LanguageSelectedIndex, dialog.Rate);
                    }
                });
        }


        #region BaseWizardWindow 成员
        /// <summary>
        /// 当窗口按下Finish按钮时此方法被调用。
        /// </summary>
        /// <param name="action">完成后调用的回调</param>
        public override void Finished(Action<bool> action)
        {
            // Saves before calling back, and the callback always receives true.
            // SaveAlarmFilterWayInfo writes nothing when no scheme is selected.
            m_alarmControl.SaveAlarmFilterWayInfo();
            //关闭窗口
            if (action != null)
            {
                action(true);
            }
        }
        #endregion
    }
}
