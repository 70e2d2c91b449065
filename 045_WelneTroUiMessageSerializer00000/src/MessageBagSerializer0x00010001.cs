/*
 * Converts the answers of the object requests, and the 0xF001 push, between bytes and
 * UiMessageBag. MessageBagSerializer0x00010001 owns the shared helpers for operating results and
 * for length-prefixed name-object lists. The answers to 8, 9, 11 and 12 reuse its ReadNameObjects
 * and WriteNameObjects for their object lists. Those answers parse and write a body only when the
 * head's error code counts as succeeded; otherwise MessageData stays empty and nothing is written.
 * 0xF001 checks the code only when writing.
 */
using System.Collections.Generic;
using System.IO;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;
using WelneTro.UiObject;

namespace WelneTro.UiMessageSerializer0000_0001
{
    /// <summary>
    /// Answers of the object edit requests: 1 (insert), 2 (delete) and 13 (modify). A count of
    /// operation results, then a count of length-prefixed name objects (the inserted or modified
    /// objects as the server stored them). MessageData: [0] List&lt;OperatingResultsStruct&gt;,
    /// [1] the first object (or null), [2] List&lt;UiNameObject&gt;.
    /// </summary>
    public class MessageBagSerializer0x00010001 : Serializer
    {
        public override int[] SerializeCommandIDs { get { return new int[] { 0x00010001, 0x00010002, 0x0001000D }; } }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            var messageBody = new UiMessageBag(head);
            // An empty body yields a bag with no MessageData entries, so [0] to [2] exist only
            // when bytes were present.
            if (bodyBytes == null || bodyBytes.Length == 0)
            {
                return messageBody;
            }
            int offset = 0;
            messageBody.MessageData.Add(ReadOperatingResults(bodyBytes, ref offset));
            List<UiNameObject> objects = ReadNameObjects(bodyBytes, ref offset);
            // [1] is filled even when no object came back, set to null, so that [2] keeps its
            // index.
            messageBody.MessageData.Add(objects.Count > 0 ? objects[0] : null);
            messageBody.MessageData.Add(objects);
            return messageBody;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // Entry [1] is not written, because ParseBody rebuilds it from the first element of
            // [2]. Missing entries go out as counts of 0.
            WriteOperatingResults(stream, bag.MessageData.Count > 0 ? bag.MessageData[0] as List<OperatingResultsStruct> : null);
            WriteNameObjects(stream, bag.MessageData.Count > 2 ? bag.MessageData[2] as List<UiNameObject> : null);
        }

        internal static List<OperatingResultsStruct> ReadOperatingResults(byte[] bodyBytes, ref int offset)
        {
            List<OperatingResultsStruct> results = new List<OperatingResultsStruct>();
            int count = ParseUtility.ReadInt32(bodyBytes, ref offset);
            // The check assumes each result takes at least 16 bytes. With 36 bytes left after the
            // count, 36 / 16 = 2, so a count of 3 throws.
            if (count > (bodyBytes.Length - offset) / 16)
            {
                throw new InvalidDataException("Message body is shorter than the declared item count.");
            }
            for (int i = 0; i < count; i++)
            {
                OperatingResultsStruct result = new OperatingResultsStruct();
                result.ObjectIdentity = ParseUtility.ReadUiObjectIdentity(bodyBytes, ref offset);
                // The server number sits between the identity and the result code, and
                // WriteOperatingResults writes the same three fields in this order.
                result.nServerID = ParseUtility.ReadInt32(bodyBytes, ref offset);
                result.OperationResult = (ResponseError)ParseUtility.ReadInt32(bodyBytes, ref offset);
                results.Add(result);
            }
            return results;
        }

        internal static void WriteOperatingResults(Stream stream, List<OperatingResultsStruct> results)
        {
            // A null list is sent as a count of 0 with no results.
            ParseUtility.WriteObject(stream, results == null ? 0 : results.Count);
            if (results != null)
            {
                foreach (OperatingResultsStruct result in results)
                {
                    ParseUtility.WriteObject(stream, result.ObjectIdentity);
                    ParseUtility.WriteObject(stream, result.nServerID);
                    ParseUtility.WriteObject(stream, (int)result.OperationResult);
                }
            }
        }

        internal static List<UiNameObject> ReadNameObjects(byte[] bodyBytes, ref int offset)
        {
            List<UiNameObject> objects = new List<UiNameObject>();
            // Fewer than 4 remaining bytes means the body ends before the object count. That reads
            // as no objects rather than an error, so a body holding only the results still parses.
            if (bodyBytes.Length - offset < 4)
            {
                return objects;
            }
            int count = ParseUtility.ReadInt32(bodyBytes, ref offset);
            // Each object needs at least its 4-byte length prefix, which bounds the count. The
            // length read for each object then tells ReadUiNameObject how many bytes belong to it.
            if (count > (bodyBytes.Length - offset) / sizeof(int))
            {
                throw new InvalidDataException("Message body is shorter than the declared item count.");
            }
            for (int i = 0; i < count; i++)
            {
                int length = ParseUtility.ReadInt32(bodyBytes, ref offset);
                objects.Add(ParseUtility.ReadUiNameObject(bodyBytes, ref offset, length));
            }
            return objects;
        }

