/*
 * Exercises the two alarm combiners by feeding them records built by Record, then checking counts,
 * membership and confirm and clear flags as alarms are updated, removed and cleared per top-level
 * server. The group combiner is expected to key groups on top-level server, alarm source and alarm
 * class. The record combiner keeps one entry per top-level server and alarm ID. In both tests,
 * removing or clearing alarms of server 1 leaves the same alarm source or ID on server 2 in place.
 */
using WelneTro.Alarm.AlarmEventsList.Utility;
using WelneTro.UiObject;
using Xunit;

namespace Reports.Tests
{
    public class AlarmRecordCombinerTests
    {
        /// <summary>
        /// Every alarm built here has ServerNO 1, so the middle argument of RemoveAlarmRecord and
        /// ContainsAlarmRecord below is always 1; status defaults to 0.
        /// </summary>
        private static AlarmRecord Record(int topLevelServerID, ulong id, int sourceClass, int source, int alarmClass, int status = 0)
        {
            UiAlarm alarm = new UiAlarm { ID = id, ServerNO = new UiServerNO(1), AlarmSourceClass = sourceClass, AlarmSource = source, AlarmClass = alarmClass, Status = status };
            return new AlarmRecord { TopLevelServerID = topLevelServerID, Alarm = alarm };
        }

        [Fact]
        public void GroupCombinerGroupsByServerDeviceAndAlarmClassAndFollowsConfirmAndClear()
        {
            AlarmRecordGroupCombiner combiner;
            // The factory's bool result is asserted so the test stops here if no combiner is
            // produced.
            Assert.True(AlarmRecordGroupCombiner.TryGetNewAlarmRecordGroupCombiner(AlarmRecordGroupCondition.DeviceIDAndAlarmClass, out combiner));

            combiner.AddOrUpdateAlarmRecord(Record(1, 1, 10, 5, 100));
            combiner.AddOrUpdateAlarmRecord(Record(1, 2, 10, 5, 100));
            combiner.AddOrUpdateAlarmRecord(Record(1, 3, 10, 5, 200));
            combiner.AddOrUpdateAlarmRecord(Record(1, 4, 10, 6, 100));
            combiner.AddOrUpdateAlarmRecord(Record(2, 5, 10, 5, 100));

            // Five records give four groups: alarms 1 and 2 share server 1, source 5 and class
            // 100; alarm 3 differs by class, alarm 4 by source and alarm 5 by server.
            Assert.Equal(4, combiner.AlarmRecordGroupCollection.Count);
            // The asserts expect the group holding alarms 1 and 2 at index 3, with ID 2 as its
            // latest record.
            AlarmRecordGroup group = combiner.AlarmRecordGroupCollection[3];
            Assert.Equal(2, group.AlarmRecordCount);
            Assert.Equal(2UL, group.LatestAlarmRecord.ID);

            // Confirming sends the alarm again with the confirmed status; it replaces the record in its group.
            combiner.AddOrUpdateAlarmRecord(Record(1, 2, 10, 5, 100, UiAlarm.StatusConfirmed));
            Assert.Equal(4, combiner.AlarmRecordGroupCollection.Count);
            // The same group object is still checked, so the confirmed update landed inside the
            // existing group rather than in a new one.
            Assert.Equal(2, group.AlarmRecordCount);
            Assert.True(group.LatestAlarmRecord.IsConfirmed);

            // Ending both alarms of the group removes the group; the other server's same device and class stay.
            combiner.RemoveAlarmRecord(1, 1, 1);
            combiner.RemoveAlarmRecord(1, 1, 2);
            Assert.Equal(3, combiner.AlarmRecordGroupCollection.Count);
            Assert.DoesNotContain(group, combiner.AlarmRecordGroupCollection);
            Assert.False(combiner.ContainsAlarmRecord(1, 1, 2));
            // Alarm 5 on server 2 has the same source and class as the removed group but is still
            // found.
            Assert.True(combiner.ContainsAlarmRecord(2, 1, 5));

            // Clearing every group of server 1 leaves only the server 2 group, so alarm 3 is gone
            // too.
            combiner.ClearAlarmRecordGroup(1);
            Assert.Single(combiner.AlarmRecordGroupCollection);
            Assert.False(combiner.ContainsAlarmRecord(1, 1, 3));
        }

        [Fact]
        public void RecordCombinerKeepsOneRecordPerAlarmAndFollowsConfirmAndClear()
        {
            AlarmRecordCombiner combiner = new AlarmRecordCombiner();
            AlarmRecord first = Record(1, 1, 10, 5, 100);
            combiner.AddOrUpdateAlarmRecord(first);
            combiner.AddOrUpdateAlarmRecord(Record(1, 2, 10, 5, 100));
            // Alarm ID 1 on server 2 is a separate entry, which makes three records.
            combiner.AddOrUpdateAlarmRecord(Record(2, 1, 10, 5, 100));
            Assert.Equal(3, combiner.AlarmRecordCollection.Count);

            // Sending alarm 1 again with both flags keeps three records, and the flags show up on
            // the instance first itself.
            combiner.AddOrUpdateAlarmRecord(Record(1, 1, 10, 5, 100, UiAlarm.StatusConfirmed | UiAlarm.StatusCleared));
            Assert.Equal(3, combiner.AlarmRecordCollection.Count);
            Assert.True(first.IsConfirmed);
            Assert.True(first.IsEnded);

            combiner.RemoveAlarmRecord(1, 1, 1);
            Assert.DoesNotContain(first, combiner.AlarmRecordCollection);
            // Removing alarm 1 of server 1 leaves alarm 1 of server 2.
            Assert.True(combiner.ContainsAlarmRecord(2, 1, 1));

            // Clearing server 1 also removes its remaining alarm 2.
            combiner.ClearAlarmRecord(1);
            Assert.Single(combiner.AlarmRecordCollection);
            Assert.True(combiner.ContainsAlarmRecord(2, 1, 1));
        }
    }
}
