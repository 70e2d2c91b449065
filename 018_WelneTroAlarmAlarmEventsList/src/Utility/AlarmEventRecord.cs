/*
 * A base record that wraps a UiAlarm for display. It exposes the alarm's ID and server number,
 * with defaults when no alarm is set, and resolves the alarm class name per server through the
 * static GetAlarmClassDesc, which AlarmClassConvert also uses. Setting a new alarm raises a change
 * for Alarm and then calls the ProcessAlarmChanged hook, which subclasses override to refresh
 * their own values.
 */
using VCom.Windows;
using WelneTro.UiObject;
using WelneTro.Utility.MultiLanguage;

namespace WelneTro.Alarm.AlarmEventsList.Utility
{
    public class AlarmEventRecord : BasePropertyChangedNotifier
    {
        #region Alarm对象有关属性

        public ulong ID
        {
            get
            {
                if (null == Alarm)
                {
                    return 0;
                }

                return Alarm.ID;
            }
        }

        int m_topLevelServerID;
        public int TopLevelServerID
        {
            get { return m_topLevelServerID; }
            set { m_topLevelServerID = value; }
        }

        public UiServerNO ServerNO
        {
            get
            {
                UiServerNO serverNO = UiServerNO.Empty;
                if (null != Alarm)
                {
                    serverNO = Alarm.ServerNO;
                }

                return serverNO;
            }
        }

        /// <summary>
        /// 服务器编码字符串。如在数据分区中，就是另一个服务器的编码字符串。
        /// </summary>
        public string MachineCodeString
        {
            get;
            set;
        }

        string m_alarmEventClassDesc;
        /// <summary>
        /// 根据AlarmClass和ServerName获得对应服务器的告警/事件名称.
        /// </summary>
        public string AlarmEventClassDesc
        {
            get
            {
                // The name is computed lazily once both the alarm and MachineCodeString are
                // present, and then kept: later changes to either do not recompute it, and until
                // both are present the getter returns null.
                if (null == m_alarmEventClassDesc && null != Alarm && !string.IsNullOrEmpty(MachineCodeString))
                {
                    m_alarmEventClassDesc = GetAlarmClassDesc(Alarm.AlarmClass, MachineCodeString);
                }

                return m_alarmEventClassDesc;
            }
        }

        UiAlarm m_alarm;
        public UiAlarm Alarm
        {
            get
            {
                return m_alarm;
            }
            set
            {
                // Null and the same instance are ignored, so the change notice and the hook run
                // only on a real change.
                if (null != value && value != m_alarm)
                {
                    m_alarm = value;

                    OnPropertyChanged("Alarm");
                    ProcessAlarmChanged();
                }
            }
        }

        protected virtual void ProcessAlarmChanged()
        {
        }

        #endregion //Alarm对象有关属性

        public static string GetAlarmClassDesc(int alarmClassID, string machineCodeString)
        {
            // A null or empty machine code gives the localized server-name-is-null text, the same
            // text AlarmClassConvert returns for a null server name.
            if (string.IsNullOrEmpty(machineCodeString))
            {
                return MultiLanguageHelper.GetMultiLanguage("AlarmClassConvert.ServerNameIsNull", typeof(WelneTro.Alarm.AlarmEventsList.AlarmClassConvert));
            }

            AlarmDataUtility _alarmDataUtility = AlarmDataUtility.Singleton;
            UiAlarmClass _theAlarmClass = _alarmDataUtility.GetAlarmClass(machineCodeString, alarmClassID);

            if (null != _theAlarmClass)
            {
                return _theAlarmClass.FullName;
            }
            else
            {
                // An unknown class gets the localized prefix followed by its ID; for example, ID
                // 12 gives the prefix followed by "12".
                return MultiLanguageHelper.GetMultiLanguage("AlarmClassConvert.UnKnownAlarmClass", typeof(WelneTro.Alarm.AlarmEventsList.AlarmClassConvert)) + alarmClassID.ToString();
            }
        }
    }
}
