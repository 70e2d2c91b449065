using System.Collections.Generic;

namespace WelneTro.Alarm.AlarmEventsList.Utility
{
    /// <summary>
    /// A set of ids (alarm classes, devices, card results) that alarms are filtered by: one set for
    /// all servers, and one per server machine code. An empty set filters nothing (Has is false).
    /// </summary>
    public class AlarmFilterManager
    {
        private HashSet<int> m_filter = new HashSet<int>();
        private Dictionary<string, HashSet<int>> m_filterByMachineCode = new Dictionary<string, HashSet<int>>();

        public bool HasAlarmFilter()
        {
            return m_filter.Count > 0;
        }

        public bool HasAlarmFilter(string machineCode)
        {
            HashSet<int> filter;
            return machineCode != null && m_filterByMachineCode.TryGetValue(machineCode, out filter) && filter != null && filter.Count > 0;
        }

        public bool ContainsAlarmFilter(int id)
        {
            return m_filter.Contains(id);
        }

        public bool ContainsAlarmFilter(string machineCode, int id)
        {
            HashSet<int> filter;
            return machineCode != null && m_filterByMachineCode.TryGetValue(machineCode, out filter) && filter != null && filter.Contains(id);
        }

        public void AddAlarmFilter(int id)
        {
            m_filter.Add(id);
        }

        /// <summary>
        /// Replaces the set for all servers.
        /// </summary>
        public void SetAlarmFilter(HashSet<int> filter)
        {
            m_filter = new HashSet<int>(filter);
        }

        /// <summary>
        /// Replaces the sets of the servers.
        /// </summary>
        public void SetAlarmFilter(Dictionary<string, HashSet<int>> filterByMachineCode)
        {
            m_filterByMachineCode = new Dictionary<string, HashSet<int>>(filterByMachineCode);
        }
    }
}
