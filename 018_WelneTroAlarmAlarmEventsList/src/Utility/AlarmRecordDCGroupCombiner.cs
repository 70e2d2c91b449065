/*
 * Groups alarm records for display by top-level server, server number, packed alarm source class
 * and source, and alarm class, with one AlarmRecordGroup per distinct combination.
 * AddOrUpdateAlarmRecord walks four nested dictionaries and creates any missing level. It then
 * stores the record in its group and links the record ID to that group in the base-class cache.
 * Removal follows the same path, drops groups that become empty, and clears the cache entry. Every
 * method here updates the dictionaries, the shared observable collection and the cache together.
 */
using System;
using System.Collections.Generic;

namespace WelneTro.Alarm.AlarmEventsList.Utility
{
    /// <summary>
    /// 基于告警源+告警定义的告警记录组合器
    /// </summary>
    public class AlarmRecordDCGroupCombiner : AlarmRecordGroupCombiner
    {
        /// <summary>
        /// 一级字典:Key-顶级服务器ID, Val-二级字典
        /// 二级字典:Key-服务器编号, Val-三级字典
        /// 三级字典:Key-告警源类别+告警源, Val-四级字典
        /// 四级字典:Key-告警定义ID, Val-告警记录组
        /// </summary>
        Dictionary<int, Dictionary<int, Dictionary<UInt64, Dictionary<int, AlarmRecordGroup>>>> m_alarmRecordGroupDic;

        /// <summary>
        /// 构造函数
        /// </summary>
        public AlarmRecordDCGroupCombiner()
            : base()
        {
            // Runs after base() has built the shared group collection and cache, and starts empty,
            // so the first record for any key path creates every level.
            m_alarmRecordGroupDic = new Dictionary<int, Dictionary<int, Dictionary<UInt64, Dictionary<int, AlarmRecordGroup>>>>();
        }

        /// <summary>
        /// 添加或更新告警记录
        /// </summary>
        /// <param name="alarmRecord">告警记录</param>
        public override void AddOrUpdateAlarmRecord(AlarmRecord alarmRecord)
        {
            // A null record is ignored; ServerNO must hold a value, because ServerNO.Value is read
            // without a check.
            if (alarmRecord != null)
            {
                Dictionary<int, Dictionary<UInt64, Dictionary<int, AlarmRecordGroup>>> topLevelServerRecordGroupDic;
                // Each level is fetched or created and added before descending, so after these
                // four blocks the full key path exists.
                if (!m_alarmRecordGroupDic.TryGetValue(alarmRecord.TopLevelServerID, out topLevelServerRecordGroupDic))
                {
                    topLevelServerRecordGroupDic = new Dictionary<int, Dictionary<UInt64, Dictionary<int, AlarmRecordGroup>>>();
                    m_alarmRecordGroupDic.Add(alarmRecord.TopLevelServerID, topLevelServerRecordGroupDic);
                }

                Dictionary<UInt64, Dictionary<int, AlarmRecordGroup>> serverRecordGroupDic;
                if (!topLevelServerRecordGroupDic.TryGetValue(alarmRecord.ServerNO.Value, out serverRecordGroupDic))
                {
                    serverRecordGroupDic = new Dictionary<ulong, Dictionary<int, AlarmRecordGroup>>();
                    topLevelServerRecordGroupDic.Add(alarmRecord.ServerNO.Value, serverRecordGroupDic);
                }

                Dictionary<int, AlarmRecordGroup> alarmSourceClassAndAlarmSourceRecordGroupDic;
                // Puts the source class in the upper 32 bits and the source in the lower 32, so
                // one UInt64 key identifies the pair; class 3 and source 7 give
                // 0x0000000300000007.
                UInt64 alarmSourceClassAndAlarmSource = ((UInt64)alarmRecord.Alarm.AlarmSourceClass << 32) | (UInt64)alarmRecord.Alarm.AlarmSource;
                if (!serverRecordGroupDic.TryGetValue(alarmSourceClassAndAlarmSource, out alarmSourceClassAndAlarmSourceRecordGroupDic))
                {
                    alarmSourceClassAndAlarmSourceRecordGroupDic = new Dictionary<int, AlarmRecordGroup>();
                    serverRecordGroupDic.Add(alarmSourceClassAndAlarmSource, alarmSourceClassAndAlarmSourceRecordGroupDic);
                }

                AlarmRecordGroup alarmRecordGroup;
                if (!alarmSourceClassAndAlarmSourceRecordGroupDic.TryGetValue(alarmRecord.AlarmClass, out alarmRecordGroup))
                {
                    alarmRecordGroup = new AlarmRecordGroup();
                    alarmSourceClassAndAlarmSourceRecordGroupDic.Add(alarmRecord.AlarmClass, alarmRecordGroup);
                    // A new group goes to the front of the observable collection, so the most
                    // recently created group is listed first; existing groups keep their position
                    // on update.
                    AlarmRecordGroupCollection.Insert(0, alarmRecordGroup);
                }

                alarmRecordGroup.AddOrUpdateAlarmRecord(alarmRecord);
                // Links the record ID to this group so the base class's ID-only RemoveAlarmRecord
                // can find the group without knowing the grouping keys.
                AddOrUpdateAlarmRecordGroupCache(alarmRecord, alarmRecordGroup);
            }
        }

