using System;
using System.IO;
using WelneTro.Alarm.AlarmEventsList.Config;
using WelneTro.Services;
using Xunit;

namespace Reports.Tests
{
    [Collection("AlarmEventConfig")]
    public class AlarmEventConfigTests
    {
        [Fact]
        public void ReceiveSettingsAreSavedAndReadBack()
        {
            PathService path = UiServices.Path;
            Directory.CreateDirectory(path.ConfigPath);
            File.WriteAllText(Path.Combine(path.ConfigPath, "WorkStationConfig.xml"),
                "<Root><WS1><configFolder folder=\"Desk1\" Title=\"Desk one\" Description=\"\" /></WS1></Root>");
            PathService.WorkStationId = "WS1";
            Directory.CreateDirectory(Path.Combine(path.WorkStationConfigPath, "DeviceMonitor"));

            AlarmEventConfig config = AlarmEventConfig.SingleInstance;
            config.AlarmCnfg.IsReceiveAlarm = false;
            config.AlarmCnfg.MaxAlarmCount = 123;
            config.AlarmCnfg.MaxDoneAlarmCount = 45;
            config.AlarmCnfg.MaxHistoryCount = 67;
            config.EventCnfg.IsReceiveEvent = true;
            config.EventCnfg.MaxEventCount = 89;
            config.CarEventCnfg.MaxEventCount = 10;
            config.ShowListCnfg.ShowList.Add(7);
            config.SaveConfig();

            // The next start reads the file anew.
            AlarmEventConfig read = (AlarmEventConfig)Activator.CreateInstance(typeof(AlarmEventConfig), true);
            Assert.False(read.AlarmCnfg.IsReceiveAlarm);
            Assert.Equal(123, read.AlarmCnfg.MaxAlarmCount);
            Assert.Equal(45, read.AlarmCnfg.MaxDoneAlarmCount);
            Assert.Equal(67, read.AlarmCnfg.MaxHistoryCount);
            Assert.True(read.EventCnfg.IsReceiveEvent);
            Assert.Equal(89, read.EventCnfg.MaxEventCount);
            Assert.Equal(10, read.CarEventCnfg.MaxEventCount);
            Assert.Contains(7, read.ShowListCnfg.ShowList);
        }

        /// <summary>
        /// The alarm list's columns and dialogs look their texts up by key: the zh-CN dictionary
        /// shipped with 018 is found next to the program. (In this class, not beside it: the test
        /// above builds UiServices.Path, whose folder ends in a backslash that only Windows reads.)
        /// </summary>
        [Fact]
        public void AlarmListKeysReadChineseFromItsShippedDictionary()
        {
            new WelneTro.Utility.MultiLanguage.PathService(AppContext.BaseDirectory);
            Assert.Equal("报警源", WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("AlarmLevelDetailGridView.AlarmSource"));
        }
    }
}
