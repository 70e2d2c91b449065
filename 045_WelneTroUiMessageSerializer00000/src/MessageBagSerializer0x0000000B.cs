/*
 * Converts command 11 (add object) between a UiMessageBag and bytes. Both directions use the same
 * four-field order: the save mode as an int, the object identity, the class id, then a sort flag
 * stored as an int. ParseBody decodes only when the head's error code counts as success. ToBytes
 * writes the fields in exactly the order ParseBody reads them.
 */
using System.IO;
using WelneTro.UiMessage;

namespace WelneTro.UiMessageSerializer0000_0001
{
    /// <summary>
    /// AddObjectRequest添加对象请求
    /// </summary>
    public class MessageBagSerializer0x0000000B : Serializer
    {
        /// <summary>
        /// 该序列化器对象能够序列化的消息请求号列表.
        /// </summary>
        public override int[] SerializeCommandIDs { get { return new int[] { 11 }; } }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag messageBody = null;
            // A failed result code makes this method return a null bag, so callers must check for
            // null before they use MessageData.
            if (WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {
                // Each Read call moves offset forward, so these four reads must stay in this order
                // to match ToBytes.
                int offset = 0;
                messageBody = new UiMessageBag(head);
                messageBody.MessageData.Add((UiObject.UiObjectSaveMode)ParseUtility.ReadInt32(bodyBytes, ref offset));
                messageBody.MessageData.Add(ParseUtility.ReadUiObjectIdentity(bodyBytes, ref offset));
                messageBody.MessageData.Add(ParseUtility.ReadUiClassID(bodyBytes, ref offset));
                // Any nonzero int becomes true: 2 decodes as true and 0 as false.
                messageBody.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref offset) != 0);
            }
            return messageBody;
        }

        /// <summary>
        /// 规则：
        /// 添加对象保存状态 ObjectSaveMode    int
        /// 添加系类类型 							UiObjectIdentity      UiObjectIdentity 
        /// 添加类型 UiClassID
        /// 添加是否排序
        /// </summary>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            UiMessageBag messageBody = bag;
            //添加对象保存状态
            ParseUtility.WriteObject(stream, (int)messageBody.MessageData[0]);
            //添加系类类型 UiObjectIdentity      UiObjectIdentity
            ParseUtility.WriteObject(stream, (MessageCommonStruct.UiObjectIdentity)messageBody.MessageData[1]);
            //添加类型 UiClassID
            ParseUtility.WriteObject(stream, (UiObject.UiClassID)messageBody.MessageData[2]);
            //添加是否排序
            ParseUtility.WriteObject(stream, (bool)bag.MessageData[3] ? 1 : 0);
        }
    }
}
