/*
 * Converts the move-objects body between raw bytes and a UiMessageBag in both directions.
 * ParseBody reads the fields in the order ToBytes writes them, so a bag written by one parses back
 * through the other. A null or empty body parses to a bag with no MessageData entries.
 */
using System.Collections.Generic;
using System.IO;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;

namespace WelneTro.UiMessageSerializer0000_0001
{
    /// <summary>
    /// Command 3 (move objects to another parent) and its answer 0x10003 share one body: a count
    /// of moves, then for each the dragged object, the new parent and the old parent (class ID,
    /// ID, server number each) and the result code (0 in the request).
    /// MessageData: [0] List&lt;MoveObjectIdentityInfo&gt;.
    /// </summary>
    public class MessageBagSerializer0x00000003 : Serializer
    {
        /// <summary>
        /// 该序列化器对象能够序列化的消息请求号列表.
        /// </summary>
        public override int[] SerializeCommandIDs { get { return new int[] { 0x00000003, 0x00010003 }; } }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            var messageBody = new UiMessageBag(head);
            // With no body, no list is added, so readers must check MessageData.Count before
            // taking [0].
            if (bodyBytes == null || bodyBytes.Length == 0)
            {
                return messageBody;
            }
            int offset = 0;
            int count = ParseUtility.ReadInt32(bodyBytes, ref offset);
            // Each move needs at least 40 bytes, so a count larger than the remaining bytes
            // divided by 40 is rejected before anything is allocated. For an 84-byte body, 80
            // bytes remain after the count, which allows at most 2 moves, so a declared 3 throws.
            if (count > (bodyBytes.Length - offset) / 40)
            {
                throw new InvalidDataException("Message body is shorter than the declared item count.");
            }
            List<MoveObjectIdentityInfo> infos = new List<MoveObjectIdentityInfo>();
            for (int i = 0; i < count; i++)
            {
                MoveObjectIdentityInfo info = new MoveObjectIdentityInfo();
                info.DraggingObjectInfo = ParseUtility.ReadUiObjectIdentityWithServerNO(bodyBytes, ref offset);
                info.MoveToParentObjectInfo = ParseUtility.ReadUiObjectIdentityWithServerNO(bodyBytes, ref offset);
                info.DeleteParentObjectInfo = ParseUtility.ReadUiObjectIdentityWithServerNO(bodyBytes, ref offset);
                info.ReturnError = (ResponseError)ParseUtility.ReadInt32(bodyBytes, ref offset);
                infos.Add(info);
            }
            messageBody.MessageData.Add(infos);
            return messageBody;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // A missing entry, or one that is not this list type, is written as a count of 0 with
            // no items.
            var infos = bag.MessageData.Count > 0 ? bag.MessageData[0] as List<MoveObjectIdentityInfo> : null;
            ParseUtility.WriteObject(stream, infos == null ? 0 : infos.Count);
            if (infos != null)
            {
                foreach (MoveObjectIdentityInfo info in infos)
                {
                    ParseUtility.WriteObject(stream, info.DraggingObjectInfo);
                    ParseUtility.WriteObject(stream, info.MoveToParentObjectInfo);
                    ParseUtility.WriteObject(stream, info.DeleteParentObjectInfo);
                    ParseUtility.WriteObject(stream, (int)info.ReturnError);
                }
            }
        }
    }
}
