/*
 * Keeps alarm records in two stores, pending and finished, and event records in a third. Each
 * store is a nested dictionary keyed by top-level server ID, then ServerNO, then (for alarms)
 * record ID, paired with a list that holds the same objects in insertion order. Incoming alarms
 * are routed by their confirmed and ended flags, and an alarm that finishes is moved out of the
 * pending store with the stored instance carried over. The dictionaries serve keyed lookups and
 * duplicate checks, while the lists serve counts, copies, first-entry removal and trimming by
 * index range. Every add and remove updates a dictionary and its list together so the two stay in
 * step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelneTro.Alarm.AlarmEventsList.Utility;


namespace WelneTro.Alarm.AlarmEventsList.WizarUserControl
{
    /// <summary>
    /// 采用了二次缓存的机制，
    /// 第一次缓存是把从消息库中读取到的未完成的报警(";IsEnded=0") 和已完成的报警(";IsEnded=1") 先进入第一次缓存库，
    /// 然后拿出比较新的数据(";IsEnded=0", ";IsEnded=1")，加入第二次缓存中
    /// 因为当报警未完成时候，可能会重复保存多条记录，如果使用Dictionary<uint, List<AlarmRecord>>，则比较麻烦
    /// ;IsEnded=0 ,会等于1 情况，有可能会不一样，所以得使用第一次缓存过滤掉
    /// </summary>
    public class AlarmEventRecordManager
    {
        /// <summary>
        /// 一级产品头，部门或机组 服务器编号
        /// unDone 未完成报警
        /// </summary>
        Dictionary<Int32, Dictionary<Int32, Dictionary<UInt64, AlarmRecord>>> m_unDoneAlarmRecordDic;

        /// <summary>
        /// unDone 未完成报警
        /// </summary>
        List<AlarmRecord> m_unDoneAlarmRecordList;

        /// <summary>
        /// 一级产品头，部门或机组 服务器编号
        /// Done 已完成报警
        /// </summary>
        Dictionary<Int32, Dictionary<Int32, Dictionary<UInt64, AlarmRecord>>> m_doneAlarmRecordDic;

        /// <summary>
        /// Done 已完成报警
        /// </summary>
        List<AlarmRecord> m_doneAlarmRecordList;

        /// <summary>
        /// 一级产品头，部门或机组 服务器编号
        /// </summary>
        Dictionary<Int32, Dictionary<Int32, HashSet<EventRecord>>> m_eventRecordDic;

        /// <summary>
        /// Event records in the order they were first added, holding the same objects as the sets
        /// in m_eventRecordDic, so index 0 is the oldest record still kept.
        /// </summary>
        List<EventRecord> m_eventRecordList;

        public AlarmEventRecordManager()
        {
            this.Init();
        }

        /// <summary>
        /// Counts are read from the lists, which every add and remove keeps matched to the
        /// dictionaries.
        /// </summary>
        public int DoneAlarmRecordCount
        {
            get { return m_doneAlarmRecordList.Count; }
        }

        public int UnDoneAlarmRecordCount
        {
            get { return m_unDoneAlarmRecordList.Count; }
        }

        public int EventRecordCount
        {
            get { return m_eventRecordList.Count; }
        }

        private void Init()
        {
            m_unDoneAlarmRecordDic = new Dictionary<int, Dictionary<int, Dictionary<ulong, AlarmRecord>>>();
            m_unDoneAlarmRecordList = new List<AlarmRecord>();
            
            m_doneAlarmRecordDic = new Dictionary<int, Dictionary<int, Dictionary<ulong, AlarmRecord>>>();
            m_doneAlarmRecordList = new List<AlarmRecord>();
            
            m_eventRecordDic = new Dictionary<int, Dictionary<int, HashSet<EventRecord>>>();
            m_eventRecordList = new List<EventRecord>();
        }

        #region Copy Method
        /// <summary>
        /// ToList returns a new list, so a caller can iterate it while this manager keeps changing
        /// its own list; the record objects inside are the same ones stored here.
        /// </summary>
        public List<EventRecord> CopyEventRecordList()
        {
            return m_eventRecordList.ToList<EventRecord>();
        }

        public List<AlarmRecord> CopyDoneAlarmRecordList()
        {
            return m_doneAlarmRecordList.ToList<AlarmRecord>();
        }

        public List<AlarmRecord> CopyUnDoneAlarmRecordList()
        {
            return m_unDoneAlarmRecordList.ToList<AlarmRecord>();
        }
        #endregion

        #region AddOrUpdate
        /// <summary>
        /// A null record is ignored. Only a record that is both confirmed and ended goes to the
        /// finished store; confirmed-but-running, ended-but-unconfirmed and neither all count as
        /// pending.
        /// </summary>
        public void AddOrUpdateAlarmRecord(AlarmRecord alarmRecord)
        {
            if (alarmRecord != null)
            {
                if (alarmRecord.IsConfirmed && alarmRecord.IsEnded)
                {
                    AddOrUpdateDoneAlarmRecord(alarmRecord);
                }
                else
                {
                    AddOrUpdateUndoneAlarmRecord(alarmRecord);
                }
            }
        }

        /// <summary>
        /// Adds a pending alarm under TopLevelServerID, then ServerNO, then ID, or updates the one
        /// already stored under those three keys.
        /// </summary>
        private void AddOrUpdateUndoneAlarmRecord(AlarmRecord alarmRecord)
        {
            if (alarmRecord != null)
            {
                if (!(alarmRecord.IsConfirmed && alarmRecord.IsEnded))
                {
                    AlarmRecord record;
                    Dictionary<int, Dictionary<ulong, AlarmRecord>> processServerDic;
                    // Missing outer and inner dictionaries are created on first use, so the first
                    // alarm for a new server builds its whole branch.
                    if (!m_unDoneAlarmRecordDic.TryGetValue(alarmRecord.TopLevelServerID, out processServerDic))
                    {
                        processServerDic = new Dictionary<int, Dictionary<ulong, AlarmRecord>>();
                        m_unDoneAlarmRecordDic.Add(alarmRecord.TopLevelServerID, processServerDic);
                    }

                    Dictionary<ulong, AlarmRecord> alarmRecordDic;
                    if (!processServerDic.TryGetValue(alarmRecord.ServerNO.Value, out alarmRecordDic))
                    {
                        alarmRecordDic = new Dictionary<ulong, AlarmRecord>();
                        processServerDic.Add(alarmRecord.ServerNO.Value, alarmRecordDic);
                    }

                    // A new ID is appended to the end of the list; a known ID keeps its original
                    // object and list position.
                    if (!alarmRecordDic.TryGetValue(alarmRecord.ID, out record))
                    {
                        alarmRecordDic.Add(alarmRecord.ID, alarmRecord);
                        m_unDoneAlarmRecordList.Add(alarmRecord);
                    }
                    else
                    {
                        // Only the Alarm value is copied onto the stored object; the incoming
                        // object itself is not kept when an entry already exists.
                        if (record != alarmRecord)
                        {
                            record.Alarm = alarmRecord.Alarm;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves an alarm from pending to finished when a pending entry with the same three keys
        /// exists, otherwise adds or updates it directly on the finished side.
        /// </summary>
        private void AddOrUpdateDoneAlarmRecord(AlarmRecord alarmRecord)
        {
            if (alarmRecord != null)
            {
                if (alarmRecord.IsConfirmed && alarmRecord.IsEnded)
                {
                    AlarmRecord record;
                    Dictionary<int, Dictionary<ulong, AlarmRecord>> processServerDic;
                    // This lookup uses the pending tree and creates empty branches in it when they
                    // are missing, so the pending tree can hold empty inner dictionaries after a
                    // finished alarm arrives.
                    if (!m_unDoneAlarmRecordDic.TryGetValue(alarmRecord.TopLevelServerID, out processServerDic))
                    {
                        processServerDic = new Dictionary<int, Dictionary<ulong, AlarmRecord>>();
                        m_unDoneAlarmRecordDic.Add(alarmRecord.TopLevelServerID, processServerDic);
                    }

                    Dictionary<ulong, AlarmRecord> unDoneAlarmRecordDic;
                    if (!processServerDic.TryGetValue(alarmRecord.ServerNO.Value, out unDoneAlarmRecordDic))
                    {
                        unDoneAlarmRecordDic = new Dictionary<ulong, AlarmRecord>();
                        processServerDic.Add(alarmRecord.ServerNO.Value, unDoneAlarmRecordDic);
                    }

                    // TryGetValue leaves record null when the ID is not pending, and that null
                    // drives the branch choice further down.
                    if (unDoneAlarmRecordDic.TryGetValue(alarmRecord.ID, out record))
                    {
                        // When the incoming object is the very instance stored as pending, nothing
                        // is copied here, but it is still taken off the pending side before the
                        // else branch below adds it to the finished side.
                        if (record != alarmRecord)
                        {
                            record.Alarm = alarmRecord.Alarm;
                        }
                        // The stored instance, now carrying the new Alarm, leaves both the pending
                        // dictionary and the pending list.
                        unDoneAlarmRecordDic.Remove(alarmRecord.ID);
                        m_unDoneAlarmRecordList.Remove(record);
                    }
                    //和缓存库中的数据进行比较，相同则不进行缓存
                    if (!m_doneAlarmRecordDic.TryGetValue(alarmRecord.TopLevelServerID, out processServerDic))
                    {
                        processServerDic = new Dictionary<int, Dictionary<ulong, AlarmRecord>>();
                        m_doneAlarmRecordDic.Add(alarmRecord.TopLevelServerID, processServerDic);
                    }

                    // From here unDoneAlarmRecordDic holds the finished-side inner dictionary for
                    // this server, not the pending one.
                    if (!processServerDic.TryGetValue(alarmRecord.ServerNO.Value, out unDoneAlarmRecordDic))
                    {
                        unDoneAlarmRecordDic = new Dictionary<ulong, AlarmRecord>();
                        processServerDic.Add(alarmRecord.ServerNO.Value, unDoneAlarmRecordDic);
                    }

                    AlarmRecord doneRecord;
                    // Not found among pending alarms: behaves like the pending add, appending a
                    // new ID or copying Alarm onto an existing finished entry.
                    if (record == null)
                    {
                        if (!unDoneAlarmRecordDic.TryGetValue(alarmRecord.ID, out doneRecord))
                        {
                            unDoneAlarmRecordDic.Add(alarmRecord.ID, alarmRecord);
                            m_doneAlarmRecordList.Add(alarmRecord);
                        }
                        else
                        {
                            if (doneRecord != alarmRecord)
                            {
                                doneRecord.Alarm = alarmRecord.Alarm;
                            }
                        }
                    }
                    else
                    {
                        // Moved from pending: any finished entry with the same ID is dropped first
                        // so Add cannot throw on a duplicate key. For example, ID 42 pending on
                        // server 1/3 arrives confirmed and ended as a new object; the old stored
                        // object gets the new Alarm and is appended to the finished list.
                        if (unDoneAlarmRecordDic.TryGetValue(alarmRecord.ID, out doneRecord))
                        {
                            unDoneAlarmRecordDic.Remove(doneRecord.ID);
                            m_doneAlarmRecordList.Remove(doneRecord);
                        }

                        unDoneAlarmRecordDic.Add(record.ID, record);
                        m_doneAlarmRecordList.Add(record);
                    }
                }
            }
        }
        #endregion

        #region Remove
        /// <summary>
        /// Looks the record up by its three keys in both stores, so any object with matching keys
        /// removes the stored entry.
        /// </summary>
        public void RemoveAlarmRecord(AlarmRecord alarmRecord)
        {
            if (alarmRecord != null)
            {
                RemoveDoneAlarmRecord(alarmRecord);
                RemoveUnDoneAlarmRecord(alarmRecord);
            }
        }

        /// <summary>
        /// The stored object found by key is what leaves the list, not necessarily the argument.
        /// Inner dictionaries stay in place even when they become empty.
        /// </summary>
        public void RemoveDoneAlarmRecord(AlarmRecord alarmRecord)
        {
            AlarmRecord record;
            Dictionary<int, Dictionary<ulong, AlarmRecord>> doneAlarmRecordDic;
            if (alarmRecord != null && m_doneAlarmRecordDic.TryGetValue(alarmRecord.TopLevelServerID, out doneAlarmRecordDic))
            {
                Dictionary<ulong, AlarmRecord> processServerDic;
                if (doneAlarmRecordDic.TryGetValue(alarmRecord.ServerNO.Value, out processServerDic))
                {
                    if (processServerDic.TryGetValue(alarmRecord.ID, out record))
                    {
                        processServerDic.Remove(record.ID);
                        m_doneAlarmRecordList.Remove(record);
                    }
                }
            }
        }

        /// <summary>
        /// Same key lookup as the finished-side removal, applied to the pending dictionary and
        /// list.
        /// </summary>
        public void RemoveUnDoneAlarmRecord(AlarmRecord alarmRecord)
        {
            AlarmRecord record;
            Dictionary<int, Dictionary<ulong, AlarmRecord>> doneAlarmRecordDic;
            if (alarmRecord != null && m_unDoneAlarmRecordDic.TryGetValue(alarmRecord.TopLevelServerID, out doneAlarmRecordDic))
            {
                Dictionary<ulong, AlarmRecord> processServerDic;
                if (doneAlarmRecordDic.TryGetValue(alarmRecord.ServerNO.Value, out processServerDic))
                {
                    if (processServerDic.TryGetValue(alarmRecord.ID, out record))
                    {
                        processServerDic.Remove(record.ID);
                        m_unDoneAlarmRecordList.Remove(record);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 添加 EventRecord
        /// 增加 顺序以此是不相同的ID, 一级产品头，部门或机组 服务器编号，EventRecord.ID
        /// </summary>
        /// <param name="eventRecord"></param>
        public void AddEventRecord(EventRecord eventRecord)
        {
            // Events are grouped only by TopLevelServerID and ServerNO; within a server they sit
            // in a HashSet, so duplicates are judged by EventRecord's own equality rather than by
            // an ID key.
            if (eventRecord != null)
            {
                Dictionary<int, HashSet<EventRecord>> eventRecordServerDic;
                //最高级节点ID
                if (!m_eventRecordDic.TryGetValue(eventRecord.TopLevelServerID, out eventRecordServerDic))
                {
                    eventRecordServerDic = new Dictionary<int, HashSet<EventRecord>>();
                    m_eventRecordDic.Add(eventRecord.TopLevelServerID, eventRecordServerDic);
                }

                HashSet<EventRecord> eventRecordSet;
                if (!eventRecordServerDic.TryGetValue(eventRecord.ServerNO.Value, out eventRecordSet))
                {
                    eventRecordSet = new HashSet<EventRecord>();
                    eventRecordServerDic.Add(eventRecord.ServerNO.Value, eventRecordSet);
                }

                // A record the set already holds is skipped, which keeps it from appearing twice
                // in the list.
                if (!eventRecordSet.Contains(eventRecord))
                {
                    eventRecordSet.Add(eventRecord);
                    m_eventRecordList.Add(eventRecord);
                }
            }
        }

        #region GetRecordRange
        /// <summary>
        /// 尽量传递具体的remainingCount值，而removingCount应该尽量的小，有利于提高程序的性能，
        /// 比如从后面移除EventRecord，如果考虑保留10000个EventRecord，应该如下:
        ///   List：274-273-272-...-3-2-1-0
        ///     |删除的|       | 保留的 |
        ///                    |        |
        /// removingCount = size- 10000; remainingCount = -1; startIndex = -1; isFromTailToHead = true;
        /// 或者 used remainingCount value，
        /// remainingCount = 10000; removingCount = -1; startIndex = -1; isFromTailToHead = true;
        ///   List：274-273-272-...-3-2-1-0
        ///     |删除的|       | 保留的 |
        /// 
        ///   从头到尾，如果考虑保留10000个EventRecord，应该如下:
        /// remainingCount = -1; removingCount = -1; startIndex = -1; isFromTailToHead = false;
        /// 或者 used remainingCount value，以上两个case执行的RemoveEventRecordRange方法代码一样
        /// remainingCount = size - 10000; removingCount = -1; startIndex = -1; isFromTailToHead = false;
        ///   List：274-273-272-...-3-2-1-0  
        ///     | 保留的 |       |删除的|
        ///     |       |
        ///     |
        /// </summary>
        /// <param name="remainingCount"></param>
        public List<EventRecord> RemoveEventRecordRange(int remainingCount, int removingCount = -1, int startIndex = -1, bool isFromTailToHead = false)
        {
            // Picks list entries by index, then removes each through RemoveEventRecord so the set
            // and the list both lose it. The removed records are returned in the order the range
            // method produced them.
            List<EventRecord> eventRecordList = GetAlarmEventRecordRange<EventRecord>(m_eventRecordList, remainingCount, removingCount, startIndex, isFromTailToHead);
            foreach (var eventRecord in eventRecordList)
            {
                RemoveEventRecord(eventRecord);
            }
            return eventRecordList;
        }

        public List<AlarmRecord> RemoveDoneAlarmRecordRange(int remainingCount,
            int removingCount = -1, int startIndex = -1, bool isFromTailToHead = false)
        {
            // Same pattern for the finished store; each pick is removed by its three keys.
            List<AlarmRecord> eventRecordList = GetAlarmEventRecordRange<AlarmRecord>(m_doneAlarmRecordList, remainingCount, removingCount, startIndex, isFromTailToHead);
            foreach (var eventRecord in eventRecordList)
            {
                RemoveDoneAlarmRecord(eventRecord);
            }

            return eventRecordList;
        }

        public List<AlarmRecord> RemoveUnDoneAlarmRecordRange(int remainingCount,
            int removingCount = -1, int startIndex = -1, bool isFromTailToHead = false)
        {
            // Same pattern for the pending store.
            List<AlarmRecord> eventRecordList = GetAlarmEventRecordRange<AlarmRecord>(m_unDoneAlarmRecordList, remainingCount, removingCount, startIndex, isFromTailToHead);
            foreach (var eventRecord in eventRecordList)
            {
                RemoveUnDoneAlarmRecord(eventRecord);
            }

            return eventRecordList;
        }

        /// <summary>
        /// 获取要被移除的记录
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sourceList"></param>
        /// <param name="remainingCount"></param>
        /// <param name="removingCount"></param>
        /// <param name="startIndex"></param>
        /// <param name="isFromTailToHead"></param>
        /// <returns></returns>
        private List<T> GetAlarmEventRecordRange<T>(List<T> sourceList,
            int remainingCount, int removingCount = -1, int startIndex = -1, bool isFromTailToHead = true) where T : AlarmEventRecord
        {
            // Returns the entries to remove, never modifying sourceList itself; callers do the
            // removal afterwards. A null source gives an empty list.
            List<T> removinglist = new List<T>();
            if (sourceList != null)
            {
                int count = sourceList.Count;
                // A removingCount is turned into a remainingCount only when remainingCount is
                // negative. With count 12 and removingCount 5, remainingCount becomes 7; with
                // removingCount 20 it clamps to 0 and every entry is picked.
                if (remainingCount < 0 && removingCount > 0)
                {
                    remainingCount = count - removingCount;
                    if (remainingCount < 0)
                    {
                        remainingCount = 0;
                    }
                }

                // Both branches pick indexes from remainingCount up to count - 1; only the order
                // of the result differs. A remainingCount at or above count picks nothing.
                if (isFromTailToHead)
                {
                    if (remainingCount >= 0)
                    {
                        // With count 12 and remainingCount 7 this yields indexes 11, 10, 9, 8, 7,
                        // keeping indexes 0 to 6.
                        for (int index = count - 1; index >= remainingCount; index--)
                        {
                            removinglist.Add(sourceList[index]);
                        }
                    }
                }
                else
                {
                    // Walks head to tail in list order. With remainingCount 7 and count 12,
                    // indexes 7 to 11 are returned. A negative remainingCount here collects
                    // nothing.
                    if (remainingCount >= 0)
                    {
                        for (int index = remainingCount; index < count; index++)
                        {
                            removinglist.Add(sourceList[index]);
                        }
                    }
                }
            }
            return removinglist;
        }

        /// <summary>
        /// Does nothing for a null record or unknown server keys.
        /// </summary>
        public void RemoveEventRecord(EventRecord eventRecord)
        {
            Dictionary<int, HashSet<EventRecord>> eventRecordServerDic;
            if (eventRecord != null && m_eventRecordDic.TryGetValue(eventRecord.TopLevelServerID, out eventRecordServerDic))
            {
                HashSet<EventRecord> eventRecordSet;
                if (eventRecordServerDic.TryGetValue(eventRecord.ServerNO.Value, out eventRecordSet))
                {
                    if (eventRecordSet.Contains(eventRecord))
                    {
                        eventRecordSet.Remove(eventRecord);
                        m_eventRecordList.Remove(eventRecord);
                    }

                    // Empty sets and then empty server dictionaries are pruned, so AddEventRecord
                    // rebuilds the branch next time. This check runs even when the record was not
                    // in the set.
                    if (eventRecordSet.Count == 0)
                    {
                        eventRecordServerDic.Remove(eventRecord.ServerNO.Value);
                        if (eventRecordServerDic.Count == 0)
                        {
                            m_eventRecordDic.Remove(eventRecord.TopLevelServerID);
                        }
                    }
                }
            }
        }
        #endregion

        #region Clear

        /// <summary>
        /// Clears one top-level server from both alarm stores; other servers are untouched.
        /// </summary>
        public void ClearAlarmRecord(int topLevelServerID)
        {
            ClearDoneAlarmRecord(topLevelServerID);
            ClearUndoneAlarmRecord(topLevelServerID);
        }

        public void ClearAlarmRecord()
        {
            ClearUndoneAlarmRecord();
            ClearDoneAlarmRecord();
        }

        public void ClearUndoneAlarmRecord()
        {
            m_unDoneAlarmRecordDic.Clear();
            m_unDoneAlarmRecordList.Clear();
        }

        public void ClearDoneAlarmRecord()
        {
            m_doneAlarmRecordDic.Clear();
            m_doneAlarmRecordList.Clear();
        }


        public void ClearDoneAlarmRecord(int topLevelServerID)
        {
            Dictionary<int, Dictionary<ulong, AlarmRecord>> alarmRecodDic;
            if (m_doneAlarmRecordDic.TryGetValue(topLevelServerID, out alarmRecodDic))
            {
                Dictionary<ulong, AlarmRecord> alarmDic;
                // The top-level key is dropped inside the loop, but the loop runs over the inner
                // dictionary, a separate object, so every server's records still leave the list;
                // repeated Remove calls on the missing key just return false.
                foreach( var item in alarmRecodDic)
                {
                   alarmDic =  item.Value;
                   foreach (var alarmItem in alarmDic)
                   {
                       m_doneAlarmRecordList.Remove(alarmItem.Value);
                   }
                    m_doneAlarmRecordDic.Remove(topLevelServerID);
                }
            }
        }

        /// <summary>
        /// Same per-server clearing for the pending store.
        /// </summary>
        public void ClearUndoneAlarmRecord(int topLevelServerID)
        {
            Dictionary<int, Dictionary<ulong, AlarmRecord>> alarmRecodDic;
            if (m_unDoneAlarmRecordDic.TryGetValue(topLevelServerID, out alarmRecodDic))
            {
                Dictionary<ulong, AlarmRecord> alarmDic;
                foreach (var item in alarmRecodDic)
                {
                    alarmDic = item.Value;
                    foreach (var alarmItem in alarmDic)
                    {
                        m_unDoneAlarmRecordList.Remove(alarmItem.Value);
                    }
                    m_unDoneAlarmRecordDic.Remove(topLevelServerID);
                }
            }
        }

        /// <summary>
        /// Same per-server clearing for event records. Each List.Remove scans the list, so clearing
        /// a large server costs time in proportion to list size times record count.
        /// </summary>
        public void ClearEventRecord(int topLevelServerID)
        {
            Dictionary<int, HashSet<EventRecord>> processEventRecordDic;
            if (m_eventRecordDic.TryGetValue(topLevelServerID, out processEventRecordDic))
            {
                HashSet<EventRecord> recordSet;
                foreach (var item in processEventRecordDic)
                {
                    recordSet = item.Value;
                    foreach (var record in recordSet)
                    {
                        m_eventRecordList.Remove(record);
                    }
                    m_eventRecordDic.Remove(topLevelServerID);
                }
            }
        }

        /// <summary>
        /// Empties the event dictionary and list together; alarm stores are untouched.
        /// </summary>
        public void ClearEventRecord()
        {
            m_eventRecordDic.Clear();
            m_eventRecordList.Clear();
        }
        #endregion

        /// <summary>
        /// Returns false as soon as any of the three key levels is missing.
        /// </summary>
        public bool ContainsUndoneAlarmRecord(int topLevelServerID, int serverNO, UInt64 alarmRecordID)
        {
            bool flag = false;
            Dictionary<int, Dictionary<ulong, AlarmRecord>> alarmRecodDic;
            if (m_unDoneAlarmRecordDic.TryGetValue(topLevelServerID, out alarmRecodDic))
            {
                Dictionary<ulong, AlarmRecord> alarmDic;
                if (alarmRecodDic.TryGetValue(serverNO, out alarmDic))
                {
                    if (alarmDic.ContainsKey(alarmRecordID))
                    {
                        flag = true;
                    }
                }
            }

            return flag;
        }

        public bool ContainsDoneAlarmRecord(int topLevelServerID, int serverNO, ulong alarmRecordID)
        {
            bool flag = false;
            Dictionary<int, Dictionary<ulong, AlarmRecord>> alarmRecodDic;
            if (m_doneAlarmRecordDic.TryGetValue(topLevelServerID, out alarmRecodDic))
            {
                Dictionary<ulong, AlarmRecord> alarmDic;
                if (alarmRecodDic.TryGetValue(serverNO, out alarmDic))
                {
                    if (alarmDic.ContainsKey(alarmRecordID))
                    {
                        flag = true;
                    }
                }
            }

            return flag;
        }

        /// <summary>
        /// Takes the head of the list, the oldest event still kept, and removes it through
        /// RemoveEventRecord. Returns false with a null out value when the list is empty.
        /// </summary>
        public bool RemoveFirstEventRecord(out EventRecord eventRecord)
        {
            eventRecord = null;
            bool flag = false;
            if (this.EventRecordCount > 0)
            {
                eventRecord = m_eventRecordList[0];
                this.RemoveEventRecord(eventRecord);
                flag = true;
            }

            return flag;
        }

        /// <summary>
        /// Finished alarms are taken before pending ones; the pending store is tried only when the
        /// finished list is empty.
        /// </summary>
        public bool RemoveFirstAlarmRecord(out AlarmRecord alarmRecord)
        {
            bool flag = RemoveFirstDoneAlarmRecord(out alarmRecord);

            if (!flag)
            {
                flag = RemoveFirstUnDoneAlarmRecord(out alarmRecord);
            }

            return flag;
        }

        public bool RemoveFirstDoneAlarmRecord(out AlarmRecord alarmRecord)
        {
            alarmRecord = null;
            bool flag = false;
            if (this.DoneAlarmRecordCount > 0)
            {
                alarmRecord = m_doneAlarmRecordList[0];
                // RemoveAlarmRecord checks both stores, so a pending entry with the same three
                // keys is removed as well.
                this.RemoveAlarmRecord(alarmRecord);
                flag = true;
            }
            return flag;
        }

        public bool RemoveFirstUnDoneAlarmRecord(out AlarmRecord alarmRecord)
        {
            alarmRecord = null;
            bool flag = false;
            if (this.UnDoneAlarmRecordCount > 0)
            {
                alarmRecord = m_unDoneAlarmRecordList[0];
                // Also goes through RemoveAlarmRecord, so a finished entry with the same keys
                // would be removed too.
                this.RemoveAlarmRecord(alarmRecord);
                flag = true;
            }
            return flag;
        }
    }
}
