/*
 * Serializers for command IDs in the 0x000E range move a UiMessageBag's positional MessageData
 * list to and from binary form through ParseUtility. Each class returns its own ID from
 * SerializeCommandIDs. ToBytes casts MessageData entries by index and writes them in a fixed
 * order. ParseBody, where it reads anything, walks the body with a single offset that each
 * ParseUtility read advances. Several methods check head.ErrorCode first and skip the body unless
 * the code counts as success. Nested collections are written as a count followed by each key and
 * its own count-prefixed contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelneTro.MessageCommonStruct;
using System.IO;
using WelneTro.UiMessage;

namespace WelneTro.UiMessageSerializer000E_000F
{
    /// <summary>
    /// On success the body is two Int32 values and then three strings; ToBytes writes the same five
    /// values in the order ParseBody reads them.
    /// </summary>
    public class MessageBagSerializer0x000E0005 : Serializer
    {
        /// <summary>
        /// When ResultCodeEnumJudgeHelper rejects head.ErrorCode, the body is not read at all and
        /// the bag comes back with nothing added to MessageData.
        /// </summary>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag;

            // bodyoffset is passed by ref, so each read starts where the previous one stopped;
            // changing the order of the reads changes the wire layout.
            int bodyoffset = 0;

            bag = new UiMessageBag(head);

            if (ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {
                int count = ParseUtility.ReadInt32(bodyBytes, ref bodyoffset);

                int typeCount = ParseUtility.ReadInt32(bodyBytes, ref bodyoffset);

                string selDescription = ParseUtility.ReadString(bodyBytes, ref bodyoffset);

                string actualA = ParseUtility.ReadString(bodyBytes, ref bodyoffset);

                string actualB = ParseUtility.ReadString(bodyBytes, ref bodyoffset);

                // The indices fixed here are count at 0, typeCount at 1 and the three strings at 2
                // to 4; ToBytes reads back by these same indices.
                bag.MessageData.Add(count);

                bag.MessageData.Add(typeCount);

                bag.MessageData.Add(selDescription);

                bag.MessageData.Add(actualA);

                bag.MessageData.Add(actualB);
            }

            return bag;
        }

        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 0x000E0005 }; }
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            UiMessageBag requestbagInfo = bag;
            // Unboxing needs the exact boxed type; a boxed long at index 0, for example, makes the
            // (int) cast throw InvalidCastException.
            if (ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode))
            {
                int count = (int)requestbagInfo.MessageData[0];
                int typeCount = (int)requestbagInfo.MessageData[1];
                string selDescription = (string)requestbagInfo.MessageData[2];
                string actualA = (string)requestbagInfo.MessageData[3];

                string actualB = (string)requestbagInfo.MessageData[4];

                ParseUtility.WriteObject(stream, count);
                ParseUtility.WriteObject(stream, typeCount);
                ParseUtility.WriteObject(stream, selDescription);
                ParseUtility.WriteObject(stream, actualA);
                ParseUtility.WriteObject(stream, actualB);
            }
        }
    }

    /// <summary>
    /// Expects MessageData to hold a ulong, two ints and a string at indices 0 to 3, and writes
    /// them in that order.
    /// </summary>
    public class MessageBagSerializer0x000E0004 : Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 0x000E0004 }; }
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // A null bag or fewer than four entries writes nothing; with Count 3 the method
            // returns and the stream is left untouched.
            if (bag == null || bag.MessageData.Count <= 3)
                return;
            ParseUtility.WriteObject(stream, ((ulong)bag.MessageData[0]));
            ParseUtility.WriteObject(stream, ((int)bag.MessageData[1]));
            ParseUtility.WriteObject(stream, ((int)bag.MessageData[2]));
            ParseUtility.WriteObject(stream, ((string)bag.MessageData[3]));
        }
    }

    /// <summary>
    /// ParseBody yields null, so this ID is only ever written: two doubles and then an int from
    /// indices 0 to 2.
    /// </summary>
    internal class MessageBagSerializer0x000E0003 : Serializer
    {
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            return null;
        }
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 0x000E0003 }; }
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // At least three entries are needed, because indices 0 to 2 are read below.
            if (bag == null || bag.MessageData.Count <= 2) return;

            UiMessageBag requestbagInfo = bag;
            ParseUtility.WriteObject(stream, (double)requestbagInfo.MessageData[0]);
            ParseUtility.WriteObject(stream, (double)requestbagInfo.MessageData[1]);
            ParseUtility.WriteObject(stream, (int)requestbagInfo.MessageData[2]);
        }
    }

    /// <summary>
    /// ParseBody keeps only the head; ToBytes writes a node identity and then a map of integer keys
    /// to sets of DateTime.
    /// </summary>
    public class MessageBagSerializer0x000E0101 : Serializer
    {
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            return new UiMessageBag(head);
        }

        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 0x000E0101 }; }
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // Nothing is written unless the head's error code is judged a success.
            if (!ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode))
                return;

            UiMessageBag requestbagInfo = bag;

            UiObjectIdentity nodeId = (UiObjectIdentity)requestbagInfo.MessageData[0];
            ParseUtility.WriteObject(stream, nodeId);

            // Layout: nodeId, the key count, then for each key the key, its time count and each
            // DateTime; {3:{t1,t2}} becomes nodeId, 1, 3, 2, t1, t2.
            Dictionary<int, HashSet<DateTime>> SubIndexTimes = (Dictionary<int, HashSet<DateTime>>)requestbagInfo.MessageData[1];

            int subIndexTimesCount = SubIndexTimes.Count;
            ParseUtility.WriteObject(stream, subIndexTimesCount);
            if (subIndexTimesCount > 0)
            {
                // .NET does not guarantee the enumeration order of Dictionary and HashSet, so keys
                // and times reach the stream in whatever order enumeration yields.
                foreach (var pair in SubIndexTimes)
                {
                    ParseUtility.WriteObject(stream, pair.Key);

                    HashSet<DateTime> times = pair.Value;
                    int timesCount = times.Count;

                    ParseUtility.WriteObject(stream, timesCount);

                    if (timesCount > 0)
                    {
                        foreach (var time in times)
                        {
                            ParseUtility.WriteObject(stream, time);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// ParseBody yields null; ToBytes writes a ulong and then three strings, the same layout used
    /// for 0x000E0001.
    /// </summary>
    internal class MessageBagSerializer0x000E0002 : Serializer
    {
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            return null;
        }
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 0x000E0002 }; }
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            UiMessageBag requestbagInfo = bag;

            ParseUtility.WriteObject(stream, (ulong)requestbagInfo.MessageData[0]);
            ParseUtility.WriteObject(stream, (string)requestbagInfo.MessageData[1]);
            ParseUtility.WriteObject(stream, (string)requestbagInfo.MessageData[2]);
            ParseUtility.WriteObject(stream, (string)requestbagInfo.MessageData[3]);
        }

    }

    /// <summary>
    /// ParseBody keeps only the head; ToBytes writes a three-level map of event index to sub-index
    /// to DateTime set.
    /// </summary>
    public class MessageBagSerializer0x000E0100 : Serializer
    {
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            return new UiMessageBag(head); ;
        }

        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 0x000E0100 }; }
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            if (!ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode))
                return;

            UiMessageBag requestbagInfo = bag;

            UiObjectIdentity nodeId = (UiObjectIdentity)requestbagInfo.MessageData[0];
            int count = (int)requestbagInfo.MessageData[1];

            // The 'as' cast gives null for a missing or differently typed entry, and then a group
            // count of 0 is written with no groups after it.
            var eventSubIndexTimes = requestbagInfo.MessageData[2] as Dictionary<int, Dictionary<int, HashSet<DateTime>>>;
            int eventSubIndexTimesCount = 0;
            if (eventSubIndexTimes != null)
            {
                eventSubIndexTimesCount = eventSubIndexTimes.Count;
            }

            // Written order is nodeId, count, group count, and then the groups.
            ParseUtility.WriteObject(stream, nodeId);
            ParseUtility.WriteObject(stream, count);
            ParseUtility.WriteObject(stream, eventSubIndexTimesCount);

            if (eventSubIndexTimesCount > 0)
            {
                // Each event key is followed by its sub-index count; each sub-index key is
                // followed by its time count and the times.
                foreach (var eventPair in eventSubIndexTimes)
                {
                    ParseUtility.WriteObject(stream, eventPair.Key);

                    //遍历序列号
                    var subIndexPairs = eventPair.Value;
                    int subIndexCount = subIndexPairs.Count;
                    ParseUtility.WriteObject(stream, subIndexCount);

                    if (subIndexCount > 0)
                    {
                        foreach (var subIndexPair in subIndexPairs)
                        {
                            ParseUtility.WriteObject(stream, subIndexPair.Key);

                            //遍历时间
                            var times = subIndexPair.Value;
                            int timesCount = times.Count;
                            ParseUtility.WriteObject(stream, timesCount);

                            if (timesCount > 0)
                            {
                                foreach (var time in times)
                                {
                                    ParseUtility.WriteObject(stream, time);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// ParseBody yields null; ToBytes expects a ulong and three strings at indices 0 to 3.
    /// </summary>
    public class MessageBagSerializer0x000E0001 : Serializer
    {
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            return null;
        }
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 0x000E0001 }; }
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            UiMessageBag requestbagInfo = bag;

            ParseUtility.WriteObject(stream, (ulong)requestbagInfo.MessageData[0]);
            ParseUtility.WriteObject(stream, (string)requestbagInfo.MessageData[1]);
            ParseUtility.WriteObject(stream, (string)requestbagInfo.MessageData[2]);
            ParseUtility.WriteObject(stream, (string)requestbagInfo.MessageData[3]);
        }
    }
}
