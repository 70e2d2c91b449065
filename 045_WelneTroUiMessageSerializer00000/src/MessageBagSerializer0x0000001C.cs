/*
 * Serializes command 28 as an object identity followed by an attribute name string. ParseBody
 * returns null, so this serializer only encodes.
 */
using System.IO;
using WelneTro.UiMessage;

namespace WelneTro.UiMessageSerializer0000_0001
{
    /// <summary>
    /// TransactionRequest事务请求
    /// </summary>
    public class MessageBagSerializer0x0000001C : Serializer
    {
        /// <summary>
        /// 该序列化器对象能够序列化的消息请求号列表.
        /// </summary>
        public override int[] SerializeCommandIDs { get { return new int[] { 28 }; } }
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            return null;
        }

        /// <summary>
        /// 添加对象标识 UiObjectIdentity 
        /// 属性名称 string
        /// </summary>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            var messageBody = bag;
            ParseUtility.WriteObject(stream, (MessageCommonStruct.UiObjectIdentity)bag.MessageData[0]);
                // The as-cast turns an entry that is not a string into null, and that null is
                // passed to WriteObject instead of throwing here.
                ParseUtility.WriteObject(stream, bag.MessageData[1] as string);
        }
    }
}
