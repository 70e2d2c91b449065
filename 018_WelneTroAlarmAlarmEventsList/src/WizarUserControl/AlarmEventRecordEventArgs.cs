/*
 * Carries one AlarmEventRecord as event data, set in the constructor and read-only to outside
 * code.
 */
using System;
using WelneTro.Alarm.AlarmEventsList.Utility;

namespace WelneTro.Alarm.AlarmEventsList.WizarUserControl
{

    public class AlarmEventRecordEventArgs : EventArgs
    {
        public AlarmEventRecord AlarmEventRecord { get; private set; }
        public AlarmEventRecordEventArgs(AlarmEventRecord alarmEventRecord)
        {
            AlarmEventRecord = alarmEventRecord;
        }
    }

}
