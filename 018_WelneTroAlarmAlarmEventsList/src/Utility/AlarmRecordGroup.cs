/*
 * Keeps a set of alarm records keyed by alarm ID in ascending order. A record replaces the old one
 * when its ID arrives again, and the count and latest record are announced after every add or
 * remove so that bound views refresh.
 */
using System.Collections.Generic;
using System.Linq;
using WelneTro.Utility.MultiLanguage;

namespace WelneTro.Alarm.AlarmEventsList.Utility
{
    public class AlarmRecordGroup : BasePropertyChangedNotifier
    {
        public AlarmRecordGroup()
        {
            AlarmRecordDic = new SortedDictionary<ulong, AlarmRecord>();
        }

        /// <summary>
        /// 最新的告警记录
        /// </summary>
        public AlarmRecord LatestAlarmRecord
        {
            get
            {
                AlarmRecord alarmRecord = null;
                if (null != AlarmRecordDic && AlarmRecordDic.Count > 0)
                {
                    // The last entry has the highest ID; for IDs 5, 9 and 7 added in any order, it
                    // returns the record for 9. ElementAt walks the dictionary, so the cost grows
                    // with the count.
                    alarmRecord = AlarmRecordDic.ElementAt(AlarmRecordDic.Count - 1).Value;
                }

                return alarmRecord;
            }
        }

        /// <summary>
        /// 按报警ID存放的告警数据。
        /// </summary>
        public SortedDictionary<ulong, AlarmRecord> AlarmRecordDic
        {
            get;
            private set;
        }

        public int AlarmRecordCount
        {
            get
            {
                int ruleCount = 0;
                if (null != AlarmRecordDic)
                {
                    ruleCount = AlarmRecordDic.Count;
                }

                return ruleCount;
            }
        }

        private void NotifyAlarmRecordInfoChange()
        {
            OnPropertyChanged("AlarmRecordCount");
            OnPropertyChanged("LatestAlarmRecord");
        }

        public void AddOrUpdateAlarmRecord(AlarmRecord alarmRecord)
        {
            // Records without an alarm are skipped, since their ID would read 0.
            if (null != alarmRecord && null != alarmRecord.Alarm)
            {
                // Removing before adding lets a record with an existing ID replace the old one;
                // Add alone would throw on the duplicate key.
                AlarmRecordDic.Remove(alarmRecord.ID);
                AlarmRecordDic.Add(alarmRecord.ID, alarmRecord);

                NotifyAlarmRecordInfoChange();
            }
        }

        public void RemoveAlarmRecord(AlarmRecord alarmRecord)
        {
            if (null != alarmRecord && null != alarmRecord.Alarm)
            {
                AlarmRecordDic.Remove(alarmRecord.ID);

                NotifyAlarmRecordInfoChange();
            }
        }

        public bool TryGetAlarmRecord(ulong alarmID, out AlarmRecord alarmRecord)
        {
            return AlarmRecordDic.TryGetValue(alarmID, out alarmRecord);
        }
    }
}
