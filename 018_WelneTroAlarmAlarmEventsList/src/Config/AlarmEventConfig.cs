/*
 * Loads and saves the alarm-monitor settings held in AlarmConfig.xml under the workstation's
 * DeviceMonitor folder, passing the path and the root name "Config" to the inherited Init.
 * ParseRoot and FillRoot override base-class hooks and map the XML root to four settings objects:
 * plain events, alarms, car events and the set of shown list types. One lazily created instance
 * holds these objects. Each object gets its defaults before the file is read, so any value that is
 * missing or unparsable keeps its default. ConfigChanged fires only when a caller invokes
 * RaiseConfigChanged; neither loading nor saving raises it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;

namespace WelneTro.Alarm.AlarmEventsList.Config
{
    /// <summary>
    /// 告警配置类
    /// </summary>
    public class AlarmEventConfig : XmlConfigHelper
    {
        /// <summary>
        /// Backing field for SingleInstance; it stays null until the first read of that property.
        /// </summary>
        private static AlarmEventConfig s_alarmEventConfig;

        /// <summary>
        /// Combined with WorkStationConfigPath and the "DeviceMonitor" folder to form the full file
        /// path.
        /// </summary>
        private string m_fileName = "AlarmConfig.xml";

        /// <summary>
        /// Private, so SingleInstance is the only way to obtain an instance.
        /// </summary>
        private AlarmEventConfig()
        {
            // The settings objects are created before Init so that ParseRoot has objects to write
            // into, and so that defaults remain if the file cannot be read.
            EventCnfg = new EventConfig();
            AlarmCnfg = new AlarmConfig();
            CarEventCnfg = new CarEventConfig();
            ShowListCnfg = new ShowListConfig();
            try
            {
                // When no UI path service is available, no file is read and every setting keeps
                // its default.
                if (Services.UiServices.Path != null)
                {
                    Init(Path.Combine(Services.UiServices.Path.WorkStationConfigPath, "DeviceMonitor",
                        m_fileName), "Config");
                }
            }
            catch (Exception ex)
            {
                // Load errors are reported through TestHelper and swallowed, so construction never
                // throws because of the file. Values parsed before the failure are kept.
                TestHelper.OutputMsg(string.Format("读取实时监控告警配置失败, 原因: {0}", ex.Message), true);
            }
        }

        /// <summary>
        /// Each ReviceConfig element with a numeric Type updates one settings object: Type 0
        /// updates EventCnfg, 1 updates AlarmCnfg and 3 updates CarEventCnfg. Any other number,
        /// including 2, is ignored. If two elements share a Type, the later one overwrites whatever
        /// fields it contains.
        /// </summary>
        protected override void ParseRoot(XElement xRoot)
        {
            if (xRoot != null)
            {
                // Reused first for the Type number and then for each child value. This works
                // because the switch has already chosen its case before the variable is
                // overwritten.
                int tempConfig;
                // Elements without a Type attribute are filtered out here, so reading
                // Attribute("Type").Value below does not hit a null attribute.
                IEnumerable<XElement> xReviceConfigCal = from XElement xReviceConfig in xRoot.Elements("ReviceConfig")
                                                         where xReviceConfig.Attribute("Type") != null
                                                         select xReviceConfig;
                foreach (XElement xReviceConfig in xReviceConfigCal)
                {
                    if (int.TryParse(xReviceConfig.Attribute("Type").Value, out tempConfig))
                    {
                        switch (tempConfig)
                        {
                            case 0:
                                {
                                    XElement xIsReceive = xReviceConfig.Element("IsReceive");
                                    if (xIsReceive != null)
                                    {
                                        // IsReceive accepts a number or text. Any positive number
                                        // means true, so "1" gives true while "0" and "-1" give
                                        // false. Text must equal "True" exactly, which is the form
                                        // FillRoot writes, so "true" gives false.
                                        if (int.TryParse(xIsReceive.Value, out tempConfig))
                                        {
                                            EventCnfg.IsReceiveEvent = tempConfig > 0;
                                        }
                                        else
                                        {
                                            EventCnfg.IsReceiveEvent = (xIsReceive.Value == "True");
                                        }
                                    }
                                    XElement xMaxReviceCount = xReviceConfig.Element("MaxReviceCount");
                                    if (xMaxReviceCount != null)
                                    {
                                        // A non-numeric count is skipped and the default of 3000
                                        // stays.
                                        if (int.TryParse(xMaxReviceCount.Value, out tempConfig))
                                        {
                                            EventCnfg.MaxEventCount = tempConfig;
                                        }
                                    }
                                    break;
                                }
                            case 1:
                                {
                                    XElement xIsReceive = xReviceConfig.Element("IsReceive");
                                    if (xIsReceive != null)
                                    {
                                        if (int.TryParse(xIsReceive.Value, out tempConfig))
                                        {
                                            AlarmCnfg.IsReceiveAlarm = tempConfig > 0;
                                        }
                                        else
                                        {
                                            AlarmCnfg.IsReceiveAlarm = (xIsReceive.Value == "True");
                                        }
                                    }
                                    // Alarms read the same two elements as events, plus two more
                                    // limits below.
                                    XElement xMaxReviceCount = xReviceConfig.Element("MaxReviceCount");
                                    if (xMaxReviceCount != null)
                                    {
                                        if (int.TryParse(xMaxReviceCount.Value, out tempConfig))
                                        {
                                            AlarmCnfg.MaxAlarmCount = tempConfig;
                                        }
                                    }
                                    XElement xMaxDoneAlarmCount = xReviceConfig.Element("MaxDoneAlarmCount");
                                    if (xMaxDoneAlarmCount != null)
                                    {
                                        if (int.TryParse(xMaxDoneAlarmCount.Value, out tempConfig))
                                        {
                                            AlarmCnfg.MaxDoneAlarmCount = tempConfig;
                                        }
                                    }
                                    // The XML element MaxHistoryConfig feeds MaxHistoryCount;
                                    // FillRoot writes back under the same element name.
                                    XElement xMaxHistory = xReviceConfig.Element("MaxHistoryConfig");
                                    if (xMaxHistory != null)
                                    {
                                        if (int.TryParse(xMaxHistory.Value, out tempConfig))
                                        {
                                            AlarmCnfg.MaxHistoryCount = tempConfig;
                                        }
                                    }
                                    break;
                                }
                            // Car events read the same two elements as Type 0 but write into
                            // CarEventCnfg.
                            case 3:
                                {
                                    XElement xIsReceive = xReviceConfig.Element("IsReceive");
                                    if (xIsReceive != null)
                                    {
                                        if (int.TryParse(xIsReceive.Value, out tempConfig))
                                        {
                                            CarEventCnfg.IsReceiveEvent = tempConfig > 0;
                                        }
                                        else
                                        {
                                            CarEventCnfg.IsReceiveEvent = (xIsReceive.Value == "True");
                                        }
                                    }
                                    XElement xMaxReviceCount = xReviceConfig.Element("MaxReviceCount");
                                    if (xMaxReviceCount != null)
                                    {
                                        if (int.TryParse(xMaxReviceCount.Value, out tempConfig))
                                        {
                                            CarEventCnfg.MaxEventCount = tempConfig;
                                        }
                                    }
                                    break;
                                }
                        }
                    }
                }
                IEnumerable<XElement> xShowListConfig = xRoot.Elements("ShowListConfigs");
                // Continues only when at least one ShowListConfigs element exists.
                // Elements("ShowList") below then gathers the ShowList children of all of them
                // together.
                if (xShowListConfig != null && xShowListConfig.Count() > 0)
                {
                    IEnumerable<XElement> xShowContent = xShowListConfig.Elements("ShowList");
                    // The default set is cleared only when at least one ShowList entry exists. An
                    // empty ShowListConfigs therefore keeps the defaults {0,1,3,4,5,6}.
                    if (xShowContent != null && xShowContent.Count() > 0)
                    {
                        //清空默认值
                        ShowListCnfg.ShowList.Clear();
                        foreach (XElement xe in xShowContent)
                        {
                            // Entries whose Value is not an integer are skipped.
                            if (int.TryParse(xe.Attribute("Value").Value, out tempConfig))
                            {
                                ShowListCnfg.ShowList.Add(tempConfig);
                            }
                        }
                        // Types 0, 1 and 3 are always added back, whatever the file lists, and the
                        // HashSet drops duplicates. For example, a file listing 4 and 5 yields
                        // {4,5,0,1,3}.
                        ShowListCnfg.ShowList.Add(0);
                        ShowListCnfg.ShowList.Add(1);
                        ShowListCnfg.ShowList.Add(3);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the root from scratch. RemoveAll drops every child and attribute, then one
        /// ReviceConfig is written per non-null settings object, followed by the ShowListConfigs
        /// block. Booleans are written as "True"/"False" so that ParseRoot's text branch reads them
        /// back unchanged.
        /// </summary>
        protected override void FillRoot(XElement xRoot)
        {
            if (xRoot != null)
            {
                xRoot.RemoveAll();
                if (EventCnfg != null)
                {
                    XElement xReviceConfig = new XElement("ReviceConfig");
                    // These Type numbers must match the cases in ParseRoot, or the saved values
                    // would be ignored on the next load.
                    xReviceConfig.SetAttributeValue("Type", 0);
                    xRoot.Add(xReviceConfig);
                    xReviceConfig.SetElementValue("IsReceive", EventCnfg.IsReceiveEvent ? "True" : "False");
                    xReviceConfig.SetElementValue("MaxReviceCount", EventCnfg.MaxEventCount);
                }
                if (AlarmCnfg != null)
                {
                    XElement xReviceConfig = new XElement("ReviceConfig");
                    xReviceConfig.SetAttributeValue("Type", 1);
                    xRoot.Add(xReviceConfig);
                    xReviceConfig.SetElementValue("IsReceive", AlarmCnfg.IsReceiveAlarm ? "True" : "False");
                    xReviceConfig.SetElementValue("MaxReviceCount", AlarmCnfg.MaxAlarmCount);
                    xReviceConfig.SetElementValue("MaxDoneAlarmCount", AlarmCnfg.MaxDoneAlarmCount);
                    xReviceConfig.SetElementValue("MaxHistoryConfig", AlarmCnfg.MaxHistoryCount);
                }
                if (CarEventCnfg != null)
                {
                    XElement xReviceConfig = new XElement("ReviceConfig");
                    xReviceConfig.SetAttributeValue("Type", 3);
                    xRoot.Add(xReviceConfig);
                    xReviceConfig.SetElementValue("IsReceive", CarEventCnfg.IsReceiveEvent ? "True" : "False");
                    xReviceConfig.SetElementValue("MaxReviceCount", CarEventCnfg.MaxEventCount);
                }
                if (ShowListCnfg != null)
                {
                    XElement xShowListConfig = new XElement("ShowListConfigs");
                    xRoot.Add(xShowListConfig);

                    // Writes every value in the set, including the forced 0, 1 and 3. The order
                    // follows the HashSet's enumeration.
                    foreach (int item in ShowListCnfg.ShowList)
                    {
                        XElement xContent = new XElement("ShowList");
                        xContent.SetAttributeValue("Value", item);
                        xShowListConfig.Add(xContent);
                    }
                }
            }
        }

        /// <summary>
        /// Assigned once in the constructor and never set to null in this class.
        /// </summary>
        public EventConfig EventCnfg { get; private set; }

        public CarEventConfig CarEventCnfg { get; private set; }

        public AlarmConfig AlarmCnfg { get; private set; }

        public ShowListConfig ShowListCnfg { get; private set; }

        /// <summary>
        /// Created on the first read, and the configuration file is loaded at that moment. Later
        /// reads return the same object.
        /// </summary>
        public static AlarmEventConfig SingleInstance
        {
            get
            {
                if (s_alarmEventConfig == null)
                {
                    s_alarmEventConfig = new AlarmEventConfig();
                }
                return s_alarmEventConfig;
            }
        }

        /// <summary>
        /// 配置枚举
        /// </summary>
        [Flags]
        public enum ConfigType
        {
            /// <summary>
            /// Flags values are distinct powers of two, so they can be combined; for example, Alarm
            /// | CarEvent is 6.
            /// </summary>
            Event = 0x1,
            /// <summary>
            /// An alias with the same value as Event (1), not a separate flag.
            /// </summary>
            NormalEvent = Event,
            Alarm = 0x2,
            CarEvent = 0x4
        }

        /// <summary>
        /// 配置事件参数
        /// </summary>
        public class ConfigChangedEventArgs : EventArgs
        {
            /// <summary>
            /// May carry several combined flags, telling handlers which settings groups changed.
            /// </summary>
            public ConfigType ConfigType { get; set; }

            public ConfigChangedEventArgs(ConfigType configType)
            {
                this.ConfigType = configType;
            }
        }

        public event EventHandler<ConfigChangedEventArgs> ConfigChanged;

        /// <summary>
        /// Public trigger for the event; callers are expected to invoke it after changing settings,
        /// since this class never does so itself.
        /// </summary>
        public void RaiseConfigChanged(ConfigChangedEventArgs e)
        {
            OnConfigChanged(e);
        }

        private void OnConfigChanged(ConfigChangedEventArgs e)
        {
            // Skips the call when no handler is subscribed.
            if (ConfigChanged != null)
            {
                ConfigChanged(this, e);
            }
        }



        /// <summary>
        /// 事件配置类型
        /// </summary>
        public class EventConfig
        {
            public EventConfig()
            {
                //默认设置
                IsReceiveEvent = true;
                // Default applied when the file lacks a MaxReviceCount for this type.
                MaxEventCount = 3000;
            }
            public bool IsReceiveEvent { get; set; }
            public int MaxEventCount { get; set; }
        }

        /// <summary>
        /// Inherits the same fields and defaults as EventConfig; it is filled from ReviceConfig
        /// Type 3 rather than Type 0.
        /// </summary>
        public class CarEventConfig : EventConfig
        {
            public CarEventConfig()
            {

            }
        }

        /// <summary>
        /// 警报类型
        /// </summary>
        public class AlarmConfig
        {
            public AlarmConfig()
            {
                //默认设置
                IsReceiveAlarm = true;
                MaxAlarmCount = 3000;
                MaxDoneAlarmCount = 3000;
                // The history limit defaults lower than the other alarm limits, which default to
                // 3000.
                MaxHistoryCount = 500;
            }
            public bool IsReceiveAlarm { get; set; }
            public int MaxAlarmCount { get; set; }

            public int MaxDoneAlarmCount { get; set; }

            public int MaxHistoryCount { get; set; }

        }

        /// <summary>
        /// 显示列表
        /// </summary>
        public class ShowListConfig
        {
            public ShowListConfig()
            {
                // Default shown types; ParseRoot replaces this set only when the file contains
                // ShowList entries.
                ShowList = new HashSet<int>() { 0, 1, 3, 4, 5, 6 };
            }
            public HashSet<int> ShowList { get; set; }
        }
    }
}
