/*
 * Holds a flat, newest-first list of alarm records for binding, backed by a three-level index by
 * top-level server ID, server number and alarm ID that rejects duplicates and serves lookups. Add,
 * remove and clear change the index and the collection together, while ContainsAlarmRecord reads
 * only the index. InitFrom rebuilds the whole list from the groups of an AlarmRecordGroupCombiner,
 * and replacing the collection raises a property change for bindings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WelneTro.Alarm.AlarmEventsList.Utility
{
    public class AlarmRecordCombiner : BasePropertyChangedNotifier
    {
        #region Field

        private ObservableCollection<AlarmRecord> m_alarmRecordCollection;

        /// <summary>
        /// Same shape as the event index: every indexed record is also in AlarmRecordCollection,
        /// and emptied inner dictionaries stay.
        /// </summary>
        private Dictionary<int, Dictionary<int, Dictionary<UInt64, AlarmRecord>>> m_alarmRecordDic;

        #endregion

        #region constructor

        public AlarmRecordCombiner()
        {
            this.m_alarmRecordDic = new Dictionary<int, Dictionary<int, Dictionary<ulong, AlarmRecord>>>();
            this.AlarmRecordCollection = new ObservableCollection<AlarmRecord>();
        }

        #endregion

        #region Function

        public ObservableCollection<AlarmRecord> AlarmRecordCollection
        {
            get
            {
                return m_alarmRecordCollection;
            }
            // Raises PropertyChanged only when a different instance is assigned. The index is not
            // rebuilt, so a replacement collection matches it only if it holds the same records.
            set
            {
                if (m_alarmRecordCollection != value)
                {
                    m_alarmRecordCollection = value;
                    OnPropertyChanged("AlarmRecordCollection");
                }
            }
        }

        /// <summary>
        /// Null is ignored, and ServerNO must hold a value. A new ID is indexed and inserted at
        /// index 0. A repeated ID copies only Alarm onto the stored record, so the original object
        /// stays in both the index and the list.
        /// </summary>
        public void AddOrUpdateAlarmRecord(AlarmRecord alarmRecord)
        {
            if (alarmRecord != null)
            {
                AlarmRecord existingAlarmRecord;
                Dictionary<int, Dictionary<UInt64, AlarmRecord>> topLeverServerIDInfo;
                if (!this.m_alarmRecordDic.TryGetValue(alarmRecord.TopLevelServerID, out topLeverServerIDInfo))
                {
                    topLeverServerIDInfo = new Dictionary<int, Dictionary<ulong, AlarmRecord>>();
                    this.m_alarmRecordDic.Add(alarmRecord.TopLevelServerID, topLeverServerIDInfo);
                }

                Dictionary<UInt64, AlarmRecord> serverNOInfo;
                if (!topLeverServerIDInfo.TryGetValue(alarmRecord.ServerNO.Value, out serverNOInfo))
                {
                    serverNOInfo = new Dictionary<UInt64, AlarmRecord>();
                    topLeverServerIDInfo.Add(alarmRecord.ServerNO.Value, serverNOInfo);
                }

                if (!serverNOInfo.TryGetValue(alarmRecord.ID, out existingAlarmRecord))
                {
                    serverNOInfo.Add(alarmRecord.ID, alarmRecord);
                    AlarmRecordCollection.Insert(0, alarmRecord);
                }
                else
                {
                    if (existingAlarmRecord != alarmRecord)
                    {
                        existingAlarmRecord.Alarm = alarmRecord.Alarm;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing if the server, server number or ID is not indexed.
        /// </summary>
        public void RemoveAlarmRecord(int topLevelServerID, int serverNO, UInt64 alarmRecordID)
        {
            AlarmRecord alarmRecord;
            Dictionary<int, Dictionary<UInt64, AlarmRecord>> topLeverServerIDInfo;
            Dictionary<UInt64, AlarmRecord> serverNOInfo;
            if (this.m_alarmRecordDic.TryGetValue(topLevelServerID, out topLeverServerIDInfo))
            {
                if (topLeverServerIDInfo.TryGetValue(serverNO, out serverNOInfo))
                {
                    if (serverNOInfo.TryGetValue(alarmRecordID, out alarmRecord))
                    {
                        serverNOInfo.Remove(alarmRecord.ID);
                        this.AlarmRecordCollection.Remove(alarmRecord);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when any level is missing, and never creates index entries while looking.
        /// </summary>
        public bool ContainsAlarmRecord(int topLevelServerID, int serverNO, UInt64 alarmRecordID)
        {
            bool exist = false;
            Dictionary<int, Dictionary<UInt64, AlarmRecord>> topLeverServerIDInfo;
            Dictionary<UInt64, AlarmRecord> serverNOInfo;
            if (this.m_alarmRecordDic.TryGetValue(topLevelServerID, out topLeverServerIDInfo))
            {
                if (topLeverServerIDInfo.TryGetValue(serverNO, out serverNOInfo))
                {
                    exist = serverNOInfo.ContainsKey(alarmRecordID);
                }
            }

            return exist;
        }

        /// <summary>
        /// Drops all records of one top-level server from the list and the index. Removing from the
        /// outer dictionary while an inner one is enumerated does not disturb that enumeration, and
        /// the removal simply repeats for each server number.
        /// </summary>
        public void ClearAlarmRecord(int topLevelServerID)
        {
            Dictionary<int, Dictionary<UInt64, AlarmRecord>> topLeverServerIDInfo;
            if (this.m_alarmRecordDic.TryGetValue(topLevelServerID, out topLeverServerIDInfo))
            {
                foreach (KeyValuePair<int, Dictionary<ulong, AlarmRecord>> item in topLeverServerIDInfo)
                {
                    Dictionary<UInt64, AlarmRecord> serverNOInfo = item.Value;
                    foreach (KeyValuePair<ulong, AlarmRecord> serverInfo in serverNOInfo)
                    {
                        this.AlarmRecordCollection.Remove(serverInfo.Value);
                    }

                    this.m_alarmRecordDic.Remove(topLevelServerID);
                }
            }
        }

        public void ClearAlarmRecord()
        {
            this.m_alarmRecordDic.Clear();
            this.AlarmRecordCollection.Clear();
        }

        /// <summary>
        /// Does nothing, not even clearing, when the combiner or its group collection is null.
        /// Groups are walked from last to first and each record is inserted at the top, so the list
        /// ends in group order: groups [G0 with a, G1 with b] put b in first, then a above it,
        /// leaving [a, b]. An ID found in more than one group keeps the object from the later group
        /// and takes Alarm from the earlier one.
        /// </summary>
        public void InitFrom(AlarmRecordGroupCombiner alarmRecordGroupCombiner)
        {
            if (alarmRecordGroupCombiner != null && alarmRecordGroupCombiner.AlarmRecordGroupCollection != null)
            {
                ClearAlarmRecord();
                for (int i = alarmRecordGroupCombiner.AlarmRecordGroupCollection.Count - 1; i >= 0; i--)
                {
                    AlarmRecordGroup alarmRecordGroup = alarmRecordGroupCombiner.AlarmRecordGroupCollection[i];
                    // Null groups and groups without a record dictionary are skipped.
                    if (alarmRecordGroup != null && alarmRecordGroup.AlarmRecordDic != null)
                    {
                        foreach (KeyValuePair<UInt64, AlarmRecord> item in alarmRecordGroup.AlarmRecordDic)
                        {
                            AlarmRecord alarmRecord = item.Value;
                            AddOrUpdateAlarmRecord(alarmRecord);
                        }
                    }
                }
            }
        }

        #endregion Function
    }
}
