/*
 * Each class here links one or more command IDs to a pair of routines. ParseBody turns a received
 * body into a UiMessageBag whose MessageData list holds the decoded fields in a fixed order, and
 * ToBytes writes an outgoing bag's MessageData to a stream. Parsing moves one cursor, iStart,
 * through the body by passing it by ref to each ParseUtility read, so each read starts where the
 * last one ended and the read order must match the sender's layout exactly. Callers read
 * MessageData by index, so adding, removing or reordering Add calls shifts what every later index
 * holds. Some classes override only one direction, and some ParseBody methods return a bag with no
 * data, or null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WelneTro.Common;
using WelneTro.UiMessage;

namespace WelneTro.UiMessageSerializer0004_0005
{
    public class MessageBagSerializer0x00041001 : Serializer//campus_map_get
    {
        /// <summary>
        /// Builds a new array on every get, so a caller that changes the returned array does not
        /// change what later calls return.
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 0x00041001 };
            }
        }

        public override UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag uiMessageBag = new UiMessageBag(head);
            // On a failure code the body is not read at all, and the bag carries only the head
            // with nothing added to MessageData.
            if (MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {
                int iStart = 0;
                byte[] byteData = null;

                // The body is a length prefix followed by exactly that many raw bytes.
                int count = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart);
                // Checks the count against the bytes left after the prefix before reading: with 6
                // bytes left, a count of 6 reads them all, while 7 or -1 throws instead of reading
                // past the end.
                if (count < 0 || count > bodyBytes.Length - iStart)
                {
                    throw new InvalidDataException("Byte array length exceeds message body.");
                }

                byteData = UiMessage.ParseUtility.ReadByteArray(bodyBytes, ref iStart, count);

                // The raw bytes go to index 0 without being decoded further.
                uiMessageBag.MessageData.Add(byteData);
            }
            return uiMessageBag;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            UiMessageBag uiMessageBag = bag;
            // The as cast gives null when index 0 is not a byte array, so a missing or empty map
            // writes nothing, not even a zero length prefix.
            byte[] map = uiMessageBag.MessageData[0] as byte[];
            if (map != null && map.Length > 0)
            {
                // Writes the length and then the bytes, the same layout ParseBody reads back.
                ParseUtility.WriteObject(stream, map.Length);
                ParseUtility.WriteObject(stream, map);
            }
        }

    }

    public class MessageBagSerializer0x00050005 : Serializer//live_table_update_ntf
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 0x00050005 };
            }
        }

        public override UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
        {
            // Layout is an identity, then a count-prefixed list of ints, then a second
            // count-prefixed list of ints, stored at indices 0, 1 and 2.
            UiMessageBag bag = new UiMessageBag(head);

            int iStart = 0;
            int iCount = 0;
            int iOtherCount = 0;

            // Replaces whatever list the constructor set up, so the bag holds exactly the three
            // entries added below.
            bag.MessageData = new List<object>();
            bag.MessageData.Add(UiMessage.ParseUtility.ReadUiObjectIdentity(bodyBytes, ref iStart));

            // The counts are read as sent; a count of zero or less makes the loop skip and stores
            // an empty list.
            iCount = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart);
            List<int> updateTime = new List<int>();
            for (int i = 0; i < iCount; i++)
            {
                updateTime.Add(UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart));
            }
            bag.MessageData.Add(updateTime);

            iOtherCount = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart);
            List<int> otherTime = new List<int>();
            for (int i = 0; i < iOtherCount; i++)
            {
                otherTime.Add(UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart));
            }
            bag.MessageData.Add(otherTime);

            return bag;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
        }

    }

    public class MessageBagSerializer0x00040010 : Serializer//live_get_acs 
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 0x00040010 };
            }
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // The casts need index 0 to hold a string or null and index 1 a boxed int, or the
            // write throws; the string is written before the int.
            ParseUtility.WriteObject(stream, (string)bag.MessageData[0]);
            ParseUtility.WriteObject(stream, (int)bag.MessageData[1]);
        }

    }

    public class MessageBagSerializer0x0004000B : Serializer//live_start_get
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 0x0004000B };
            }
        }

        public override UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
        {
            // Returns null rather than a bag, so a caller receiving this command gets no parsed
            // result.
            return null;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            UiMessageBag uiMessageBag = bag;
            // Writes the count of the int list at index 0 and then each element: the list [5, 9]
            // goes out as 2, 5, 9.
            ParseUtility.WriteObject(stream, ((List<int>)uiMessageBag.MessageData[0]).Count);
            foreach (var item in (List<int>)uiMessageBag.MessageData[0])
            {
                ParseUtility.WriteObject(stream, item);
            }
        }
    }

    public class MessageBagSerializer0x00050103 : Serializer//timetable_user_get_ack
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 0x00050103 };
            }
        }

        public override UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
        {
            // Reads two DateTime values and then two int-to-int dictionaries, stored at indices 0
            // to 3 in that order.
            UiMessageBag bag = new UiMessageBag(head);
            int iStart = 0;
            bag.MessageData = new List<object>();
            bag.MessageData.Add(UiMessage.ParseUtility.ReadDateTime(bodyBytes, ref iStart));
            bag.MessageData.Add(UiMessage.ParseUtility.ReadDateTime(bodyBytes, ref iStart));
            bag.MessageData.Add(UiMessage.ParseUtility.ReadDic<int, int>(bodyBytes, ref iStart));
            bag.MessageData.Add(UiMessage.ParseUtility.ReadDic<int, int>(bodyBytes, ref iStart));

            return bag;
        }
    }

    public class MessageBagSerializer0x00050004 : Serializer//live_start_get_ntf
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 0x00050004 };
            }
        }

        public override UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
        {            
            // Returns a bag holding only the head, because the body carries nothing that gets
            // read.
            return new UiMessageBag(head);
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
        }

    }

    public class MessageBagSerializer0x0004000A : Serializer//live_member_get
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 0x0004000A };
            }
        }

        public override UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
        {
            // Returns null rather than a bag, so a caller receiving this command gets no parsed
            // result.
            return null;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            UiMessageBag uiMessageBag = bag;
            // Same layout as 0x0004000B: the list count followed by each int of the list at index
            // 0.
            ParseUtility.WriteObject(stream, ((List<int>)uiMessageBag.MessageData[0]).Count);
            foreach (var item in (List<int>)uiMessageBag.MessageData[0])
            {
                ParseUtility.WriteObject(stream, item);
            }
        }
    }

    public class MessageBagSerializer0x00050102 : Serializer//timetable_user_get_ntf
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 0x00050102 };
            }
        }

        public override UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
        {
            // The body is not read; the bag holds the head only.
            UiMessageBag bag = new UiMessageBag(head);

            return bag;
        }

    }

    public class MessageBagSerializer0x0005000F : Serializer//live_member_get_ack
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 0x0005000F };
            }
        }

        public override UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);

            int iStart = 0;
            // Index 0 is a leading int, index 1 the merged member map and index 2 a trailing int
            // read after all records.
            bag.MessageData.Add(UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart));
            // Number of length-prefixed records that follow.
            int iCount = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart);

            // Records that share a leading key are merged: (key 7, bytes A B) followed by (key 7,
            // bytes C D) gives 7 mapped to A B C D, in arrival order.
            Dictionary<int, List<byte>> memberCollection = new Dictionary<int, List<byte>>();
            List<byte> item = new List<byte>();
            for (int i = 0; i < iCount; i++)
            {
                int iLen = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart);
                // A record needs at least four bytes for its key, and it may not claim more bytes
                // than remain in the body, so either case throws before reading.
                if (iLen < 4 || iLen > bodyBytes.Length - iStart)
                {
                    throw new InvalidDataException("Member data length is out of range.");
                }
                byte[] buf = UiMessage.ParseUtility.ReadByteArray(bodyBytes, ref iStart, iLen);
                List<byte> source = buf.ToList();

                // The first four bytes of the record are the key, decoded by BitConverter in the
                // host machine's byte order.
                int pseExpMemberLiveId = BitConverter.ToInt32(buf, 0);
                if (!memberCollection.ContainsKey(pseExpMemberLiveId))
                {
                    item = new List<byte>();
                    memberCollection.Add(pseExpMemberLiveId, item);
                }
                else
                {
                    item = memberCollection[pseExpMemberLiveId];
                }

                // Drops the four key bytes so only the payload is appended to the key's list.
                source.RemoveRange(0, 4);
                item.AddRange(source);
            }

            bag.MessageData.Add(memberCollection);
            bag.MessageData.Add(UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart));

            return bag;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
        }
    }

    public class MessageBagSerializer0x00050003 : Serializer//live_table_update
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 0x00050003 };
            }
        }

        public override UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);
            int iStart = 0;
            // The body is a single DateTime, stored at index 0.
            DateTime updateTime = UiMessage.ParseUtility.ReadDateTime(bodyBytes, ref iStart);
            bag.MessageData.Add(updateTime);
            return bag;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            UiMessageBag uiMessageBag = bag;
            // Writes the DateTime at index 0, the same single-field layout ParseBody reads.
            ParseUtility.WriteObject(stream, (DateTime)uiMessageBag.MessageData[0]);
        }
    }

    /// <summary>
    /// 用户数据实体咨询接口向用户数据服务请求信息
    /// </summary>
    public class MessageBagSerializer0x0004F001 : Serializer//user_data_query
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 0x0004F001 };
            }
        }

        public override UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
        {
            // Fields are read into locals first and added to the bag afterwards, so the optional
            // trailing fields keep their defaults when absent.
            int iStart = 0;
            int userId = 0;
            int ioid = 0;
            string passport = null;
            int ownid = 0;
            int langauge = 0;
            UiObject.UiNameObject uiNameObject = null;
            DateTime lastRequestTime = DateTime.MinValue;

            userId = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart);
            ioid = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart);
            passport = UiMessage.ParseUtility.ReadString(bodyBytes, ref iStart);
            ownid = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart);
            langauge = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart);
            // The name object is read only when more than four bytes remain after the language
            // field; its element count is read first and passed to ReadUiNameObject.
            if ((bodyBytes.Length - iStart) > 4)
            {
                int higCount = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart);
                uiNameObject = UiMessage.ParseUtility.ReadUiNameObject(bodyBytes, ref iStart, higCount);
            }
            // Any bytes still left after that are read as the last request time.
            if (bodyBytes.Length > iStart)
            {
                lastRequestTime = UiMessage.ParseUtility.ReadDateTime(bodyBytes, ref iStart);
            }

            UiMessageBag bag = new UiMessageBag(head);
            bag.MessageData.Add(userId);
            bag.MessageData.Add(ioid);
            bag.MessageData.Add(passport);
            bag.MessageData.Add(ownid);
            bag.MessageData.Add(langauge);
            // Index 5 is always present, holding null when no name object was sent.
            bag.MessageData.Add(uiNameObject);
            // The time is added as index 6 only when it differs from DateTime.MinValue, so the bag
            // has six entries without it and seven with it, and a sent MinValue looks the same as
            // no time at all.
            if (lastRequestTime != DateTime.MinValue)
            {
                bag.MessageData.Add(lastRequestTime);
            }
            return bag;

        }

    }

    /// <summary>
    /// 用户数据实体咨询接口转发给本地服务器的信息
    /// </summary>
    public class MessageBagSerializer0x00050101 : Serializer//browser_query_set_ntf
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 0x00050101 };
            }
        }

        public override UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);
            int iStart = 0;

            // Layout is a boolean, two DateTime values, two int-to-int dictionaries and a
            // length-prefixed byte array, stored at indices 0 to 5.
            bag.MessageData = new List<object>();
            bag.MessageData.Add(UiMessage.ParseUtility.ReadBoolean(bodyBytes, ref iStart));
            bag.MessageData.Add(UiMessage.ParseUtility.ReadDateTime(bodyBytes, ref iStart));
            bag.MessageData.Add(UiMessage.ParseUtility.ReadDateTime(bodyBytes, ref iStart));
            bag.MessageData.Add(UiMessage.ParseUtility.ReadDic<int, int>(bodyBytes, ref iStart));
            bag.MessageData.Add(UiMessage.ParseUtility.ReadDic<int, int>(bodyBytes, ref iStart));

            int iCnt = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart);
            // The same bounds check as the byte array in 0x00041001: the count must not be
            // negative or exceed the bytes left.
            if (iCnt < 0 || iCnt > bodyBytes.Length - iStart)
            {
                throw new InvalidDataException("Byte array length exceeds message body.");
            }
            bag.MessageData.Add(UiMessage.ParseUtility.ReadByteArray(bodyBytes, ref iStart, iCnt));

            return bag;
        }
    }
    /// <summary>
    /// 用户数据实体返回查询接口
    /// </summary>
    public class MessageBagSerializer0x0005000E : Serializer//user_data_query_ack
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 0x0005000E };
            }
        }

        public override UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);

            int iStart = 0;
            // Index 0 holds the record count as sent, which can exceed the number of dictionary
            // entries when user IDs repeat.
            int count = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart);
            bag.MessageData.Add(count);

            Dictionary<uint, UiMJobjectKey> uiMJobjectKeyCollection = new Dictionary<uint, UiMJobjectKey>();

            for (int i = 0; i < count; i++)
            {
                // Each record is an unsigned user ID followed by its key object; both are read
                // even when the ID repeats, so the cursor stays aligned for the next record.
                uint userId = UiMessage.ParseUtility.ReadUInt32(bodyBytes, ref iStart);
                UiMJobjectKey uiMJobjectKey = UiMessage.ParseUtility.ReadUiMJobjectKey(bodyBytes, ref iStart);
                // Only the first record for an ID is kept and later ones are dropped, unlike
                // 0x0005000F, which merges duplicates.
                if (!uiMJobjectKeyCollection.ContainsKey(userId))
                {
                    uiMJobjectKeyCollection.Add(userId, uiMJobjectKey);
                }

            }
            // The dictionary from user ID to key object goes to index 1.
            bag.MessageData.Add(uiMJobjectKeyCollection);

            return bag;

        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
        }
    }

    public class MessageBagSerializer0x00050002 : Serializer//campus_map_upd_ntf
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 0x00050002 };
            }
        }

        public override UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
        {
            // The body is not read; the bag holds the head only.
            return new UiMessageBag(head);
        }
    }
    /// <summary>
    /// 状态数据Geo
    /// </summary>
    public class MessageBagSerializer0x00050100 : Serializer//browser_query_get
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 0x00050100 };
            }
        }

        public override UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);

            int iStart = 0;

            bag.MessageData = new List<object>();
            // The body is a single int at index 0.
            bag.MessageData.Add(UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart));

            return bag;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            UiMessageBag uiMessageBag = bag;
            // Writes the int at index 0, the same layout ParseBody reads.
            ParseUtility.WriteObject(stream, (Int32)uiMessageBag.MessageData[0]);
        }
    }

    public class MessageBagSerializer0x00050012 : Serializer//live_map_get_ack
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 0x00050012 };
            }
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
        }

        public override UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);

            int iStart = 0;
            List<UiObject.UiNameObject> liveMaps = new List<UiObject.UiNameObject>();
            // Number of name objects that follow, each preceded by its own element count, which is
            // passed on to ReadUiNameObject.
            int maxLiveMap = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart);
            for (int i = 0; i < maxLiveMap; i++)
            {
                int objCount = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart);

                liveMaps.Add(UiMessage.ParseUtility.ReadUiNameObject(bodyBytes, ref iStart, objCount));
            }

            // All parsed objects go to index 0 as one list, in the order received.
            bag.MessageData.Add(liveMaps);

            return bag;
        }
    }

    /// <summary>
    /// 课程数据长连接发生通知
    /// </summary>
    public class MessageBagSerializer0x0005000D : Serializer//live_grant_ntf
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 0x0005000D };
            }
        }

        public override UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
        {
            // The body is not read; the bag holds the head only.
            return new UiMessageBag(head);
        }
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
        }
    }

    /// <summary>
    /// 课程用户批量下载返回包
    /// </summary>
    public class MessageBagSerializer0x00050001 : Serializer//live_user_get_ack,live_user_data_ntf
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                // One parser serves both command IDs; ParseBody checks head.CommandID to decide
                // whether the extra field is present.
                return new int[] { 0x00050001, 0x00050009 };
            }
        }

        public override UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);

            int iStart = 0;
            // Indices 0, 1 and 2 are plain ints read in order.
            bag.MessageData.Add(UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart));
            bag.MessageData.Add(UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart));
            bag.MessageData.Add(UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart));
            // Index 3 is sent as an int and stored as a bool, true for any nonzero value.
            bag.MessageData.Add(UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart) != 0 ? true : false);
            bag.MessageData.Add(UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart));

            bag.MessageData.Add(UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart));


            // Index 6 is a two-element array; C# evaluates array initializer elements left to
            // right, so the first int read lands in element 0.
            bag.MessageData.Add(new Int32[]
            {
                UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart), 
                UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart)
            });

            // Index 7 is a fixed block of 16 raw bytes with no length prefix.
            bag.MessageData.Add(UiMessage.ParseUtility.ReadByteArray(bodyBytes, ref iStart, 16));
            bag.MessageData.Add(UiMessage.ParseUtility.ReadInt32(bodyBytes, ref iStart));//还剩下的条数

            // Only 0x00050009 carries this Int64, which becomes index 9 and pushes the optional
            // value below to index 10.
            if (head.CommandID == 0x00050009) //live_user_data_ntf
            {
                bag.MessageData.Add(UiMessage.ParseUtility.ReadInt64(bodyBytes, ref iStart));
            }
            // The trailing Int64 is read only when at least eight bytes remain, so a body of
            // command 0x00050001 gives 9 entries without it and 10 with it.
            if (bodyBytes.Length >= iStart + 8)
            {
                bag.MessageData.Add(UiMessage.ParseUtility.ReadInt64(bodyBytes, ref iStart));
            }

            return bag;

        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
        }
    }

}
