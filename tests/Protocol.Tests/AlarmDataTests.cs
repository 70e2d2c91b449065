/*
 * Checks the reader of an alarm-list body: a count, then for each alarm a length and a record of
 * UiAlarm.ToBytes bytes. The count says two, but only the first record comes back, because the
 * second length runs past the end of the body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using Xunit;

namespace Protocol.Tests
{
    public class AlarmDataTests
    {
        [Fact]
        public void AlarmListIsReadAndCutShortRecordStopsTheList()
        {
            UiAlarm alarm = new UiAlarm();
            alarm.ID = 900;
            alarm.Level = 3;
            alarm.Desc = "door forced";
            alarm.OccurTime = new DateTime(2024, 5, 6, 7, 8, 9);
            byte[] record = alarm.ToBytes();

            MemoryStream body = new MemoryStream();
            body.WriteObject(2);
            body.WriteObject(record.Length);
            body.WriteObject(record);
            // This length claims 100 bytes more than follow, so the record is cut short. The
            // parser must stop the list here rather than fail, which leaves a single alarm.
            body.WriteObject(record.Length + 100);
            body.WriteObject(record);

            UiMessageBag bag = ProtocolSetup.Manager.ParseBody(new MessageHead() { CommandID = 0x000EF001 }, body.ToArray());
            // MessageData[0] holds the whole alarm list as one object.
            UiAlarm read = Assert.Single(Assert.IsType<List<UiAlarm>>(bag.MessageData[0]));
            Assert.Equal(900UL, read.ID);
            Assert.Equal(3, read.Level);
            Assert.Equal("door forced", read.Desc);
            Assert.Equal(alarm.OccurTime, read.OccurTime);
        }
    }
}