        /// <summary>
        /// 移除告警记录
        /// </summary>
        /// <param name="alarmRecord">告警记录</param>
        protected override void RemoveAlarmRecord(AlarmRecord alarmRecord)
        {
            if (alarmRecord != null)
            {
                Dictionary<int, Dictionary<UInt64, Dictionary<int, AlarmRecordGroup>>> topLevelServerRecordGroupDic;
                if (m_alarmRecordGroupDic.TryGetValue(alarmRecord.TopLevelServerID, out topLevelServerRecordGroupDic))
                {
                    Dictionary<UInt64, Dictionary<int, AlarmRecordGroup>> serverRecordGroupDic;
                    Dictionary<int, AlarmRecordGroup> alarmSourceClassDicAndAlarmSourceRecordGroupDic;
                    UInt64 alarmSourceClassAndAlarmSource;
                    AlarmRecordGroup alarmRecordGroup;
                    // The packed key is assigned inside the condition so it can be used for
                    // pruning below; the body runs only when all three lookups succeed.
                    if (topLevelServerRecordGroupDic.TryGetValue(alarmRecord.ServerNO.Value, out serverRecordGroupDic)
                        && serverRecordGroupDic.TryGetValue(alarmSourceClassAndAlarmSource = ((UInt64)alarmRecord.Alarm.AlarmSourceClass << 32) | (UInt64)alarmRecord.Alarm.AlarmSource, out alarmSourceClassDicAndAlarmSourceRecordGroupDic)
                        && alarmSourceClassDicAndAlarmSourceRecordGroupDic.TryGetValue(alarmRecord.AlarmClass, out alarmRecordGroup))
                    {
                        alarmRecordGroup.RemoveAlarmRecord(alarmRecord);
                        // Only an emptied group is removed from the collection and from its
                        // alarm-class entry; the source-level dictionary is dropped once no groups
                        // remain, while server and top-level entries are kept.
                        if (alarmRecordGroup.AlarmRecordCount == 0)
                        {
                            AlarmRecordGroupCollection.Remove(alarmRecordGroup);
                            alarmSourceClassDicAndAlarmSourceRecordGroupDic.Remove(alarmRecord.AlarmClass);
                            if (alarmSourceClassDicAndAlarmSourceRecordGroupDic.Count == 0)
                            {
                                serverRecordGroupDic.Remove(alarmSourceClassAndAlarmSource);
                            }
                        }
                    }
                }

                // Runs even when no group was found, so a leftover cache entry for this ID is
                // still discarded.
                RemoveAlarmRecordGroupCache(alarmRecord.TopLevelServerID, alarmRecord.ServerNO.Value, alarmRecord.ID);
            }
        }

        /// <summary>
        /// 清空告警记录分组
        /// </summary>
        /// <param name="topLevelServerID">顶级服务器ID</param>
        public override void ClearAlarmRecordGroup(int topLevelServerID)
        {
            Dictionary<int, Dictionary<UInt64, Dictionary<int, AlarmRecordGroup>>> topLevelServerRecordGroupDic;
            if (m_alarmRecordGroupDic.TryGetValue(topLevelServerID, out topLevelServerRecordGroupDic))
            {
                Dictionary<UInt64, Dictionary<int, AlarmRecordGroup>> serverRecordGroupDic;
                Dictionary<int, AlarmRecordGroup> alarmSourceClassAndAlarmSourceRecordGroupDic;
                AlarmRecordGroup alarmRecordGroup;
                // Removes every group under this top-level server, across all servers and sources,
                // from the shared collection before dropping the whole subtree; groups of other
                // top-level servers stay.
                foreach (var serverRecordGroup in topLevelServerRecordGroupDic)
                {
                    serverRecordGroupDic = serverRecordGroup.Value;
                    foreach (var alarmSourceClassAndAlarmSourceRecordGroup in serverRecordGroupDic)
                    {
                        alarmSourceClassAndAlarmSourceRecordGroupDic = alarmSourceClassAndAlarmSourceRecordGroup.Value;
                        foreach (var alarmSourceClassDicAndAlarmSourceRecordGroup in alarmSourceClassAndAlarmSourceRecordGroupDic)
                        {
                            alarmRecordGroup = alarmSourceClassDicAndAlarmSourceRecordGroup.Value;
                            AlarmRecordGroupCollection.Remove(alarmRecordGroup);
                        }
                    }
                }

                m_alarmRecordGroupDic.Remove(topLevelServerID);
            }
            // The cache is cleared for this server even if no groups existed for it.
            ClearAlarmRecordGroupCache(topLevelServerID);
        }

        /// <summary>
        /// 清空告警记录分组
        /// </summary>
        public override void ClearAlarmRecordGroup()
        {
            m_alarmRecordGroupDic.Clear();
            AlarmRecordGroupCollection.Clear();
            ClearAlarmRecordGroupCache();
        }
    }
}