        internal static void WriteNameObjects(Stream stream, List<UiNameObject> objects)
        {
            ParseUtility.WriteObject(stream, objects == null ? 0 : objects.Count);
            if (objects != null)
            {
                foreach (UiNameObject nameObject in objects)
                {
                    // Each object is written with its length, the prefix that ReadNameObjects
                    // reads before each object.
                    ParseUtility.WriteObjectWithLength(stream, nameObject);
                }
            }
        }
    }

    /// <summary>
    /// Answers of 8, 9 (sub objects) and 11 (parent objects): save mode, the identity asked
    /// about, then a count of length-prefixed name objects.
    /// MessageData: [0] UiObjectSaveMode, [1] UiObjectIdentity, [2] List&lt;UiNameObject&gt;.
    /// </summary>
    public class MessageBagSerializer0x00010008 : Serializer
    {
        public override int[] SerializeCommandIDs { get { return new int[] { 0x00010008, 0x00010009, 0x0001000B }; } }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            var messageBody = new UiMessageBag(head);
            // Only a succeeded answer carries a body; a failed one parses to a bag holding the
            // head alone.
            if (ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {
                int offset = 0;
                messageBody.MessageData.Add((UiObjectSaveMode)ParseUtility.ReadInt32(bodyBytes, ref offset));
                messageBody.MessageData.Add(ParseUtility.ReadUiObjectIdentity(bodyBytes, ref offset));
                // The list goes through the shared helper, so a body that ends right after the
                // identity gives an empty list.
                messageBody.MessageData.Add(MessageBagSerializer0x00010001.ReadNameObjects(bodyBytes, ref offset));
            }
            return messageBody;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // A failed answer is written with an empty body, mirroring ParseBody.
            if (ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode))
            {
                ParseUtility.WriteObject(stream, (int)bag.MessageData[0]);
                ParseUtility.WriteObject(stream, (UiObjectIdentity)bag.MessageData[1]);
                MessageBagSerializer0x00010001.WriteNameObjects(stream, bag.MessageData[2] as List<UiNameObject>);
            }
        }
    }

    /// <summary>
    /// Answer of 12 (all objects of a class), possibly in several packets (HasFollowMsg): save
    /// mode, class id, sort flag, server number, total count, count in this packet, then the
    /// length-prefixed name objects. MessageData: [0] mode, [1] class id, [2] sort, [3] server
    /// number, [4] total, [5] count in this packet, [6] List&lt;UiNameObject&gt;.
    /// </summary>
    public class MessageBagSerializer0x0001000C : Serializer
    {
        public override int[] SerializeCommandIDs { get { return new int[] { 0x0001000C }; } }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            var messageBody = new UiMessageBag(head);
            if (ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {
                int offset = 0;
                messageBody.MessageData.Add((UiObjectSaveMode)ParseUtility.ReadInt32(bodyBytes, ref offset));
                messageBody.MessageData.Add(ParseUtility.ReadUiClassID(bodyBytes, ref offset));
                // The sort flag is read as a Boolean between the class ID and the server number,
                // matching the write order below.
                messageBody.MessageData.Add(ParseUtility.ReadBoolean(bodyBytes, ref offset));
                messageBody.MessageData.Add(ParseUtility.ReadUiServerNO(bodyBytes, ref offset));
                // [4] is the total taken from the body. [5] is not on the wire; it is counted from
                // the objects read in this packet.
                messageBody.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref offset));
                List<UiNameObject> objects = MessageBagSerializer0x00010001.ReadNameObjects(bodyBytes, ref offset);
                messageBody.MessageData.Add(objects.Count);
                messageBody.MessageData.Add(objects);
            }
            return messageBody;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            if (ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode))
            {
                // A successful answer needs all seven entries, since [6] is read by index even
                // though [5] is never written.
                ParseUtility.WriteObject(stream, (int)bag.MessageData[0]);
                ParseUtility.WriteObject(stream, (UiClassID)bag.MessageData[1]);
                ParseUtility.WriteObject(stream, (bool)bag.MessageData[2]);
                ParseUtility.WriteObject(stream, (UiServerNO)bag.MessageData[3]);
                ParseUtility.WriteObject(stream, (int)bag.MessageData[4]);
                // [5] is skipped because WriteNameObjects writes the count of [6] itself.
                MessageBagSerializer0x00010001.WriteNameObjects(stream, bag.MessageData[6] as List<UiNameObject>);
            }
        }
    }

    /// <summary>
    /// 0xF001, pushed to every other client when an object is added: the parent's identity, then
    /// the new object to the end of the body. MessageData: [0] parent identity, [1] UiNameObject.
    /// </summary>
    public class MessageBagSerializer0x0000F001 : Serializer
    {
        public override int[] SerializeCommandIDs { get { return new int[] { 0x0000F001 }; } }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            int offset = 0;
            var messageBody = new UiMessageBag(head);
            messageBody.MessageData.Add(ParseUtility.ReadUiObjectIdentity(bodyBytes, ref offset));
            // The new object has no length prefix here: it takes every byte after the parent
            // identity.
            messageBody.MessageData.Add(ParseUtility.ReadUiNameObject(bodyBytes, ref offset, bodyBytes.Length - offset));
            return messageBody;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // This is the only error-code check for 0xF001; a failed push is written with an empty
            // body.
            if (ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode))
            {
                ParseUtility.WriteObject(stream, (UiObjectIdentity)bag.MessageData[0]);
                // The object goes after the identity at the end of the body, where ParseBody reads
                // it from all remaining bytes.
                ParseUtility.WriteObject(stream, (UiNameObject)bag.MessageData[1], false);
            }
        }
    }
}
