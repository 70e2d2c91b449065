/*
 * Holds, for each server, the chosen filter way and its display settings in two dictionaries
 * guarded by m_lock. Init loads them from XML, and every update writes the whole file again
 * through Save. GetCurrentAlarmFilterWayInfo combines the chosen way id, AlarmEventManageCenter's
 * filter way list and the stored settings to pick the settings for one alarm.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;
using VCom.Windows;
using WelneTro.Alarm.AlarmEventsList.WizarUserControl;
using WelneTro.Services;
using WelneTro.UiObject;

namespace WelneTro.Alarm.AlarmEventsList
{
    /// <summary>
    /// How alarms are shown under the filter way chosen for each server: the chosen way id and the
    /// colour, sound and visibility of each of its filter types, kept in
    /// DeviceMonitor\AlarmFilterWay.xml (Server@MachineCode/@SelectedId, AlarmFilterWay@Id with
    /// Id = way id in the high 32 bits and filter type id in the low 32 bits).
    /// </summary>
    public class AlarmShowManager
    {
        /// <summary>
        /// Created when the type is first used; the constructor reads the file at that point.
        /// </summary>
        public static readonly AlarmShowManager s_Single = new AlarmShowManager();

        private readonly object m_lock = new object();
        /// <summary>
        /// Keyed by the trimmed MachineCode attribute.
        /// </summary>
        private Dictionary<string, int> m_selectedWayId = new Dictionary<string, int>();
        private Dictionary<string, List<CustomTypeInfo>> m_showInfo = new Dictionary<string, List<CustomTypeInfo>>();

        private AlarmShowManager()
        {
            Init();
        }

        private static string ConfigPath
        {
            get { return UiServices.Path.WorkStationConfigPath + @"\DeviceMonitor\AlarmFilterWay.xml"; }
        }

        /// <summary>
        /// Reads the file again.
        /// </summary>
        public void Init()
        {
            // New dictionaries are built first and then swapped in under the lock, so readers see
            // either the old set or the new one. Servers parsed before an error are kept, while
            // the rest are dropped and the error is only traced.
            Dictionary<string, int> selectedWayId = new Dictionary<string, int>();
            Dictionary<string, List<CustomTypeInfo>> showInfo = new Dictionary<string, List<CustomTypeInfo>>();
            try
            {
                if (File.Exists(ConfigPath))
                {
                    foreach (XElement xServer in XDocument.Load(ConfigPath).Root.Elements("Server"))
                    {
                        string machineCode = xServer.Attribute("MachineCode").Value.Trim();
                        // A missing SelectedId gives 0, which the getters treat as no choice.
                        selectedWayId[machineCode] = (int?)xServer.Attribute("SelectedId") ?? 0;
                        List<CustomTypeInfo> infoList = new List<CustomTypeInfo>();
                        foreach (XElement xWay in xServer.Elements("AlarmFilterWay"))
                        {
                            CustomTypeInfo info = new CustomTypeInfo();
                            info.MachineCode = machineCode;
                            info.CustomTypeId = Convert.ToInt64(xWay.Attribute("Id").Value.Trim());
                            // Id packs the way into its high 32 bits. For example, 8589934597 = (2
                            // << 32) + 5 gives way 2 and filter type 5.
                            info.FilterWayId = (int)(info.CustomTypeId >> 32);
                            info.CustomTypeName = (string)xWay.Element("Name");
                            info.SoundFile = (string)xWay.Element("SoundFile");
                            // The explicit int conversion throws when A, R, G or B is missing, and
                            // that ends the load at this point.
                            info.Color = new SolidColorBrush(Color.FromArgb((byte)(int)xWay.Element("A"), (byte)(int)xWay.Element("R"), (byte)(int)xWay.Element("G"), (byte)(int)xWay.Element("B")));
                            info.PlayCount = (int?)xWay.Element("PlayCount") ?? 0;
                            // A missing IsShow means the type is shown.
                            info.IsShow = (bool?)xWay.Element("IsShow") ?? true;
                            SoundPlayType playType;
                            // A missing or unknown PlayType or SoundFormat keeps the default of
                            // CustomTypeInfo.
                            if (Enum.TryParse((string)xWay.Element("PlayType"), out playType))
                            {
                                info.PlayType = playType;
                            }
                            AlarmSoundFormat soundFormat;
                            if (Enum.TryParse((string)xWay.Element("SoundFormat"), out soundFormat))
                            {
                                info.SoundFormat = soundFormat;
                            }
                            infoList.Add(info);
                        }
                        showInfo[machineCode] = infoList;
                    }
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg("AlarmFilterWay.xml: " + ex.Message, true);
            }
            lock (m_lock)
            {
                m_selectedWayId = selectedWayId;
                m_showInfo = showInfo;
            }
        }

        private void Save()
        {
            XElement root = new XElement("AlarmFilterWays");
            lock (m_lock)
            {
                // The union of keys keeps servers that have only a choice or only settings.
                foreach (string machineCode in m_selectedWayId.Keys.Union(m_showInfo.Keys))
                {
                    int wayId;
                    // A server without a choice is written with SelectedId 0.
                    m_selectedWayId.TryGetValue(machineCode, out wayId);
                    XElement xServer = new XElement("Server", new XAttribute("MachineCode", machineCode), new XAttribute("SelectedId", wayId));
                    List<CustomTypeInfo> infoList;
                    if (m_showInfo.TryGetValue(machineCode, out infoList))
                    {
                        foreach (CustomTypeInfo info in infoList)
                        {
                            // A null brush is written as black, and Init reads it back as an
                            // opaque black brush.
                            Color color = info.Color != null ? info.Color.Color : Colors.Black;
                            xServer.Add(new XElement("AlarmFilterWay", new XAttribute("Id", info.CustomTypeId),
                                new XElement("Name", info.CustomTypeName),
                                new XElement("SoundFile", info.SoundFile),
                                new XElement("A", color.A), new XElement("R", color.R), new XElement("G", color.G), new XElement("B", color.B),
                                new XElement("PlayCount", info.PlayCount),
                                new XElement("IsShow", info.IsShow),
                                new XElement("PlayType", info.PlayType),
                                new XElement("SoundFormat", info.SoundFormat)));
                        }
                    }
                    root.Add(xServer);
                }
            }
            // Creates the folder if it is missing; CreateDirectory does nothing when the folder
            // already exists.
            Directory.CreateDirectory(UiServices.Path.WorkStationConfigPath + @"\DeviceMonitor");
            new XDocument(root).Save(ConfigPath);
        }

        /// <summary>
        /// Chosen filter way id of each server.
        /// </summary>
        public Dictionary<string, int> GetSelectAlarmFilterWayId()
        {
            lock (m_lock)
            {
                // Returns a copy, so callers can enumerate it without holding the lock.
                return new Dictionary<string, int>(m_selectedWayId);
            }
        }

        /// <summary>
        /// Chosen filter way id of the server; 0 when none is chosen.
        /// </summary>
        public int GetSelectAlarmFilterWayId(string machineCode)
        {
            int wayId;
            lock (m_lock)
            {
                // A null machine code is looked up as an empty string, because Dictionary does not
                // accept null keys.
                m_selectedWayId.TryGetValue(machineCode ?? string.Empty, out wayId);
            }
            return wayId;
        }

        public void UpdateSelectAlarmWayId(string machineCode, int filterWayId)
        {
            lock (m_lock)
            {
                m_selectedWayId[machineCode] = filterWayId;
            }
            // Every update rewrites the whole file, outside the lock.
            Save();
        }

        public void UpdateAlarmShowInfo(string machineCode, List<CustomTypeInfo> infoList)
        {
            lock (m_lock)
            {
                // The caller's list is stored by reference, so any later changes to it are saved
                // by the next Save.
                m_showInfo[machineCode] = infoList;
            }
            Save();
        }

        public List<CustomTypeInfo> GetAlarmShowInfoList(string machineCode)
        {
            List<CustomTypeInfo> infoList;
            lock (m_lock)
            {
                m_showInfo.TryGetValue(machineCode ?? string.Empty, out infoList);
            }
            // Returns the stored list itself, or null when the server has none.
            return infoList;
        }

        /// <summary>
        /// The settings of the filter type the alarm falls in under the server's chosen filter way:
        /// its alarm class first, then card results, then the level of its (built-in or custom)
        /// class. With no way chosen every alarm is shown in the default settings; an alarm that
        /// falls in no filter type of the chosen way gives null.
        /// </summary>
        public CustomTypeInfo GetCurrentAlarmFilterWayInfo(string machineCode, UiAlarm alarm)
        {
            int wayId = GetSelectAlarmFilterWayId(machineCode);
            Dictionary<int, FilterWay_Info> ways;
            FilterWay_Info way;
            // When no way is chosen, or the way is unknown to AlarmEventManageCenter, every alarm
            // gets fresh defaults that carry only the machine code.
            if (wayId == 0 || machineCode == null
                || !AlarmEventManageCenter.s_AlarmFilterWayList.TryGetValue(machineCode, out ways) || !ways.TryGetValue(wayId, out way))
            {
                return new CustomTypeInfo { MachineCode = machineCode };
            }
            // A null alarm under a chosen way gives null, like an alarm that falls in no filter
            // type.
            if (alarm == null)
            {
                return null;
            }
            UiFilterType filterType = FindFilterType(machineCode, way, alarm);
            if (filterType == null)
            {
                return null;
            }
            // The key is packed the same way as the XML Id. The uint cast stops a negative id from
            // borrowing into the way bits; for example, way 3 and type 7 give 12884901895.
            long key = ((long)wayId << 32) + (uint)filterType.ID;
            List<CustomTypeInfo> infoList = GetAlarmShowInfoList(machineCode);
            CustomTypeInfo info = infoList == null ? null : infoList.FirstOrDefault(i => i.CustomTypeId == key);
            if (info == null)
            {
                // Defaults built here carry the filter type's name but are not stored.
                info = new CustomTypeInfo { MachineCode = machineCode, FilterWayId = wayId, CustomTypeId = key, CustomTypeName = filterType.StrName };
            }
            return info;
        }

        private static UiFilterType FindFilterType(string machineCode, FilterWay_Info way, UiAlarm alarm)
        {
            List<UiFilterType> filterTypes;
            // Checks run in order, and the first match wins: alarm class, then card result, then
            // level.
            if (way.AlarmClassFilterTypeList != null && way.AlarmClassFilterTypeList.TryGetValue(alarm.AlarmClass, out filterTypes) && filterTypes.Count > 0)
            {
                return filterTypes[0];
            }
            if (alarm.AlarmClass == (int)UiAlarmClassDefs.CashCardResult && way.BrushCardFilterTypeList != null
                && way.BrushCardFilterTypeList.TryGetValue(UiAlarmClassDefs.CashCardResult, out filterTypes) && filterTypes.Count > 0)
            {
                return filterTypes[0];
            }
            UiAlarmClass alarmClass = AlarmDataUtility.Singleton.GetAlarmClass(machineCode, alarm.AlarmClass);
            // A custom class uses the custom levels. A built-in (Inherent) class, or a class
            // AlarmDataUtility does not know, uses the predefined levels.
            Dictionary<int, List<UiFilterType>> byLevel = alarmClass != null && !alarmClass.Inherent ? way.CustomAlarmLevelFilterTypeList : way.PreDefAlarmLevelFilterTypeList;
            if (byLevel != null && byLevel.TryGetValue(alarm.Level, out filterTypes) && filterTypes.Count > 0)
            {
                return filterTypes[0];
            }
            return null;
        }
    }
}
