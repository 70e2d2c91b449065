/*
 * Base for alarm record combiners that expose an observable collection of groups and keep a cache
 * mapping each record's top-level server ID, server number and record ID to the group that holds
 * it. Subclasses decide the grouping in AddOrUpdateAlarmRecord and RemoveAlarmRecord, and they
 * keep the cache in step through the protected cache methods. The public RemoveAlarmRecord and
 * ContainsAlarmRecord read only that cache. A removal by ID therefore resolves the group and the
 * record first, then passes the record to the subclass. InitFrom rebuilds everything from an
 * AlarmRecordCombiner, and a static factory chooses the subclass for a grouping condition.
 */
using SyvoRo.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WelneTro.Alarm.AlarmEventsList.Utility
{
    /// <summary>
    /// 告警记录组合器基类
    /// </summary>
    public abstract class AlarmRecordGroupCombiner : BasePropertyChangedNotifier
    {
        /// <summary>
        /// 告警记录分组集合
        /// </summary>
        ObservableCollection<AlarmRecordGroup> m_alarmRecordGroupCollection;
        /// <summary>
        /// 告警记录分组集合
        /// </summary>
        public ObservableCollection<AlarmRecordGroup> AlarmRecordGroupCollection
        {
            get
            {
                return m_alarmRecordGroupCollection;
            }
            // A change notification is raised only when a different collection instance is
            // assigned; in-place edits are reported by ObservableCollection itself.
            set
            {
                if (m_alarmRecordGroupCollection != value)
                {
                    m_alarmRecordGroupCollection = value;
                    OnPropertyChanged("AlarmRecordGroupCollection");
                }
            }
        }

        /// <summary>
        /// Cache keyed by top-level server ID, then server number, then record ID, with one entry
        /// per record whatever grouping the subclass uses.
        /// </summary>
        Dictionary<int, Dictionary<int, Dictionary<UInt64, AlarmRecordGroup>>> m_alarmRecordGroupDic;
        /// <summary>
        /// 构造函数
        /// </summary>
        public AlarmRecordGroupCombiner()
        {
            m_alarmRecordGroupDic = new Dictionary<int, Dictionary<int, Dictionary<UInt64, AlarmRecordGroup>>>();
            // Assigned through the property, so the collection is never null after construction.
            AlarmRecordGroupCollection = new ObservableCollection<AlarmRecordGroup>();
        }

        /// <summary>
        /// 添加或更新告警记录分组缓存
        /// </summary>
        /// <param name="alarmRecord">告警记录</param>
        /// <param name="alarmRecordGroup">告警记录分组</param>
        protected void AddOrUpdateAlarmRecordGroupCache(AlarmRecord alarmRecord, AlarmRecordGroup alarmRecordGroup)
        {
            // A null record or group leaves the cache unchanged; ServerNO must hold a value.
            if (alarmRecord != null && alarmRecordGroup != null)
            {
                Dictionary<int, Dictionary<UInt64, AlarmRecordGroup>> topLevelServerRecordGroupDic;
                if (!m_alarmRecordGroupDic.TryGetValue(alarmRecord.TopLevelServerID, out topLevelServerRecordGroupDic))
                {
                    topLevelServerRecordGroupDic = new Dictionary<int, Dictionary<ulong, AlarmRecordGroup>>();
                    m_alarmRecordGroupDic.Add(alarmRecord.TopLevelServerID, topLevelServerRecordGroupDic);
                }

                Dictionary<UInt64, AlarmRecordGroup> serverRecordGroupDic;
                if (!topLevelServerRecordGroupDic.TryGetValue(alarmRecord.ServerNO.Value, out serverRecordGroupDic))
                {
                    serverRecordGroupDic = new Dictionary<ulong, AlarmRecordGroup>();
                    topLevelServerRecordGroupDic.Add(alarmRecord.ServerNO.Value, serverRecordGroupDic);
                }

                // Removing before adding replaces any existing entry, so a record that moved to
                // another group is rebound instead of Add throwing on a duplicate ID.
                serverRecordGroupDic.Remove(alarmRecord.ID);
                serverRecordGroupDic.Add(alarmRecord.ID, alarmRecordGroup);
            }
        }

        /// <summary>
        /// 移除告警记录分组缓存
        /// </summary>
        /// <param name="topLevelServerID">顶级服务器ID</param>
        /// <param name="serverNO">服务器编号</param>
        /// <param name="alarmRecordID">告警记录流水号</param>
        protected void RemoveAlarmRecordGroupCache(int topLevelServerID, int serverNO, ulong alarmRecordID)
        {
            Dictionary<int, Dictionary<UInt64, AlarmRecordGroup>> topLevelServerRecordGroupDic;
            Dictionary<UInt64, AlarmRecordGroup> serverRecordGroupDic;
            // If either level is missing, the call does nothing; server and top-level dictionaries
            // left empty are kept.
            if (m_alarmRecordGroupDic.TryGetValue(topLevelServerID, out topLevelServerRecordGroupDic) && topLevelServerRecordGroupDic.TryGetValue(serverNO, out serverRecordGroupDic))
            {
                serverRecordGroupDic.Remove(alarmRecordID);
            }
        }

        /// <summary>
        /// 清空告警记录分组
        /// </summary>
        /// <param name="topLevelServerID">顶级服务器ID</param>
        protected void ClearAlarmRecordGroupCache(int topLevelServerID)
        {
            m_alarmRecordGroupDic.Remove(topLevelServerID);
        }

        /// <summary>
        /// 清空告警记录分组
        /// </summary>
        protected void ClearAlarmRecordGroupCache()
        {
            m_alarmRecordGroupDic.Clear();
        }

        /// <summary>
        /// 尝试获取告警记录分组缓存
        /// </summary>
        /// <param name="topLevelServerID">顶级服务器ID</param>
        /// <param name="serverNO">服务器编号</param>
        /// <param name="alarmRecordID">告警记录流水号</param>
        /// <param name="alarmRecordGroup">告警记录分组</param>
        /// <returns>是否成功</returns>
        protected bool TryGetAlarmRecordGroupCache(int topLevelServerID, int serverNO, ulong alarmRecordID, out AlarmRecordGroup alarmRecordGroup)
        {
            // Returns false with a null group when any of the three levels lacks the key.
            bool result = false;
            alarmRecordGroup = null;

            Dictionary<int, Dictionary<UInt64, AlarmRecordGroup>> topLevelServerRecordGroupDic;
            Dictionary<UInt64, AlarmRecordGroup> serverRecordGroupDic;
            if (m_alarmRecordGroupDic.TryGetValue(topLevelServerID, out topLevelServerRecordGroupDic) 
                && topLevelServerRecordGroupDic.TryGetValue(serverNO, out serverRecordGroupDic)
                && serverRecordGroupDic.TryGetValue(alarmRecordID, out alarmRecordGroup))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// 添加或更新告警记录
        /// </summary>
        /// <param name="alarmRecord">告警记录</param>
        public virtual void AddOrUpdateAlarmRecord(AlarmRecord alarmRecord)
        {
        }

        /// <summary>
        /// 移除告警记录
        /// </summary>
        /// <param name="alarmRecord">告警记录</param>
        protected virtual void RemoveAlarmRecord(AlarmRecord alarmRecord)
        {
        }

        /// <summary>
        /// 移除告警记录
        /// </summary>
        /// <param name="topLevelServerID">顶级服务器ID</param>
        /// <param name="serverNO">服务器编号</param>
        /// <param name="alarmRecordID">告警记录流水号</param>
        public void RemoveAlarmRecord(int topLevelServerID, int serverNO, ulong alarmRecordID)
        {
            AlarmRecordGroup alarmRecordGroup;
            AlarmRecord alarmRecord;
            // Both lookups must succeed, otherwise nothing happens. The full record is passed on
            // because the subclass needs its whole key path, not just the ID.
            if (TryGetAlarmRecordGroupCache(topLevelServerID, serverNO, alarmRecordID, out alarmRecordGroup)
                && alarmRecordGroup.TryGetAlarmRecord(alarmRecordID, out alarmRecord))
            {
                RemoveAlarmRecord(alarmRecord);
            }
        }

        /// <summary>
        /// Answers from the cache alone, so a record counts as present only after a subclass has
        /// called AddOrUpdateAlarmRecordGroupCache for it.
        /// </summary>
        public bool ContainsAlarmRecord(int topLevelServerID, int serverNO, ulong alarmRecordID)
        {
            bool result = false;

            Dictionary<int, Dictionary<UInt64, AlarmRecordGroup>> topLevelServerRecordGroupDic;
            Dictionary<UInt64, AlarmRecordGroup> serverRecordGroupDic;
            if (m_alarmRecordGroupDic.TryGetValue(topLevelServerID, out topLevelServerRecordGroupDic)
                && topLevelServerRecordGroupDic.TryGetValue(serverNO, out serverRecordGroupDic)
                && serverRecordGroupDic.ContainsKey(alarmRecordID))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// 清空告警记录分组
        /// </summary>
        /// <param name="topLevelServerID">顶级服务器ID</param>
        public virtual void ClearAlarmRecordGroup(int topLevelServerID)
        {
        }

        /// <summary>
        /// 清空告警记录分组
        /// </summary>
        public virtual void ClearAlarmRecordGroup()
        {
        }

        /// <summary>
        /// 从另外一个告警记录组合器初始化
        /// </summary>
        /// <param name="alarmRecordCombiner">告警记录组合器</param>
        public void InitFrom(AlarmRecordCombiner alarmRecordCombiner)
        {
            if (alarmRecordCombiner != null && alarmRecordCombiner.AlarmRecordCollection != null)
            {
                // Clearing first means groups and cache afterwards hold only the source's records.
                ClearAlarmRecordGroup();
                // Walks the source from last to first; with a subclass that inserts new groups at
                // index 0, records A(g1), B(g2) add B first, giving [g2], then A, giving [g1, g2],
                // so groups follow the source order.
                for (int i = alarmRecordCombiner.AlarmRecordCollection.Count - 1; i >= 0; i--)
                {
                    AddOrUpdateAlarmRecord(alarmRecordCombiner.AlarmRecordCollection[i]);
                }
            }
        }

        /// <summary>
        /// 尝试获取新的告警记录组合器
        /// </summary>
        /// <param name="alarmRecordGroupCondition">告警记录组合条件</param>
        /// <param name="alarmRecordGroupCombiner">告警记录组合器</param>
        /// <returns>返回是否成功. 可能由于组合条件不合法导致获取失败</returns>
        public static bool TryGetNewAlarmRecordGroupCombiner(AlarmRecordGroupCondition alarmRecordGroupCondition, out AlarmRecordGroupCombiner alarmRecordGroupCombiner)
        {
            alarmRecordGroupCombiner = null;

            // Only DeviceIDAndAlarmClass yields a combiner; None and any value without a case
            // leave it null, so the method returns false.
            switch (alarmRecordGroupCondition)
            {
                case AlarmRecordGroupCondition.DeviceIDAndAlarmClass:
                    alarmRecordGroupCombiner = new AlarmRecordDCGroupCombiner();
                    break;
                case AlarmRecordGroupCondition.None:
                    alarmRecordGroupCombiner = null;
                    break;
            }

            return alarmRecordGroupCombiner != null;
        }
    }
}
