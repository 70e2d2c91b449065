/*
 * Decoders for a few 0x000E and 0x000F command IDs, some trivial and some nested. One class keeps
 * only the head. One reads a fixed ulong, int, int sequence. One builds a three-level map from
 * event index to sub-index to a set of DateTime. One splits a body into length-prefixed alarm
 * records, passes each record to UiAlarm.LoadData, and writes alarms back with UiAlarm.ToBytes
 * under the same count and length prefixes.
 */
using System;
using System.Collections.Generic;
using WelneTro.MessageCommonStruct;
using System.IO;
using WelneTro.UiMessage;
using WelneTro.UiObject;

namespace WelneTro.UiMessageSerializer000E_000F
{
    /// <summary>
    /// Both branches return the same head-only bag, and ToBytes writes nothing whatever the error
    /// code.
    /// </summary>
    public class MessageBagSerializer0x000F0005 : Serializer
    {
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);
            if (!ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {
                return bag;

            }
            else
            {
                return bag;
            }
        }

        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 0x000F0005 }; }
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            if (!ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode))
            {
            }

        }
    }

    public class MessageBagSerializer0x000F0004 : Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 0x000F0004 }; }
        }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);

            int bodyoffset = 0;

            // Values land at MessageData indices 0 to 2 as ulong, int, int, in the order they are
            // read.
            bag.MessageData.Add(ParseUtility.ReadUInt64(bodyBytes, ref bodyoffset));

            bag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref bodyoffset));

            bag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref bodyoffset));

            return bag;
        }
    }

    public class MessageBagSerializer0x000EF100 : Serializer
    {
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);

            // The outer key is the event index and the inner key is the sub-index; each value is a
            // set of DateTime, so duplicate times collapse.
            Dictionary<int, Dictionary<int, HashSet<DateTime>>> SubIndexTimes =
                new Dictionary<int, Dictionary<int, HashSet<DateTime>>>();

            int count = -1;
            int bodyOffset = 0;

            // Read order is count, nodeId, then the group count.
            count = ParseUtility.ReadInt32(bodyBytes, ref bodyOffset);

            UiObjectIdentity nodeId = ParseUtility.ReadUiObjectIdentity(bodyBytes, ref bodyOffset);

            int eventSubIndexTimesCount = ParseUtility.ReadInt32(bodyBytes, ref bodyOffset);
            // A zero or negative group count leaves the map empty.
            if (eventSubIndexTimesCount > 0)
            {
                Dictionary<int, HashSet<DateTime>> subIndexTime;
                HashSet<DateTime> times;

                int eventsIndex;
                int subIndex;
                for (int i = 0; i < eventSubIndexTimesCount; i++)
                {
                    eventsIndex = ParseUtility.ReadInt32(bodyBytes, ref bodyOffset);

                    if (!SubIndexTimes.TryGetValue(eventsIndex, out subIndexTime))
                    {
                        subIndexTime = new Dictionary<int, HashSet<DateTime>>();
                        SubIndexTimes.Add(eventsIndex, subIndexTime);
                    }

                    // Despite its name, timesCount here counts sub-index entries, and eventsCount
                    // below counts the DateTime values.
                    int timesCount = ParseUtility.ReadInt32(bodyBytes, ref bodyOffset);
                    for (int j = 0; j < timesCount; j++)
                    {
                        subIndex = ParseUtility.ReadInt32(bodyBytes, ref bodyOffset);

                        if (!subIndexTime.TryGetValue(subIndex, out times))
                        {
                            times = new HashSet<DateTime>();
                            subIndexTime.Add(subIndex, times);
                        }

                        int eventsCount = ParseUtility.ReadInt32(bodyBytes, ref bodyOffset);
                        for (int k = 0; k < eventsCount; k++)
                        {
                            DateTime eventTime = ParseUtility.ReadDateTime(bodyBytes, ref bodyOffset);
                            // HashSet.Add ignores a time that is already present, and the offset
                            // still moves past it.
                            times.Add(eventTime);
                        }
                    }
                }
            }

            bag.MessageData.Add(count);
            bag.MessageData.Add(nodeId);
            // The raw group count is stored, which can differ from the map size: two groups that
            // both use index 5 store 2 while SubIndexTimes.Count is 1.
            bag.MessageData.Add(eventSubIndexTimesCount);
            bag.MessageData.Add(SubIndexTimes);

            return bag;
        }

        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 0x000EF100 }; }
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
        }

    }


    public class MessageBagSerializer0x000EF001 : Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 0x000EF001 }; }
        }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);

            List<UiAlarm> alarms = new List<UiAlarm>();
            
            int offset = 0;

            // Each of the alarmCount records is an Int32 byte length followed by that many bytes.
            int alarmCount = ParseUtility.ReadInt32(bodyBytes, ref offset);

            for (int i = 0; i < alarmCount; i++)
            {
				int alarmBytesLen = ParseUtility.ReadInt32(bodyBytes, ref offset);

				// A negative length or one beyond the remaining bytes ends the loop and keeps the
				// alarms parsed so far; length 10 at offset 20 in a 25-byte body breaks.
				if (alarmBytesLen < 0 || alarmBytesLen > bodyBytes.Length - offset)
				{
					break;
				}

				byte[] alarmBytes = new byte[alarmBytesLen];
				
				// Each record is copied into its own array so that LoadData sees only that alarm's
				// bytes.
				Array.Copy (bodyBytes, offset, alarmBytes, 0, alarmBytesLen);
				
                UiAlarm alarm = new UiAlarm();
                // A record that LoadData rejects is dropped, but the offset still moves past it
                // below, so later records stay aligned.
                if (alarm.LoadData(alarmBytes))
                {
                    alarms.Add(alarm);
                }

				offset += alarmBytesLen;
				alarmBytes = null;
            }

            bag.MessageData.Add(alarms);

            return bag;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // Writes alarms.Count and then, for each alarm, its byte length followed by the bytes,
            // matching the prefixes ParseBody reads.
            List<UiAlarm> alarms = (List<UiAlarm>)bag.MessageData[0];
            ParseUtility.WriteObject(stream, alarms.Count);
            foreach (UiAlarm alarm in alarms)
            {
                byte[] alarmBytes = alarm.ToBytes();
                ParseUtility.WriteObject(stream, alarmBytes.Length);
                ParseUtility.WriteObject(stream, alarmBytes);
            }
        }
    }
}
