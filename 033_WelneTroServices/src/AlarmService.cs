/*
 * Keeps an in-memory store of alarm and event records for each top-level server, along with
 * indexes kept in step with it: per-level counters, ascending (level, count) lists for all,
 * unconfirmed and uncleared records at server and per-source scope, per-source ID sets, and count
 * tables by condition, class, area and card brush result. AddAlarm and RemoveAlarm grow and shrink
 * these structures together, and one RefreshAlarmStatus overload swaps in a newer copy while
 * moving it out of the unconfirmed and uncleared lists. After each add, that server's lowest-ID
 * records are removed while the alarm or event totals exceed their maximums. Most queries read the
 * indexes rather than the store, and the three events are raised synchronously on the calling
 * thread. The single instance comes from AlarmManager, and no member takes a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelneTro.UiObject;
using System.Diagnostics;
using System.Xml.Linq;
using System.Xml.XPath;

namespace WelneTro.Services
{
    /// <summary>
    /// A single shared instance, reached through AlarmManager; the private constructor only creates
    /// empty outer dictionaries, and every inner dictionary, set or list is created lazily the
    /// first time a server, source, class, area or level needs it.
    /// </summary>
    public sealed class AlarmService
    {
        /// <summary>
        /// Event 報告
        /// </summary>
        private const int ALARM_LEVEL_EVENT     = 0;
        /// <summary>
        /// 一般警報
        /// </summary>
        private const int ALARM_LEVEL_NORMAL    = 1;

        /// <summary>
        /// 重要警報
        /// </summary>
        private const int ALARM_LEVEL_IMPORTANT = 2;

        /// <summary>
        /// 緊急警報
        /// </summary>
        private const int ALARM_LEVEL_URGENT    = 3;

        /// <summary>
        /// 警报消除的标志位
        /// </summary>
        private const int ALARM_STATUS_MSG_CONFIRME = 0x10;

        /// <summary>
        /// 默认最大报警数量
        /// </summary>
        private const int DEF_MAX_ALARM_COUNT = 5000;

        /// <summary>
        /// 默认最大Event数量
        /// </summary>
        private const int DEF_MAX_EVENT_COUNT = 5000;

        /// <summary>
        /// Singleton
        /// </summary>
        private class Nested
        {
            /// <summary>
            /// An explicit static constructor, even an empty one, makes the runtime run Nested's
            /// type initialiser only at its first use, so the instance below is built on the first
            /// read of AlarmManager; type initialisation also runs once, so concurrent first reads
            /// cannot build two instances.
            /// </summary>
            static Nested()
            {
            }

            internal static readonly AlarmService AlarmManager = new AlarmService();
        }

        #region Utility Method

        /// <summary>
        /// Maps a list element to the int key the generic searches compare; the level helpers pass
        /// a lambda that casts KeyAndValue.Key to int.
        /// </summary>
        private delegate int GetCompareKey<T>(T compareObject);

        /// <summary>
        /// A (level, count) pair held in the level lists; being a struct, reading it from a List
        /// yields a copy, so every change to Value must be written back into the list slot to take
        /// effect.
        /// </summary>
        private struct KeyAndValue
        {
            private uint m_key;
            private int m_value;

            /// <summary>
            /// The this() call zero-initialises both fields first, which a struct constructor needs
            /// before it may call the property setters below.
            /// </summary>
            public KeyAndValue(uint key, int value)
                : this()
            {
                Key = key;
                Value = value;
            }

            public uint Key
            {
                get { return m_key; }
                set { m_key = value; }
            }

            public int Value
            {
                get { return m_value; }
                set { m_value = value; }
            }
        }

        /// <summary>
        /// Returns the index at which target would be inserted into an ascending int list, or -1
        /// when target is already present or the range closes empty; an empty list returns 0 before
        /// the range check, so heightIndex may be -1. Example with [2, 5, 9] and target 1: half 1
        /// holds 5, 1 is not above 2 at index 0, the range narrows to [0, 0], and with no element
        /// left of index 0 the result is 0.
        /// </summary>
        private int BinarySearchInsertIndex(List<int> searchList, int lowIndex, int heightIndex, int target)
        {
            if (searchList.Count == 0)
            {
                return 0;
            }
            else if (lowIndex > heightIndex)
            {
                return -1;
            }

            int HalfIndex = (lowIndex + heightIndex) / 2;

            if (target == searchList[HalfIndex])
            {
                return -1;
            }
            else if (target > searchList[HalfIndex])
            {
                if (HalfIndex + 1 < searchList.Count)
                {
                    if (target < searchList[HalfIndex + 1])
                    {
                        return HalfIndex + 1;
                    }
                }
                else
                {
                    return searchList.Count;
                }

                return BinarySearchInsertIndex(searchList, HalfIndex + 1, heightIndex, target);
            }
            else
            {
                if (HalfIndex - 1 >= 0)
                {
                    if (target > searchList[HalfIndex - 1])
                    {
                        return HalfIndex;
                    }
                }
                else
                {
                    return 0;
                }

                return BinarySearchInsertIndex(searchList, lowIndex, HalfIndex - 1, target);
            }
        }

        /// <summary>
        /// Looks up an alarm by ID in a list that must be sorted ascending by ID, returning its
        /// index or -1; each step halves [lowIndex, heightIndex]. Example with IDs [3, 8, 12] and
        /// target 12: half 1 holds 8, the range moves to [2, 2], and 2 is returned.
        /// </summary>
        private int BinarySearch(List<UiAlarm> searchList, int lowIndex, int heightIndex, ulong target)
        {
            if (searchList.Count == 0 || lowIndex > heightIndex)
            {
                return -1;
            }

            int HalfIndex = (lowIndex + heightIndex) / 2;

            if (target == searchList[HalfIndex].ID)
            {
                return HalfIndex;
            }
            else if (target > searchList[HalfIndex].ID)
            {
                return BinarySearch(searchList, HalfIndex + 1, heightIndex, target);
            }
            else
            {
                return BinarySearch(searchList, lowIndex, HalfIndex - 1, target);
            }
        }

        #endregion

        #region Data Structure

        /// <summary>
        /// Primary store from top-level server ID to a dictionary from alarm ID to the stored
        /// record; AlarmObjectList hands out this live dictionary, so changes made through it
        /// bypass every index below.
        /// </summary>
        private Dictionary<int, Dictionary<ulong, UiAlarm>> m_alarmObjectList;
        /// <summary>
        /// Per server, the IDs of stored records with level above 0, kept ascending so element 0 is
        /// the lowest ID, which AddAlarm removes first when the alarm limit is exceeded.
        /// </summary>
        private Dictionary<int, SortedSet<ulong>> m_alarmIDSet;
        /// <summary>
        /// Per server, the IDs of level-0 records, used the same way for the event limit.
        /// </summary>
        private Dictionary<int, SortedSet<ulong>> m_eventIDSet;
        /// <summary>
        /// These four counters span all servers; IncreaseAlarmLevelCount and
        /// DecreaseAlarmLevelCount move them only for levels 0 to 3, so records of any other level
        /// are stored but never counted.
        /// </summary>
        private Int32 m_normalEventCount  = 0;
        private Int32 m_normalAlarmCount  = 0;
        private Int32 m_importantAlarmCount = 0;
        private Int32 m_urgentAlarmCount = 0;
        /// <summary>
        /// Limits checked after each AddAlarm: the alarm limit against levels 1 to 3 combined over
        /// all servers, the event limit against level 0.
        /// </summary>
        private Int32 m_maxAlarmCount     = DEF_MAX_ALARM_COUNT;
        private Int32 m_maxEventCount     = DEF_MAX_EVENT_COUNT;
        /// <summary>
        /// Per server, (level, count) pairs kept ascending by level with no zero counts, so the
        /// last entry is the highest level present. Example: two level-1 records and one level-3
        /// record give [(1, 2), (3, 1)].
        /// </summary>
        private Dictionary<Int32, List<KeyAndValue>> m_alarmAllLevelList;
        /// <summary>
        /// Same shape, counting records that were unconfirmed when added and have not since been
        /// stored as confirmed through RefreshAlarmStatus.
        /// </summary>
        private Dictionary<Int32, List<KeyAndValue>> m_alarmUnconfirmedLevelList;
        /// <summary>
        /// Same shape, counting records not cleared when added and not since stored as cleared.
        /// </summary>
        private Dictionary<Int32, List<KeyAndValue>> m_alarmUnendLevelList;
        /// <summary>
        /// Per server, AlarmSource to the IDs of records from that source; a source's set is
        /// dropped when its last ID is removed.
        /// </summary>
        private Dictionary<Int32, Dictionary<Int32, HashSet<ulong>>> m_deviceAlarmList;
        /// <summary>
        /// Per server and AlarmSource, a (level, count) list shaped like m_alarmAllLevelList; the
        /// next two fields restrict it to unconfirmed and uncleared records.
        /// </summary>
        private Dictionary<Int32, Dictionary<Int32, List<KeyAndValue>>> m_deviceAlarmLevelList;
        private Dictionary<Int32, Dictionary<Int32, List<KeyAndValue>>> m_deviceAlarmUnconfirmedLevelList;
        private Dictionary<Int32, Dictionary<Int32, List<KeyAndValue>>> m_deviceAlarmUnendLevelList;
        /// <summary>
        /// Per server and AlarmSource, AlarmCondition to the number of stored records; a key is
        /// removed when its count reaches 0.
        /// </summary>
        private Dictionary<int, Dictionary<int, Dictionary<Int32, int>>> m_deviceAlarmConditionList;
        /// <summary>
        /// Per server and AlarmSource, AlarmClass to a count, maintained the same way.
        /// </summary>
        private Dictionary<int, Dictionary<int, Dictionary<Int32, int>>> m_deviceAlarmClassList;
        /// <summary>
        /// Per server, AlarmClass to an inner dictionary whose only key is that same class and
        /// holds the count, so readers index it as [class][class].
        /// </summary>
        private Dictionary<int, Dictionary<int, Dictionary<Int32, int>>> m_AlarmClassCountList;
        /// <summary>
        /// Per server, AreaID to an inner dictionary keyed by that same AreaID, in the same doubled
        /// layout.
        /// </summary>
        private Dictionary<int, Dictionary<int, Dictionary<Int32, int>>> m_AlarmAreaCountList;
        /// <summary>
        /// Per server and AlarmSource, card brush result to a count, filled only for records
        /// GetAlarmCardBrushResult accepts.
        /// </summary>
        private Dictionary<int, Dictionary<int, Dictionary<Int32, int>>> m_deviceAlarmCardResultList;
        #endregion

        #region Singleton

        /// <summary>
        /// Only the outer dictionaries are created here; both limits keep their defaults until
        /// MaxAlarmCount or MaxEventCount is set.
        /// </summary>
        private AlarmService()
        {
            m_alarmObjectList = new Dictionary<int, Dictionary<ulong, UiAlarm>>();
            m_alarmAllLevelList = new Dictionary<Int32, List<KeyAndValue>>();
            m_alarmUnconfirmedLevelList = new Dictionary<int, List<KeyAndValue>>();
            m_alarmUnendLevelList = new Dictionary<int, List<KeyAndValue>>();
            m_deviceAlarmList = new Dictionary<int, Dictionary<int, HashSet<ulong>>>();
            m_deviceAlarmLevelList = new Dictionary<int, Dictionary<int, List<KeyAndValue>>>();
            m_deviceAlarmUnconfirmedLevelList = new Dictionary<int, Dictionary<int, List<KeyAndValue>>>();
            m_deviceAlarmUnendLevelList = new Dictionary<int, Dictionary<int, List<KeyAndValue>>>();
            m_deviceAlarmConditionList = new Dictionary<int, Dictionary<int, Dictionary<Int32, int>>>();
            m_deviceAlarmClassList = new Dictionary<int, Dictionary<int, Dictionary<Int32, int>>>();
            m_AlarmClassCountList = new Dictionary<int, Dictionary<int, Dictionary<int, int>>>();
            m_AlarmAreaCountList = new Dictionary<int, Dictionary<int, Dictionary<int, int>>>();
            m_deviceAlarmCardResultList = new Dictionary<int, Dictionary<int, Dictionary<Int32, int>>>();
            m_alarmIDSet = new Dictionary<int, SortedSet<ulong>>();
            m_eventIDSet = new Dictionary<int, SortedSet<ulong>>();
        }

        /// <summary>
        /// Every caller shares this one instance and therefore all of its stores and counters.
        /// </summary>
        public static AlarmService AlarmManager
        {
            get { return Nested.AlarmManager; }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the live store, not a copy, and no lock guards it against concurrent AddAlarm or
        /// RemoveAlarm calls.
        /// </summary>
        public Dictionary<int, Dictionary<ulong, UiAlarm>> AlarmObjectList
        {
            get
            {
                return m_alarmObjectList;
            }
        }

        /// <summary>
        /// Sums all four counters, events included; AddAlarm subtracts NormalEventCount to get the
        /// alarm total it compares with MaxAlarmCount. Example: 10 events, 4 normal, 2 important
        /// and 1 urgent give 17 here and 7 for the alarm check.
        /// </summary>
        public int TotalAlarmCount
        {
            get
            {
                return m_normalEventCount + m_normalAlarmCount + m_importantAlarmCount + m_urgentAlarmCount;
            }
        }

        public int NormalEventCount
        {
            get
            {
                return m_normalEventCount;
            }
        }

        public int NormalAlarmCount
        {
            get
            {
                return m_normalAlarmCount;
            }
        }

        public int ImportantAlarmCount
        {
            get
            {
                return m_importantAlarmCount;
            }
        }

        public int UrgentAlarmCount
        {
            get
            {
                return m_urgentAlarmCount;
            }
        }

        /// <summary>
        /// Setting a lower limit removes nothing at once; the excess is trimmed on the next
        /// AddAlarm, and only from the server that call names.
        /// </summary>
        public int MaxAlarmCount
        {
            get
            {
                return m_maxAlarmCount;
            }
            set
            {
                m_maxAlarmCount = value;
            }
        }

        /// <summary>
        /// Works like MaxAlarmCount, but for level-0 records.
        /// </summary>
        public int MaxEventCount
        {
            get
            {
                return m_maxEventCount;
            }
            set
            {
                m_maxEventCount = value;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised synchronously after AddAlarm stores a record, and also when the ID was already
        /// stored, in which case the argument is the passed object, not the stored one.
        /// </summary>
        public event EventHandler<AlarmEventArgs> AlarmAdded;
        /// <summary>
        /// Raised by RemoveAlarm once every index has dropped the record, including removals made
        /// by AddAlarm's trimming and by RemoveAllAlarm.
        /// </summary>
        public event EventHandler<AlarmEventArgs> AlarmRemoved;
        /// <summary>
        /// Raised by both RefreshAlarmStatus overloads; only the overload taking a UiAlarm changes
        /// stored state before it fires.
        /// </summary>
        public event EventHandler<AlarmEventArgs> AlarmStatusRefresh;

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a record for a server, updates the indexes, raises AlarmAdded, then trims the
        /// server's lowest IDs beyond the limits. A null record is ignored and raises no event.
        /// When the ID is already stored, the stored object is kept and the counters, level lists
        /// and statistics stay as they are; only the ordered ID sets and the per-source ID set are
        /// touched before AlarmAdded fires.
        /// </summary>
        public void AddAlarm(int topLevelServerId, UiAlarm alarmObject)
        {
            if (alarmObject != null)
            {
                HashSet<ulong> idSet = null;
                Dictionary<Int32, HashSet<ulong>> deviceIdSetDict = null;
                Dictionary<ulong, UiAlarm> alarmObjectSet = null;
                Dictionary<int, Dictionary<int, int>> conditionStatisticsDict = null;
                Dictionary<int, Dictionary<int, int>> classStatisticsDict = null;
                Dictionary<int, Dictionary<int, int>> classStatisticsClassDict = null;
                Dictionary<int, Dictionary<int, int>> areaStatisticsDict = null;
                Dictionary<int, int> conditionStatistics = null;
                Dictionary<int, int> classStatisticsEachSourceDict = null;
                Dictionary<int, int> classStatisticsEachClass = null;
                Dictionary<int, int> areaStatistics = null;         

                // Save new alarm object
                if (!m_alarmObjectList.TryGetValue(topLevelServerId, out alarmObjectSet))
                {
                    alarmObjectSet = new Dictionary<ulong, UiAlarm>();
                    m_alarmObjectList.Add(topLevelServerId, alarmObjectSet);
                }

                bool NewAlarm = false;
                // Level counters, level lists and the class, area, condition and card statistics
                // below go up only on a first add, since RemoveAlarm takes each away once.
                if (!alarmObjectSet.ContainsKey(alarmObject.ID)) //This is a new alarm/event record
                {
                    // The first object stored for an ID stays in place; later AddAlarm calls with
                    // that ID do not replace it, only RefreshAlarmStatus does.
                    alarmObjectSet.Add(alarmObject.ID, alarmObject);
                    NewAlarm = true;
                    IncreaseAlarmLevelCount(alarmObject.Level);
                }

                SortedSet<ulong> orderedALIDList, orderedEVIDList;                
                // Levels above 0 go to the alarm ID set and level 0 to the event ID set; a
                // negative level goes to neither, so the trimming below never selects such a
                // record.
                if (alarmObject.Level > ALARM_LEVEL_EVENT)
                {                    
                    if (!m_alarmIDSet.TryGetValue(topLevelServerId, out orderedALIDList))
                    {
                        orderedALIDList = new SortedSet<ulong>();
                        m_alarmIDSet.Add(topLevelServerId, orderedALIDList);
                    }

                    if (!orderedALIDList.Contains(alarmObject.ID))
                    {
                        orderedALIDList.Add(alarmObject.ID);                        
                    }
                }
                else if (alarmObject.Level == ALARM_LEVEL_EVENT)
                {
                    if (!m_eventIDSet.TryGetValue(topLevelServerId, out orderedEVIDList))
                    {
                        orderedEVIDList = new SortedSet<ulong>();
                        m_eventIDSet.Add(topLevelServerId, orderedEVIDList);
                    }

                    if (!orderedEVIDList.Contains(alarmObject.ID))
                    {
                        orderedEVIDList.Add(alarmObject.ID);                        
                    }
                }

                // Save alarm level; an alarm already stored is counted once, as RemoveAlarm takes it away once
                if (NewAlarm)
                    AddAlarmLevel(m_alarmAllLevelList, topLevelServerId, alarmObject.Level);

                // Unconfirmed and uncleared entries are counted from the alarm's state at add
                // time. RefreshAlarmStatus takes them back when it stores a confirmed or cleared version.
                if (NewAlarm && !alarmObject.IsConfirmed())
                {
                    AddAlarmLevel(m_alarmUnconfirmedLevelList, topLevelServerId, alarmObject.Level);
                }

                if (NewAlarm && !alarmObject.IsCleared())
                {
                    AddAlarmLevel(m_alarmUnendLevelList, topLevelServerId, alarmObject.Level);
                }

                // Save device alarm level
                if (!m_deviceAlarmList.TryGetValue(topLevelServerId, out deviceIdSetDict))
                {
                    // A server seen for the first time gets its source dictionary and the source's
                    // first ID set in one step; the else branch handles a known server and creates
                    // the source's set when needed.
                    deviceIdSetDict = new Dictionary<int, HashSet<ulong>>();
                    idSet = new HashSet<ulong>();
                    idSet.Add(alarmObject.ID);
                    deviceIdSetDict.Add(alarmObject.AlarmSource, idSet);
                    m_deviceAlarmList.Add(topLevelServerId, deviceIdSetDict);
                }
                else
                {
                    if (!deviceIdSetDict.ContainsKey(alarmObject.AlarmSource))
                    {
                        idSet = new HashSet<ulong>();
                        deviceIdSetDict.Add(alarmObject.AlarmSource, idSet);
                    }
                    else
                    {
                        idSet = deviceIdSetDict[alarmObject.AlarmSource];
                    }

                    if (!idSet.Contains(alarmObject.ID))
                    {
                        idSet.Add(alarmObject.ID);
                    }
                }

                // Per-source level lists follow the same new-record rule as the server lists
                // above, keyed by AlarmSource within the server.
                if (NewAlarm)
                    AddDeviceAlarmLevel(m_deviceAlarmLevelList, alarmObject.AlarmSource, topLevelServerId, alarmObject.Level);

                if (NewAlarm && !alarmObject.IsConfirmed())
                {
                    AddDeviceAlarmLevel(m_deviceAlarmUnconfirmedLevelList, alarmObject.AlarmSource, topLevelServerId, alarmObject.Level);
                }

                if (NewAlarm && !alarmObject.IsCleared())
                {
                    AddDeviceAlarmLevel(m_deviceAlarmUnendLevelList, alarmObject.AlarmSource, topLevelServerId, alarmObject.Level);
                }

                if (NewAlarm)
                {
                    //統計每個設備的告警條件
                    if (!m_deviceAlarmConditionList.TryGetValue(topLevelServerId, out conditionStatisticsDict))
                    {
                        // Each statistics table below is filled the same way: create the server's
                        // dictionary, then the inner one, then add the key with 1 or add 1 to its
                        // count; RemoveAlarm undoes each step in reverse.
                        conditionStatisticsDict = new Dictionary<int, Dictionary<int, int>>();
                        m_deviceAlarmConditionList.Add(topLevelServerId, conditionStatisticsDict);
                    }
                    
                    if (!conditionStatisticsDict.TryGetValue(alarmObject.AlarmSource, out conditionStatistics))
                    {
                        conditionStatistics = new Dictionary<int, int>();
                        conditionStatisticsDict.Add(alarmObject.AlarmSource, conditionStatistics);
                    }

                    if (!conditionStatistics.ContainsKey(alarmObject.AlarmCondition))
                    {
                        conditionStatistics.Add(alarmObject.AlarmCondition, 1);
                    }
                    else
                    {
                        conditionStatistics[alarmObject.AlarmCondition] += 1;
                    }

                    //統計每個設備的告警類型                
                    if (!m_deviceAlarmClassList.TryGetValue(topLevelServerId, out classStatisticsDict))
                    {
                        classStatisticsDict = new Dictionary<int, Dictionary<int, int>>();
                        m_deviceAlarmClassList.Add(topLevelServerId, classStatisticsDict);
                    }

                    if (!classStatisticsDict.TryGetValue(alarmObject.AlarmSource, out classStatisticsEachSourceDict))
                    {
                        classStatisticsEachSourceDict = new Dictionary<int, int>();
                        classStatisticsDict.Add(alarmObject.AlarmSource, classStatisticsEachSourceDict);
                    }


                    if (!classStatisticsEachSourceDict.ContainsKey(alarmObject.AlarmClass))
                    {
                        classStatisticsEachSourceDict.Add(alarmObject.AlarmClass, 1);
                    }
                    else
                    {
                        classStatisticsEachSourceDict[alarmObject.AlarmClass] += 1;
                    }

                    //統計每個告警類型下的總數量
                    if (!m_AlarmClassCountList.TryGetValue(topLevelServerId, out classStatisticsClassDict))
                    {
                        classStatisticsClassDict = new Dictionary<int, Dictionary<int, int>>();
                        m_AlarmClassCountList.Add(topLevelServerId, classStatisticsClassDict);
                    }

                    if (!classStatisticsClassDict.TryGetValue(alarmObject.AlarmClass, out classStatisticsEachClass))
                    {
                        classStatisticsEachClass = new Dictionary<int, int>();
                        classStatisticsClassDict.Add(alarmObject.AlarmClass, classStatisticsEachClass);
                    }

                    if (!classStatisticsEachClass.ContainsKey(alarmObject.AlarmClass))
                    {
                        classStatisticsEachClass.Add(alarmObject.AlarmClass, 1);
                    }
                    else
                    {
                        classStatisticsEachClass[alarmObject.AlarmClass] += 1;
                    }

                    //Statistics Alarm Area
                    if (!m_AlarmAreaCountList.TryGetValue(topLevelServerId, out areaStatisticsDict))
                    {
                        areaStatisticsDict = new Dictionary<int, Dictionary<int, int>>();
                        m_AlarmAreaCountList.Add(topLevelServerId, areaStatisticsDict);
                    }

                    if (!areaStatisticsDict.TryGetValue(alarmObject.AreaID, out areaStatistics))
                    {
                        areaStatistics = new Dictionary<int, int>();
                        areaStatisticsDict.Add(alarmObject.AreaID, areaStatistics);
                    }

                    if (!areaStatistics.ContainsKey(alarmObject.AreaID))
                    {
                        areaStatistics.Add(alarmObject.AreaID, 1);
                    }
                    else
                    {
                        areaStatistics[alarmObject.AreaID] += 1;
                    }

                    // The server's card result table is created for every new record, but a source
                    // entry and count are added only when GetAlarmCardBrushResult returns true,
                    // which it does for the card brush class.
                    int nCardBrushResult;
                    if (!m_deviceAlarmCardResultList.TryGetValue(topLevelServerId, out areaStatisticsDict))
                    {
                        areaStatisticsDict = new Dictionary<int, Dictionary<int, int>>();
                        m_deviceAlarmCardResultList.Add(topLevelServerId, areaStatisticsDict);
                    }

                    // Card Brush Result
                    if (GetAlarmCardBrushResult(alarmObject, out nCardBrushResult))
                    {
                        // areaStatisticsDict and areaStatistics are reused here for the card
                        // result table, keyed first by AlarmSource and then by result value, not
                        // by area.
                        if (!areaStatisticsDict.TryGetValue(alarmObject.AlarmSource, out areaStatistics))
                        {
                            areaStatistics = new Dictionary<int, int>();
                            areaStatisticsDict.Add(alarmObject.AlarmSource, areaStatistics);
                        }

                        if (!areaStatistics.ContainsKey(nCardBrushResult))
                        {
                            areaStatistics.Add(nCardBrushResult, 1);
                        }
                        else
                        {
                            areaStatistics[nCardBrushResult] += 1;
                        }
                    }

                    
                }
                
                //Raise add alarm object event
                OnAlarmAdded(new AlarmEventArgs(topLevelServerId, alarmObject));

                //警報數量是否超過上限值
                int exceedCnt;
                // Trims only the server just added to. The excess is measured over all servers,
                // but alarms are taken from this server's ordered ID set, lowest ID first.
                // Example: max 5000, 5003 stored alarms across servers, so 3 removals here. If
                // this server holds fewer alarm IDs than the excess, trimming stops once its set
                // is empty.
                if ((exceedCnt = TotalAlarmCount - NormalEventCount -MaxAlarmCount) > 0)
                {
                    // Trimming runs after AlarmAdded was raised, so the record just added is
                    // removed here if it holds the lowest ID, and listeners then see AlarmAdded
                    // followed by AlarmRemoved for it.
                    if (m_alarmIDSet.TryGetValue(topLevelServerId, out orderedALIDList))
                    {
                        for (int i = 0; i < exceedCnt && orderedALIDList.Count > 0; i++)
                        {                            
                            // ElementAt(0) enumerates the SortedSet in ascending order and yields
                            // the lowest ID; RemoveAlarm takes that ID out of the set, so the next
                            // pass sees the next lowest.
                            RemoveAlarm(topLevelServerId, orderedALIDList.ElementAt<ulong>(0));
                        }
                    }
                }

                //Event数量是否超过上限值
                if ((exceedCnt = NormalEventCount - MaxEventCount) > 0)
                {
                    // The event excess counts level-0 records of all servers, but, as for alarms,
                    // only this server's events are removed, lowest ID first.
                    if (m_eventIDSet.TryGetValue(topLevelServerId, out orderedEVIDList))
                    {
                        for (int i = 0; i < exceedCnt && orderedEVIDList.Count > 0; i++)
                        {
                            RemoveAlarm(topLevelServerId, orderedEVIDList.ElementAt<ulong>(0));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes a stored record from the store and from every index, then raises AlarmRemoved;
        /// an unknown server or ID changes nothing and raises no event. Each index is reduced using
        /// the stored object's level, source, class, area, condition and card result.
        /// </summary>
        public void RemoveAlarm(int topLevelServerId, ulong alarmId)
        {
            UiAlarm alarmObject = null;
            Dictionary<ulong, UiAlarm> alarmObjectList = null;
            HashSet<ulong> alarmObjectIdSet = null;
            Dictionary<Int32, HashSet<ulong>> deviceIdSetDict = null;
            Dictionary<int, Dictionary<int, int>> conditionStatisticsDict = null;
            Dictionary<int, Dictionary<int, int>> classStatisticsDict = null;
            Dictionary<int, Dictionary<int, int>> classStatisticsClassDict = null;
            Dictionary<int, Dictionary<int, int>> areaStatisticsDict = null;
            Dictionary<int, int> conditionStatistics = null;
            Dictionary<int, int> classStatisticsEachSourceDict = null;
            Dictionary<int, int> classStatisticsEachClass = null;
            Dictionary<int, int> areaStatistics = null;
            Dictionary<int, int> deviceCardBrushDictEachSource = null;

            //2017/11/09 patch to keep the alarm/event idset
            SortedSet<ulong> orderedALList, orderedEVList;          

            // Remove alarm object
            if (m_alarmObjectList.TryGetValue(topLevelServerId, out alarmObjectList))
            {
                if (alarmObjectList.TryGetValue(alarmId, out alarmObject))
                {
                    // The all-levels entry is reduced unconditionally, matching the single
                    // unconditional add made when the record was first stored.
                    RemoveAlarmLevelList(m_alarmAllLevelList, topLevelServerId, alarmObject.Level);

                    if (!alarmObject.IsConfirmed())
                    {
                        // The confirmed and cleared checks use the current state of the stored
                        // object, which RefreshAlarmStatus keeps in step with these lists when it
                        // stores a new version.
                        RemoveAlarmLevelList(m_alarmUnconfirmedLevelList, topLevelServerId, alarmObject.Level);
                    }

                    if (!alarmObject.IsCleared())
                    {
                        RemoveAlarmLevelList(m_alarmUnendLevelList, topLevelServerId, alarmObject.Level);
                    }

                    if (m_deviceAlarmList.TryGetValue(topLevelServerId, out deviceIdSetDict))
                    {
                        if (deviceIdSetDict.TryGetValue(alarmObject.AlarmSource, out alarmObjectIdSet))
                        {
                            if (alarmObjectIdSet.Contains(alarmObject.ID))
                            {
                                alarmObjectIdSet.Remove(alarmObject.ID);
                            }
                            // An emptied source set is removed, so GetAlarmsByDeviceId then
                            // returns null for that source and ForeachAlarmByDeviceId calls
                            // nothing.
                            if (alarmObjectIdSet.Count == 0)
                            {
                                deviceIdSetDict.Remove(alarmObject.AlarmSource);
                            }
                        }
                    }

                    // The device unconfirmed and uncleared lists are reduced as the server lists above.
                    RemoveDeviceAlarmLevelList(m_deviceAlarmLevelList, alarmObject.AlarmSource, topLevelServerId, alarmObject.Level);
                    if (!alarmObject.IsConfirmed())
                        RemoveDeviceAlarmLevelList(m_deviceAlarmUnconfirmedLevelList, alarmObject.AlarmSource, topLevelServerId, alarmObject.Level);
                    if (!alarmObject.IsCleared())
                        RemoveDeviceAlarmLevelList(m_deviceAlarmUnendLevelList, alarmObject.AlarmSource, topLevelServerId, alarmObject.Level);

                    if (m_deviceAlarmConditionList.TryGetValue(topLevelServerId, out conditionStatisticsDict))
                    {
                        if (conditionStatisticsDict.TryGetValue(alarmObject.AlarmSource, out conditionStatistics))
                        {
                            if (conditionStatistics.ContainsKey(alarmObject.AlarmCondition))
                            {
                                // Each count table is lowered by 1 and the key dropped at 0, then
                                // the enclosing entry is dropped once it has no keys;
                                // GetAlarmConditionByAlarmSource and GetAlarmClassByAlarmSource
                                // rely on this to list only values still present.
                                conditionStatistics[alarmObject.AlarmCondition] -= 1;
                                if (!(conditionStatistics[alarmObject.AlarmCondition] > 0))
                                {
                                    conditionStatistics.Remove(alarmObject.AlarmCondition);
                                }
                            }

                            if (conditionStatistics.Count == 0)
                            {
                                conditionStatisticsDict.Remove(alarmObject.AlarmSource);
                            }
                        }
                    }

                    if (m_deviceAlarmClassList.TryGetValue(topLevelServerId, out classStatisticsDict))
                    {
                        if (classStatisticsDict.TryGetValue(alarmObject.AlarmSource, out classStatisticsEachSourceDict))
                        {
                            if (classStatisticsEachSourceDict.ContainsKey(alarmObject.AlarmClass))
                            {
                                classStatisticsEachSourceDict[alarmObject.AlarmClass] -= 1;
                                if (!(classStatisticsEachSourceDict[alarmObject.AlarmClass] > 0))
                                {
                                    classStatisticsEachSourceDict.Remove(alarmObject.AlarmClass);
                                }
                            }

                            if (classStatisticsEachSourceDict.Count == 0)
                            {
                                classStatisticsDict.Remove(alarmObject.AlarmSource);
                            }
                        }
                    }

                    if (m_AlarmClassCountList.TryGetValue(topLevelServerId, out classStatisticsClassDict))
                    {
                        if (classStatisticsClassDict.TryGetValue(alarmObject.AlarmClass, out classStatisticsEachClass))
                        {
                            if (classStatisticsEachClass.ContainsKey(alarmObject.AlarmClass))
                            {
                                classStatisticsEachClass[alarmObject.AlarmClass] -= 1;
                                if (!(classStatisticsEachClass[alarmObject.AlarmClass] > 0))
                                {
                                    classStatisticsEachClass.Remove(alarmObject.AlarmClass);
                                }
                            }
                            if (classStatisticsEachClass.Count == 0)
                            {
                                classStatisticsClassDict.Remove(alarmObject.AlarmClass);
                            }
                        }
                    }

                    if (m_AlarmAreaCountList.TryGetValue(topLevelServerId, out areaStatisticsDict))
                    {
                        if (areaStatisticsDict.TryGetValue(alarmObject.AreaID, out areaStatistics))
                        {
                            if (areaStatistics.ContainsKey(alarmObject.AreaID))
                            {
                                areaStatistics[alarmObject.AreaID] -= 1;
                                if (!(areaStatistics[alarmObject.AreaID] > 0))
                                {
                                    areaStatistics.Remove(alarmObject.AreaID);
                                }
                            }

                            if (areaStatistics.Count == 0)
                            {
                                areaStatisticsDict.Remove(alarmObject.AreaID);
                            }
                        }
                    }

                    // The card result is read again from the stored object, so it must yield the
                    // same value it gave in AddAlarm for that count to return to 0.
                    int nCardBrushResult;
                    // If Param[4] cannot be read or converted, the exception escapes here after
                    // the level lists and other statistics have already been reduced but before
                    // the record leaves the store.
                    if (GetAlarmCardBrushResult(alarmObject, out nCardBrushResult))
                    {
                        if (m_deviceAlarmCardResultList.TryGetValue(topLevelServerId, out areaStatisticsDict))
                        {
                            if (areaStatisticsDict.TryGetValue(alarmObject.AlarmSource, out deviceCardBrushDictEachSource))
                            {
                                if (deviceCardBrushDictEachSource.ContainsKey(nCardBrushResult))
                                {
                                    deviceCardBrushDictEachSource[nCardBrushResult] -= 1;
                                    if (!(deviceCardBrushDictEachSource[nCardBrushResult] > 0))
                                    {
                                        deviceCardBrushDictEachSource.Remove(nCardBrushResult);
                                    }
                                }
                                if (deviceCardBrushDictEachSource.Count == 0)
                                {
                                    areaStatisticsDict.Remove(alarmObject.AlarmSource);
                                }
                            }
                        }
                    }

                    // The counters drop before the record leaves the store; the ID is then removed
                    // from both ordered sets because the record may sit in either.
                    DecreaseAlarmLevelCount(alarmObject.Level);
                    alarmObjectList.Remove(alarmId);
                    //2017/11/09 patch to update m_alarmIDSet
                    if (m_alarmIDSet.TryGetValue(topLevelServerId, out orderedALList))
                    {
                        if (orderedALList.Contains(alarmObject.ID))
                        {
                            orderedALList.Remove(alarmObject.ID);
                        }
                    }
                    if (m_eventIDSet.TryGetValue(topLevelServerId, out orderedEVList))
                    {
                        if (orderedEVList.Contains(alarmObject.ID))
                        {
                            orderedEVList.Remove(alarmObject.ID);
                        }
                    }
                    // Handlers receive the removed object, which is no longer in the store when
                    // they run.
                    OnAlarmRemoved(new AlarmEventArgs(topLevelServerId, alarmObject));
                }
            }
        }

        /// <summary>
        /// Counts one more record of alarmLevel in the server's ascending (level, count) list: an
        /// existing level has its count raised, and a missing level is inserted where it keeps the
        /// order. Example: [(1, 2), (3, 1)] plus level 2 inserts at index 1, giving [(1, 2), (2,
        /// 1), (3, 1)]; a further level 3 finds index 2 and makes it (3, 2).
        /// </summary>
        private void AddAlarmLevel(Dictionary<Int32, List<KeyAndValue>> alarmAllLevelList, Int32 topLevelServerId, int alarmLevel)
        {
            Int32 searchIndex = -1;
            Boolean exist = false;

            List<KeyAndValue> alarmLevelList = null;
            if (!alarmAllLevelList.TryGetValue(topLevelServerId, out alarmLevelList))
            {
                alarmLevelList = new List<KeyAndValue>();
                alarmAllLevelList.Add(topLevelServerId, alarmLevelList);
            }

            exist = false;
            // Passing Count - 1 as the upper bound gives -1 for an empty list, which
            // BinarySearchInsertIndex answers with 0 before checking the range.
            searchIndex = BinarySearchInsertIndex(alarmLevelList, 0, alarmLevelList.Count - 1, alarmLevel, ref exist, (KeyAndValue element) => { return (int)element.Key; });

            if (searchIndex != -1)
            {
                if (exist == true)
                {
                    KeyAndValue keyAndValue = alarmLevelList[searchIndex];
                    keyAndValue.Value += 1;
                    alarmLevelList[searchIndex] = keyAndValue;
                }
                else
                {
                    KeyAndValue keyAndValue = new KeyAndValue((uint)alarmLevel, 1);
                    alarmLevelList.Insert(searchIndex, keyAndValue);
                }
            }
            else
            {
                // A -1 from the search leaves the list unchanged and calls Debugger.Break.
                Debugger.Break();
            }
        }

        /// <summary>
        /// Works like AddAlarmLevel one level deeper: the list is found or created under the server
        /// and then under actuator, which callers pass as the record's AlarmSource.
        /// </summary>
        private void AddDeviceAlarmLevel(Dictionary<Int32, Dictionary<Int32, List<KeyAndValue>>> alarmAllLevelList, Int32 actuator, Int32 topLevelServerId, int alarmLevel)
        {
            Int32 searchIndex = -1;
            Boolean exist = false;

            Dictionary<Int32, List<KeyAndValue>> alarmSourceDict = null;
            List<KeyAndValue> alarmLevelList = null;
            if (!alarmAllLevelList.TryGetValue(topLevelServerId, out alarmSourceDict))
            {
                alarmSourceDict = new Dictionary<int, List<KeyAndValue>>();
                alarmAllLevelList.Add(topLevelServerId, alarmSourceDict);
            }

            if (!alarmSourceDict.TryGetValue(actuator, out alarmLevelList))
            {
                alarmLevelList = new List<KeyAndValue>();
                alarmSourceDict.Add(actuator, alarmLevelList);
            }

            exist = false;
            searchIndex = BinarySearchInsertIndex(alarmLevelList, 0, alarmLevelList.Count - 1, alarmLevel, ref exist, (KeyAndValue element) => { return (int)element.Key; });

            if (searchIndex != -1)
            {
                if (exist == true)
                {
                    KeyAndValue keyAndValue = alarmLevelList[searchIndex];
                    keyAndValue.Value += 1;
                    alarmLevelList[searchIndex] = keyAndValue;
                }
                else
                {
                    KeyAndValue keyAndValue = new KeyAndValue((uint)alarmLevel, 1);
                    alarmLevelList.Insert(searchIndex, keyAndValue);
                }
            }
            else
            {
                Debugger.Break();
            }
        }

        /// <summary>
        /// Counts one record of alarmLevel out of the server's list: the matching entry's count
        /// drops and the entry is removed at 0, preserving the no-zero-count rule GetMaxAlarmLevel
        /// relies on. An unknown server or absent level changes nothing. Example: [(1, 1), (3, 2)]
        /// minus level 1 gives [(3, 2)].
        /// </summary>
        private void RemoveAlarmLevelList(Dictionary<Int32, List<KeyAndValue>> alarmAllLevelList, Int32 topLevelServerId, int alarmLevel)
        {
            Int32 searchIndex = -1;
            KeyAndValue element;

            List<KeyAndValue> alarmLevelList = null;
            if (alarmAllLevelList.TryGetValue(topLevelServerId, out alarmLevelList))
            {
                searchIndex = BinarySearch(alarmLevelList, 0, alarmLevelList.Count - 1, alarmLevel, (keyValuePair) => { return (int)keyValuePair.Key; });
                if (searchIndex != -1)
                {
                    element = alarmLevelList[searchIndex];
                    element.Value -= 1;
                    alarmLevelList[searchIndex] = element;

                    if (!(alarmLevelList[searchIndex].Value > 0))
                    {
                        alarmLevelList.RemoveAt(searchIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Per-source counterpart of RemoveAlarmLevelList; an emptied list stays in the source
        /// dictionary, where it reads as level -1 and count 0.
        /// </summary>
        private void RemoveDeviceAlarmLevelList(Dictionary<Int32, Dictionary<Int32, List<KeyAndValue>>> alarmAllLevelList, Int32 alarmSource, Int32 topLevelServerId, int alarmLevel)
        {
            Int32 searchIndex = -1;
            KeyAndValue element;

            Dictionary<Int32, List<KeyAndValue>> alarmSourceDict = null;
            List<KeyAndValue> alarmLevelList = null;
            if (alarmAllLevelList.TryGetValue(topLevelServerId, out alarmSourceDict))
            {
                if (alarmSourceDict.TryGetValue(alarmSource, out alarmLevelList))
                {
                    searchIndex = BinarySearch(alarmLevelList, 0, alarmLevelList.Count - 1, alarmLevel, (keyValuePair) => { return (int)keyValuePair.Key; });
                    if (searchIndex != -1)
                    {
                        element = alarmLevelList[searchIndex];
                        element.Value -= 1;
                        alarmLevelList[searchIndex] = element;

                        if (!(alarmLevelList[searchIndex].Value > 0))
                        {
                            alarmLevelList.RemoveAt(searchIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors IncreaseAlarmLevelCount, so any level lowered here was raised there for the same
        /// record.
        /// </summary>
        private void DecreaseAlarmLevelCount(int alarmLevel)
        {
            switch (alarmLevel)
            {
                case ALARM_LEVEL_EVENT:
                    m_normalEventCount--;
                    break;
                case ALARM_LEVEL_NORMAL:
                    m_normalAlarmCount--;
                    break;
                case ALARM_LEVEL_IMPORTANT:
                    m_importantAlarmCount--;
                    break;
                case ALARM_LEVEL_URGENT:
                    m_urgentAlarmCount--;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A level outside 0 to 3 changes no counter, so such records never count toward
        /// TotalAlarmCount or either limit.
        /// </summary>
        private void IncreaseAlarmLevelCount(int alarmLevel)
        {
            switch (alarmLevel)
            {
                case ALARM_LEVEL_EVENT:
                    m_normalEventCount++;
                    break;
                case ALARM_LEVEL_NORMAL:
                    m_normalAlarmCount++;
                    break;
                case ALARM_LEVEL_IMPORTANT:
                    m_importantAlarmCount++;
                    break;
                case ALARM_LEVEL_URGENT:
                    m_urgentAlarmCount++;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the stored object, or null when the server or ID is unknown; the ID comes before
        /// the server here, unlike most methods in this class.
        /// </summary>
        public UiAlarm GetAlarm(ulong alarmId, Int32 topLevelServerId)
        {
            UiAlarm alarm = null;
            Dictionary<ulong, UiAlarm> alarmDict = null;
            if (m_alarmObjectList.ContainsKey(topLevelServerId))
            {
                alarmDict = m_alarmObjectList[topLevelServerId];
                if (alarmDict.ContainsKey(alarmId))
                {
                    alarm = alarmDict[alarmId];
                }
            }

            return alarm;
        }

        /// <summary>
        /// 取得告警分類
        /// </summary>
        /// <param name="topLevelServerId"></param>
        /// <param name="deviceId"></param>
        /// <param name="alarmClassId"></param>
        /// <returns></returns>
        public int GetDeviceAlarmClassCount(Int32 topLevelServerId, Int32 deviceId, Int32 alarmClassId)
        {
            // Counts the stored records of a class from one source of one server, as maintained by
            // AddAlarm and RemoveAlarm; a miss at any level of the lookup gives 0.
            int count = 0;
            Dictionary<int, Dictionary<int, int>> alarmClassDict;
            if (this.m_deviceAlarmClassList != null)
            {
                if (this.m_deviceAlarmClassList.TryGetValue(topLevelServerId, out alarmClassDict))
                {
                    Dictionary<int, int> countDict;
                    if (alarmClassDict.TryGetValue(deviceId, out countDict))
                    {
                        // A failed TryGetValue sets count to 0, so the empty branch needs no body.
                        if (!countDict.TryGetValue(alarmClassId, out count))
                        {
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// True when at least one stored record from that source has the class.
        /// </summary>
        public bool HasDeviceAlarmClass(Int32 topLevelServerId, Int32 deviceId, Int32 alarmClassId)
        {
            return GetDeviceAlarmClassCount(topLevelServerId, deviceId, alarmClassId) > 0;
        }



        /// <summary>
        /// Highest level over all servers: each list is ascending by level, so its last entry holds
        /// that server's highest level. Returns -1 when no list has an entry. Example: lists [(1,
        /// 3)] and [(0, 1), (2, 1)] give 2.
        /// </summary>
        private int GetMaxAlarmLevel(Dictionary<Int32, List<KeyAndValue>> alarmLeveList)
        {
            int maxAlarmLevel = -1;

            if (alarmLeveList != null)
            {
                Dictionary<Int32, List<KeyAndValue>>.ValueCollection alarmLevelLists = alarmLeveList.Values;
                foreach (List<KeyAndValue> alarmLevelList in alarmLevelLists)
                {
                    // maxAlarmLevel is int and Key is uint, so the comparison widens both to long,
                    // and the starting value -1 stays below every key.
                    if (alarmLevelList.Count > 0 && maxAlarmLevel < alarmLevelList[alarmLevelList.Count - 1].Key) maxAlarmLevel = (int)alarmLevelList[alarmLevelList.Count - 1].Key;
                }
            }
            return maxAlarmLevel;
        }

        /// <summary>
        /// Same rule for one server: -1 when the server has no list or its list is empty.
        /// </summary>
        private int GetMaxAlarmLevel(Dictionary<Int32, List<KeyAndValue>> alarmLeveList, Int32 topLevelServerId)
        {
            int maxAlarmLevel = -1;

            List<KeyAndValue> alarmLevelList = null;
            if (alarmLeveList.TryGetValue(topLevelServerId, out alarmLevelList))
            {
                if (alarmLevelList.Count > 0) maxAlarmLevel = (int)alarmLevelList[alarmLevelList.Count - 1].Key;
            }

            return maxAlarmLevel;
        }

        /// <summary>
        /// Same rule for one source of one server, read from a per-source level dictionary.
        /// </summary>
        private int GetMaxAlarmLevel(Dictionary<Int32, Dictionary<Int32, List<KeyAndValue>>> alarmLevelList, Int32 alarmSource, Int32 topLevelServerId)
        {
            int maxAlarmLevel = -1;

            Dictionary<int, List<KeyAndValue>> alarmSourceDict;
            if (alarmLevelList.TryGetValue(topLevelServerId, out alarmSourceDict))
            {
                List<KeyAndValue> alarmLevelDict;
                if (alarmSourceDict.TryGetValue(alarmSource, out alarmLevelDict))
                {
                    if (alarmLevelDict.Count > 0) maxAlarmLevel = (int)alarmLevelDict[alarmLevelDict.Count - 1].Key;
                }
            }

            return maxAlarmLevel;
        }

        /// <summary>
        /// The public overloads below choose which index to read (all records, unconfirmed only or
        /// uncleared only) at all-server, server or source scope; the source overloads take
        /// alarmSource before topLevelServerId.
        /// </summary>
        public int GetMaxAlarmLevel() { return GetMaxAlarmLevel(m_alarmAllLevelList); }
        public int GetMaxAlarmLevel(Int32 topLevelServerId) { return GetMaxAlarmLevel(m_alarmAllLevelList, topLevelServerId); }
        public int GetMaxAlarmLevel(Int32 alarmSource, Int32 topLevelServerId) { return GetMaxAlarmLevel(m_deviceAlarmLevelList, alarmSource, topLevelServerId); }

        public int GetMaxUnConfirmedAlarmLevel() { return GetMaxAlarmLevel(m_alarmUnconfirmedLevelList); }
        public int GetMaxUnConfirmedAlarmLevel(Int32 topLevelServerId) { return GetMaxAlarmLevel(m_alarmUnconfirmedLevelList, topLevelServerId); }
        public int GetMaxUnConfirmedAlarmLevel(Int32 alarmSource, Int32 topLevelServerId) { return GetMaxAlarmLevel(m_deviceAlarmUnconfirmedLevelList, alarmSource, topLevelServerId); }

        public int GetMaxUnEndAlarmLevel() { return GetMaxAlarmLevel(m_alarmUnendLevelList); }
        public int GetMaxUnEndAlarmLevel(Int32 topLevelServerId) { return GetMaxAlarmLevel(m_alarmUnendLevelList, topLevelServerId); }
        public int GetMaxUnEndAlarmLevel(Int32 alarmSource, Int32 topLevelServerId) { return GetMaxAlarmLevel(m_deviceAlarmUnendLevelList, alarmSource, topLevelServerId); }

        /// <summary>
        /// Sums the counts for one level, or for every level when alarmLevel is -1, across all
        /// servers. Example: server lists [(1, 2)] and [(1, 1), (3, 4)] give 3 for level 1 and 7
        /// for -1.
        /// </summary>
        public int GetAlarmLevelCount(int alarmLevel)
        {
            int levelCount = 0;

            Dictionary<Int32, List<KeyAndValue>>.ValueCollection alarmLevelLists = m_alarmAllLevelList.Values;
            foreach (List<KeyAndValue> tempAlarmLevelList in alarmLevelLists)
            {
                foreach (KeyAndValue element in tempAlarmLevelList)
                {
                    if (alarmLevel == -1 || alarmLevel == (int)element.Key)
                    {
                        levelCount = levelCount + element.Value;
                    }
                }
            }

            return levelCount;
        }

        /// <summary>
        /// Same sum for one server; 0 when the server is unknown.
        /// </summary>
        public int GetAlarmLevelCount(Int32 topLevelServerId, int alarmLevel)
        {
            int levelCount = 0;

            List<KeyAndValue> alarmLevelList = null;
            if (m_alarmAllLevelList.TryGetValue(topLevelServerId, out alarmLevelList))
            {
                foreach (KeyAndValue element in alarmLevelList)
                {
                    if (alarmLevel == -1 || alarmLevel == (int)element.Key)
                    {
                        levelCount = levelCount + element.Value;
                    }
                }
            }

            return levelCount;
        }

        /// <summary>
        /// Same sum for one source, read from m_deviceAlarmLevelList; the server comes before the
        /// source here, unlike GetMaxAlarmLevel.
        /// </summary>
        public int GetAlarmLevelCount(Int32 topLevelServerId, Int32 alarmSource, int alarmLevel)
        {
            int levelCount = 0;

            List<KeyAndValue> alarmLevelList = null;
            Dictionary<Int32, List<KeyAndValue>> alarmSourceDict = null;
            if (m_deviceAlarmLevelList.TryGetValue(topLevelServerId, out  alarmSourceDict))
            {
                if (alarmSourceDict.TryGetValue(alarmSource, out alarmLevelList))
                {
                    foreach (KeyAndValue element in alarmLevelList)
                    {
                        if (alarmLevel == -1 || alarmLevel == (int)element.Key)
                        {
                            levelCount = levelCount + element.Value;
                        }
                    }
                }
            }

            return levelCount;
        }

        /// <summary>
        /// Returns the stored records whose IDs are in the source's ID set, or null when the server
        /// or source has no set, so callers must distinguish null from an empty list. The server's
        /// whole store is scanned, so the result follows dictionary order, not ID order.
        /// </summary>
        public List<UiAlarm> GetAlarmsByDeviceId(Int32 actuator, Int32 topLevelServerId)
        {
            Dictionary<int, HashSet<ulong>> deviceIdSetDict = null;
            Dictionary<ulong, UiAlarm> alarmObjectList;
            HashSet<ulong> alarmObjectIdSet = null;
            List<UiAlarm> alarmList = null;

            if (m_deviceAlarmList.ContainsKey(topLevelServerId))
            {
                deviceIdSetDict = m_deviceAlarmList[topLevelServerId];
                if (deviceIdSetDict.ContainsKey(actuator))
                {
                    alarmObjectIdSet = deviceIdSetDict[actuator];
                }
            }

            if (alarmObjectIdSet != null)
            {
                alarmList = new List<UiAlarm>();
                if (m_alarmObjectList.TryGetValue(topLevelServerId, out alarmObjectList))
                {
                    foreach (KeyValuePair<ulong, UiAlarm> item in alarmObjectList)
                    {
                        if (alarmObjectIdSet.Contains(item.Key))
                        {
                            alarmList.Add(item.Value);
                        }
                    }
                }
            }

            return alarmList;
        }
        
        /// <summary>
        /// Calls action for each stored record of the source by looking each set ID up in the
        /// store; it does nothing when action is null or no set exists. The ID set is enumerated
        /// while action runs, so an action that adds or removes records of that source causes the
        /// HashSet enumeration to throw.
        /// </summary>
        public void ForeachAlarmByDeviceId(int topLevelServerId, Int32 deviceID, Action<UiAlarm> action)
        {
            Dictionary<int, HashSet<ulong>> deviceIdSetDict = null;
            Dictionary<ulong, UiAlarm> alarmObjectList;
            HashSet<ulong> alarmObjectIdSet = null;

            if (action == null)
            {
                return;
            }

            if (m_deviceAlarmList.ContainsKey(topLevelServerId))
            {
                deviceIdSetDict = m_deviceAlarmList[topLevelServerId];
                if (deviceIdSetDict.ContainsKey(deviceID))
                {
                    alarmObjectIdSet = deviceIdSetDict[deviceID];
                }
            }

            if (alarmObjectIdSet != null)
            {
                if (m_alarmObjectList.TryGetValue(topLevelServerId, out alarmObjectList))
                {
                    UiAlarm item;
                    foreach (ulong alarmId in alarmObjectIdSet)
                    {
                        if (alarmObjectList.TryGetValue(alarmId, out item))
                        {
                            action(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lists the distinct AlarmCondition values still counted for a source; the result is never
        /// null, is empty when nothing matches, and follows dictionary key order.
        /// </summary>
        public List<int> GetAlarmConditionByAlarmSource(int alarmSource, Int32 topLevelServerId)
        {
            List<int> alarmConditionList = new List<int>();
            Dictionary<int, Dictionary<int, int>> conditionStatisticsDict;
            if (m_deviceAlarmConditionList.TryGetValue(topLevelServerId, out conditionStatisticsDict) && conditionStatisticsDict != null)
            {
                Dictionary<int, int> conditionStatistics;
                if (conditionStatisticsDict.TryGetValue(alarmSource, out conditionStatistics) && conditionStatistics != null)
                {
                    alarmConditionList.AddRange(conditionStatistics.Keys);
                }
            }
            return alarmConditionList;
        }

        /// <summary>
        /// Same as the condition list, but for AlarmClass values read from m_deviceAlarmClassList.
        /// </summary>
        public List<int> GetAlarmClassByAlarmSource(int alarmSource, Int32 topLevelServerId)
        {
            List<int> alarmClassList = new List<int>();
            Dictionary<int, Dictionary<int, int>> classStatisticsDict;
            if (m_deviceAlarmClassList.TryGetValue(topLevelServerId, out classStatisticsDict) && classStatisticsDict != null)
            {
                Dictionary<int, int> conditionStatistics;
                if (classStatisticsDict.TryGetValue(alarmSource, out conditionStatistics) && conditionStatistics != null)
                {
                    alarmClassList.AddRange(conditionStatistics.Keys);
                }
            }
            return alarmClassList;
        }


        /// <summary>
        /// Collects the levels present on any server; each server's list is ascending, but the
        /// combined result is not sorted across servers.
        /// </summary>
        public IEnumerable<Int32> GetAlarmAllLevel()
        {
            List<Int32> alarmLevelList = new List<Int32>();

            List<KeyAndValue> tempAlarmLevelList = new List<KeyAndValue>();
            foreach (KeyValuePair<Int32, List<KeyAndValue>> item in m_alarmAllLevelList)
            {
                tempAlarmLevelList.AddRange(item.Value);
            }

            alarmLevelList = tempAlarmLevelList.ConvertAll(keyValuePair => (Int32)keyValuePair.Key);
            // Distinct is deferred, so duplicates are filtered only as the caller enumerates the
            // result.
            IEnumerable<Int32> tempAlarmLevels = alarmLevelList.Distinct();

            return tempAlarmLevels;
        }

        /// <summary>
        /// Returns one server's levels in ascending order, or null when the server has no list; if
        /// every level has been removed from an existing list, the result is empty.
        /// </summary>
        public List<Int32> GetAlarmAllLevel(Int32 topLevelServerId)
        {
            List<Int32> alarmLevelList = null;

            List<KeyAndValue> tempAlarmLevelList = null;
            if (m_alarmAllLevelList.ContainsKey(topLevelServerId))
            {
                tempAlarmLevelList = m_alarmAllLevelList[topLevelServerId];
            }

            if (tempAlarmLevelList != null)
            {
                alarmLevelList = tempAlarmLevelList.ConvertAll(keyValuePair => (Int32)keyValuePair.Key);
            }

            return alarmLevelList;
        }

        /// <summary>
        /// Copies the server's IDs first, because RemoveAlarm modifies the dictionary and a
        /// dictionary cannot be modified while it is enumerated. Each removal lowers the shared
        /// counters and raises AlarmRemoved; the server's emptied dictionaries stay in place.
        /// </summary>
        public void RemoveAllAlarm(Int32 topLevelServerId)
        {
            UInt64[] removeAlarmIdArray;

            if (m_alarmObjectList.ContainsKey(topLevelServerId))
            {
                removeAlarmIdArray = m_alarmObjectList[topLevelServerId].Keys.ToArray();
                for (int i = removeAlarmIdArray.Length - 1;  i >= 0; i--)
                {
                    RemoveAlarm(topLevelServerId, removeAlarmIdArray[i]);
                }
            }
        }

        /// <summary>
        /// Wraps GetAlarm in the Try pattern; uiAlarm is null whenever false is returned.
        /// </summary>
        public bool TryGetAlarm(Int32 topLevelServerId, UInt64 alarmId, out UiAlarm uiAlarm)
        {
            uiAlarm = GetAlarm(alarmId, topLevelServerId);

            return uiAlarm != null;
        }

        /// <summary>
        /// Checks only the primary store, not the ordered ID sets or the source sets.
        /// </summary>
        public bool Contains(Int32 topLevelServerId, ulong alarmId)
        {
            Boolean exist = false;
            Dictionary<ulong, UiAlarm> uiAlarmDict = null;

            if (m_alarmObjectList != null)
            {
                if (m_alarmObjectList.TryGetValue(topLevelServerId, out uiAlarmDict))
                {
                    exist = uiAlarmDict.ContainsKey(alarmId);
                }
            }

            return exist;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handlers run inside AddAlarm before any trimming; a handler that throws stops AddAlarm
        /// before the limits are checked.
        /// </summary>
        private void OnAlarmAdded(AlarmEventArgs e)
        {
            if (AlarmAdded != null)
            {
                AlarmAdded(this, e);
            }
        }

        /// <summary>
        /// Handlers run at the end of RemoveAlarm; one that throws during RemoveAllAlarm or
        /// trimming stops the removals that remain.
        /// </summary>
        private void OnAlarmRemoved(AlarmEventArgs e)
        {
            if (AlarmRemoved != null)
            {
                AlarmRemoved(this, e);
            }
        }

        private void OnAlarmStatusRefresh(AlarmEventArgs e)
        {
            if (AlarmStatusRefresh != null)
            {
                AlarmStatusRefresh(this, e);
            }
        }

        /// <summary>
        /// RequestUiBlock/SyncBlock __UpdateDataEx LogType : ALARM 时，通知站消息页面刷新 TransRecord
        /// </summary>
        /// <param name="alarmId"></param>
        /// <param name="topLevelServerId"></param>
        public void RefreshAlarmStatus(ulong alarmId, int topLevelServerId)
        {
            // Only announces the stored object again; nothing in the store or indexes changes, and
            // an unknown ID raises nothing.
            UiAlarm uiAlarm = GetAlarm(alarmId, topLevelServerId);
            if (uiAlarm != null) OnAlarmStatusRefresh(new AlarmEventArgs(topLevelServerId, uiAlarm));
        }

        /// <summary>
        /// RequestAlarmList 时，通知站消息页面刷新 TransRecord
        /// </summary>
        /// <param name="topLevelServerId"></param>
        /// <param name="uiAlarm"></param>
        public void RefreshAlarmStatus(int topLevelServerId, UiAlarm uiAlarm)
        {
            // Stores a newer copy of an already stored record and takes it out of the unconfirmed
            // and uncleared lists once it has become confirmed or cleared. An ID not already
            // stored is ignored without an event, so this method never adds records. Counters, ID
            // sets and the class, area, condition and card statistics are left as they are.
            Dictionary<ulong, UiAlarm> alarmObjectList;

            if (uiAlarm != null && m_alarmObjectList != null)
            {
                if (m_alarmObjectList.TryGetValue(topLevelServerId, out alarmObjectList))
                {
                    if (alarmObjectList.ContainsKey(uiAlarm.ID))
                    {
                        // A version now confirmed or cleared takes back the entries counted while it was not
                        UiAlarm oldAlarm = alarmObjectList[uiAlarm.ID];
                        // The lists are reduced using the old object's level and source, the
                        // values they were counted under. Example: an old unconfirmed level-2 copy
                        // replaced by a confirmed one removes one level-2 count from both the
                        // server and the source unconfirmed lists.
                        if (!oldAlarm.IsConfirmed() && uiAlarm.IsConfirmed())
                        {
                            RemoveAlarmLevelList(m_alarmUnconfirmedLevelList, topLevelServerId, oldAlarm.Level);
                            RemoveDeviceAlarmLevelList(m_deviceAlarmUnconfirmedLevelList, oldAlarm.AlarmSource, topLevelServerId, oldAlarm.Level);
                        }
                        if (!oldAlarm.IsCleared() && uiAlarm.IsCleared())
                        {
                            RemoveAlarmLevelList(m_alarmUnendLevelList, topLevelServerId, oldAlarm.Level);
                            RemoveDeviceAlarmLevelList(m_deviceAlarmUnendLevelList, oldAlarm.AlarmSource, topLevelServerId, oldAlarm.Level);
                        }
                        // The new object replaces the old one, so a later RemoveAlarm checks
                        // IsConfirmed and IsCleared on it and skips the lists already reduced
                        // here.
                        alarmObjectList[uiAlarm.ID] = uiAlarm;
                        OnAlarmStatusRefresh(new AlarmEventArgs(topLevelServerId, uiAlarm));
                    }
                }
            }
        }

        #endregion

        #region Statistics

        /// <summary>
        /// Adds up over all servers the number of stored alarms of the class.
        /// </summary>
        public int GetAlarmTotalCountByClass(int alarmClass)
        {
            int count = 0;
            foreach (KeyValuePair<int, Dictionary<int, Dictionary<Int32, int>>> kvpItem in m_AlarmClassCountList)
            {
                if (kvpItem.Value.ContainsKey(alarmClass))
                {
                    // Each server's entry for the class holds its count under that same class key,
                    // hence the double index; a server without the class adds nothing.
                    count += kvpItem.Value[alarmClass][alarmClass];
                }
            }
            return count;
        }

        /// <summary>
        /// Count of stored records of the class on one server; 0 when the server or class is
        /// unknown.
        /// </summary>
        public int GetAlarmTotalCountByClass(Int32 topLevelServerId, int alarmClass)
        {
            int count = 0;
            if (m_AlarmClassCountList.ContainsKey(topLevelServerId))
            {
                Dictionary<int, Dictionary<Int32, int>> statisticsClassDict = m_AlarmClassCountList[topLevelServerId];
                if (statisticsClassDict.ContainsKey(alarmClass))
                {
                    count = statisticsClassDict[alarmClass][alarmClass];
                }
            }

            return count;
        }

        /// <summary>
        /// Count of stored card brush records with the given result from one source of one server;
        /// 0 when any level of the lookup is missing.
        /// </summary>
        public int GetAlarmCardBrushResultCountByDeviceID(Int32 topLevelServerId, Int32 deviceID, Int32 cardBrushResult)
        {
            int count = 0;

            Dictionary<int, Dictionary<Int32, int>> deviceCardResultDict = null;
            if (m_deviceAlarmCardResultList.TryGetValue(topLevelServerId, out deviceCardResultDict))
            {
                Dictionary<Int32, int> alarmCardResults = null;
                if (deviceCardResultDict.TryGetValue(deviceID, out alarmCardResults))
                {
                    if (!alarmCardResults.TryGetValue(cardBrushResult, out count))
                    {
                        count = 0;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Counts by scanning the server's stored records on AreaID instead of reading
        /// m_AlarmAreaCountList, so the cost grows with the number of stored records.
        /// </summary>
        public int GetAlarmTotalCountByArea(Int32 topLevelServerId, Int32 areaId)
        {
            int count = 0;
            if (m_alarmObjectList.ContainsKey(topLevelServerId))
            {
                count = (int)m_alarmObjectList[topLevelServerId].LongCount((uiAlarm) => uiAlarm.Value.AreaID == areaId);

            }

            return count;
        }

        /// <summary>
        /// Decides which records feed the card result tables: only the card brush class qualifies,
        /// and the result is Param[4] of the record's info, converted with Convert.ToInt32. Any
        /// other class, or null, returns false with cardBrushResult 0.
        /// </summary>
        public Boolean GetAlarmCardBrushResult(UiAlarm uiAlarm, out Int32 cardBrushResult)
        {
            Boolean exist = false;
            cardBrushResult = 0;

            if (uiAlarm != null)
            {
                if (uiAlarm.AlarmClass == (int)AlarmDef.ALARM_CLASS_6.ALARM_CLASS_CARD_BRUSH_INFO)
                {
                    UiAlarmInfo alarmInfo = uiAlarm.GetAlarmInfo();
                    cardBrushResult = Convert.ToInt32(alarmInfo.Param[4]);
                    exist = true;
                }
            }

            return exist;
        }

        #endregion

        #region Binary Search

        /// <summary>
        /// Like the int version above, but keys come from getCompareKey, and a match sets exist and
        /// returns the matching index instead of -1; the list must be ascending with distinct keys.
        /// Example with keys [0, 2, 3] and target 1: half 1 holds 2, 1 is below 2 and above 0 at
        /// index 0, so 1 is returned with exist false.
        /// </summary>
        private int BinarySearchInsertIndex<T>(List<T> searchList, Int32 lowIndex, Int32 heightIndex, int target, ref Boolean exist, GetCompareKey<T> getCompareKey)
        {
            if (searchList.Count == 0)
            {
                return 0;
            }
            else if (lowIndex > heightIndex)
            {
                return -1;
            }

            Int32 halfIndex = (lowIndex + heightIndex) / 2;

            if (target == getCompareKey(searchList[halfIndex]))
            {
                exist = true;
                return halfIndex;
            }
            else if (target > getCompareKey(searchList[halfIndex]))
            {
                // When halfIndex is the last element, the else branch returns Count, appending a
                // target larger than every key; otherwise a target below the next key belongs
                // between the two.
                if (halfIndex + 1 < searchList.Count)
                {
                    if (target < getCompareKey(searchList[halfIndex + 1]))
                    {
                        return halfIndex + 1;
                    }
                }
                else
                {
                    return searchList.Count;
                }

                return BinarySearchInsertIndex(searchList, halfIndex + 1, heightIndex, target, ref exist, getCompareKey);
            }
            else
            {
                // Mirror case: at index 0 a smaller target goes first; otherwise a target above
                // the previous key belongs at halfIndex.
                if (halfIndex - 1 >= 0)
                {
                    if (target > getCompareKey(searchList[halfIndex - 1]))
                    {
                        return halfIndex;
                    }
                }
                else
                {
                    return 0;
                }

                return BinarySearchInsertIndex(searchList, lowIndex, halfIndex - 1, target, ref exist, getCompareKey);
            }
        }

        /// <summary>
        /// Exact-match search that returns the index whose key equals target, or -1; the removal
        /// helpers use -1 to leave a list unchanged.
        /// </summary>
        private int BinarySearch<T>(List<T> searchList, Int32 lowIndex, Int32 heightIndex, int target, GetCompareKey<T> getCompareKey)
        {
            if (searchList.Count == 0 || lowIndex > heightIndex)
            {
                return -1;
            }

            Int32 halfIndex = (lowIndex + heightIndex) / 2;

            if (target == getCompareKey(searchList[halfIndex]))
            {
                return halfIndex;
            }
            else if (target > getCompareKey(searchList[halfIndex]))
            {
                return BinarySearch(searchList, halfIndex + 1, heightIndex, target, getCompareKey);
            }
            else
            {
                return BinarySearch(searchList, lowIndex, halfIndex - 1, target, getCompareKey);
            }
        }

        /// <summary>
        /// Unlike GetAlarmsByDeviceId, this filters the server's stored records on nDeviceID
        /// instead of using the AlarmSource ID sets, and returns null only when the server is
        /// unknown, otherwise a possibly empty list.
        /// </summary>
        public List<UiAlarm> GetAlarmsByDeviceIdEx( int devID, int topLevelServerNodeId) => m_alarmObjectList.TryGetValue(topLevelServerNodeId, out var alarmDict) ? alarmDict.Values.Select(alarm=>alarm).ToList().FindAll(alarm=>alarm.nDeviceID == devID) : null;

        #endregion
    }
}
