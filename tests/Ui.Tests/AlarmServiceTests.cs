/*
 * Exercises the shared AlarmService.AlarmManager, adding and removing alarms per server id and
 * checking the counts and levels it keeps by device, area, class and confirmation status, and its
 * trimming when a cap is passed. Because the manager is shared, each test uses its own server ids
 * and removes what it adds, and ImportantAlarmCount is compared against its value at the start.
 */
using WelneTro.Services;
using WelneTro.UiObject;
using Xunit;

namespace Ui.Tests
{
    public class AlarmServiceTests
    {
        /// <summary>
        /// Every alarm built here has class 4 and area 9; only id, level, source device and status
        /// vary.
        /// </summary>
        private static UiAlarm Alarm(ulong id, int level, int device, int status = 0)
        {
            return new UiAlarm { ID = id, Level = level, AlarmSource = device, AlarmClass = 4, AreaID = 9, Status = status };
        }

        [Fact]
        public void CountsFollowAlarmsByLevelAndDeviceAsTheyComeAndGo()
        {
            AlarmService alarms = AlarmService.AlarmManager;
            const int server = 501;
            int important = alarms.ImportantAlarmCount;

            alarms.AddAlarm(server, Alarm(1, 2, 70));
            alarms.AddAlarm(server, Alarm(2, 2, 70));
            alarms.AddAlarm(server, Alarm(3, 3, 71));
            alarms.AddAlarm(server, Alarm(3, 3, 71));   // the same alarm again counts once in the totals

            // Three distinct alarms are held, yet the important count rises by 2: the two level-2
            // alarms, not the level-3 one.
            Assert.Equal(important + 2, alarms.ImportantAlarmCount);
            Assert.Equal(2, alarms.GetAlarmLevelCount(server, 70, 2));
            Assert.Equal(0, alarms.GetAlarmLevelCount(server, 70, 3));
            Assert.Equal(3, alarms.GetMaxAlarmLevel(71, server));
            Assert.Equal(2, alarms.GetAlarmsByDeviceId(70, server).Count);
            // All three alarms share area 9, so the area total counts alarm 3 once despite its
            // second add.
            Assert.Equal(3, alarms.GetAlarmTotalCountByArea(server, 9));

            alarms.RemoveAlarm(server, 1);
            alarms.RemoveAlarm(server, 3);

            Assert.Equal(important + 1, alarms.ImportantAlarmCount);
            Assert.Equal(1, alarms.GetAlarmLevelCount(server, 70, 2));
            // With alarm 3 gone device 71 has no alarms, and the maximum level reads -1.
            Assert.Equal(-1, alarms.GetMaxAlarmLevel(71, server));
            Assert.False(alarms.Contains(server, 3));
            Assert.True(alarms.Contains(server, 2));
        }

        [Fact]
        public void TotalCountOfAClassIsTheNumberOfItsAlarms()
        {
            AlarmService alarms = AlarmService.AlarmManager;
            alarms.AddAlarm(701, Alarm(20, 1, 90));
            alarms.AddAlarm(701, Alarm(21, 1, 91));

            Assert.Equal(2, alarms.GetAlarmTotalCountByClass(701, 4));
            alarms.RemoveAllAlarm(701);
        }

        [Fact]
        public void RemovingAConfirmedAlarmLeavesTheDevicesUnconfirmedOne()
        {
            AlarmService alarms = AlarmService.AlarmManager;
            alarms.AddAlarm(702, Alarm(30, 2, 92));
            alarms.AddAlarm(702, Alarm(31, 2, 92, UiAlarm.StatusConfirmed));
            alarms.RemoveAlarm(702, 31);

            // Alarm 30 is still unconfirmed at level 2, so removing the confirmed alarm 31 must
            // not clear the device's unconfirmed level.
            Assert.Equal(2, alarms.GetMaxUnConfirmedAlarmLevel(92, 702));
            alarms.RemoveAllAlarm(702);
        }

        [Fact]
        public void AlarmRefreshedAsConfirmedAndRemovedLeavesNoUnconfirmedLevel()
        {
            AlarmService alarms = AlarmService.AlarmManager;
            alarms.AddAlarm(703, Alarm(40, 2, 93));
            alarms.RefreshAlarmStatus(703, Alarm(40, 2, 93, UiAlarm.StatusConfirmed));
            alarms.RemoveAlarm(703, 40);

            Assert.Equal(-1, alarms.GetMaxUnConfirmedAlarmLevel(703));
        }

        [Theory]
        [InlineData(1)]
        [InlineData(0)]
        public void CapOverAllServersTrimsNoMoreThanTheServerHolds(int level)
        {
            AlarmService alarms = AlarmService.AlarmManager;
            int maxAlarms = alarms.MaxAlarmCount, maxEvents = alarms.MaxEventCount;
            alarms.AddAlarm(601, Alarm(10, level, 80));
            alarms.AddAlarm(601, Alarm(11, level, 80));
            // Each cap is set one below what is held now: a level above 0 caps alarms, the total
            // minus normal events, and level 0 caps normal events.
            if (level > 0)
                alarms.MaxAlarmCount = alarms.TotalAlarmCount - alarms.NormalEventCount - 1;
            else
                alarms.MaxEventCount = alarms.NormalEventCount - 1;

            alarms.AddAlarm(602, Alarm(12, level, 81));   // 2 over the cap, server 602 holds 1
            // The caps are restored at once, as every test shares the manager.
            alarms.MaxAlarmCount = maxAlarms;
            alarms.MaxEventCount = maxEvents;

            // Trimming takes only the one alarm server 602 holds, so server 601's alarms stay.
            Assert.False(alarms.Contains(602, 12));
            Assert.True(alarms.Contains(601, 10));
            alarms.RemoveAlarm(601, 10);
            alarms.RemoveAlarm(601, 11);
        }
    }
}
