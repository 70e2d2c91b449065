/*
 * A wizard window with an AlarmComfirmView for entering a user, password and description. Finished
 * finds the server connection whose top-level node id is in the high 32 bits of the alarm key. It
 * sends the confirm or end request with the entered values and shows any error code in a message
 * box. It then calls the wizard callback and ActionComfirm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VCom.Windows;
using WelneTro.Alarm.AlarmEventsList.Utility;
using WelneTro.Alarm.AlarmEventsList.WizarUserControl;
using WelneTro.UiMessage;
using WelneTro.Utility.MultiLanguage;

namespace WelneTro.Alarm.AlarmEventsList.Common
{
    /// <summary>
    /// Asks for a user, password and description (AlarmComfirmView) to confirm (type "0") or end
    /// (type "1") the alarms of one server, and sends them.
    /// </summary>
    public class AlarmComfirm : BaseWizardWindow
    {
        private readonly string m_type;
        private readonly long m_alarmKeyID;
        private readonly List<AlarmRecord> m_alarmRecords;
        private readonly AlarmComfirmView m_view;

        public AlarmComfirm(string type, long alarmKeyID, List<AlarmRecord> alarmRecords)
        {
            m_type = type;
            m_alarmKeyID = alarmKeyID;
            m_alarmRecords = alarmRecords;
            m_view = new AlarmComfirmView(type, alarmKeyID);
            // Type "0" gets the confirm title; any other value gets the end title.
            m_view.WizardContentTitle = MultiLanguageHelper.GetMultiLanguage(type == "0" ? "AlarmComfirm.ConfirmTitle" : "AlarmComfirm.EndTitle", this);
            AddContentControl(m_view);
            Width = 420;
            Height = 320;
        }

        /// <summary>
        /// Called with false when the alarms were sent, so the next server's dialog follows.
        /// </summary>
        public Action<bool> ActionComfirm { get; set; }

        public override void Finished(Action<bool> action)
        {
            // For example, a key of (5 << 32) + n selects node 5.
            int serverNodeId = (int)(m_alarmKeyID >> 32);
            UiServerTcpCommunication communicator = FrameworkWindowHolder.FrameworkWindow.ServerManager.Communications
                .FirstOrDefault(c => c.TopLevelServerNodeID == serverNodeId);
            // FirstOrDefault gives null when no connection matches, and that null is passed on
            // unchanged.
            AlarmEventManageCenter.SinglInstance.SendConfirmOrEndAlarmMsg(communicator, m_alarmRecords,
                m_view.txtName.Text, m_view.txtPwd.Password, m_view.txtDesc.Text, m_type == "0",
                errorCode => Dispatcher.BeginInvoke(new Action(() => UiMessageBox.ShowDialog(WelneTro.Utility.MultiLanguage.Services.GetText(errorCode)))));
            // Both callbacks run once the send call returns, whether or not an error was reported.
            if (action != null)
            {
                action(true);
            }
            if (ActionComfirm != null)
            {
                ActionComfirm(false);
            }
        }
    }
}
