/*
 * Serializes command 1 by writing an object identity and then a name object into the stream.
 * ParseBody returns null, so this serializer only encodes.
 */
using System.IO;
using WelneTro.UiMessage;

namespace WelneTro.UiMessageSerializer0000_0001
{
    public class MessageBagSerializer0x00000001 : Serializer
    {
        /// <summary>
        /// 该序列化器对象能够序列化的消息请求号列表.
        /// </summary>
        public override int[] SerializeCommandIDs { get { return new int[] { 1 }; } }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            return null;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            var messageBody = bag;
            // MessageData must hold the identity at index 0 and a UiNameObject at index 1, or the
            // cast throws.
            ParseUtility.WriteObject(stream, (MessageCommonStruct.UiObjectIdentity)messageBody.MessageData[0]);
            ParseUtility.WriteObject(stream, (UiObject.UiNameObject)messageBody.MessageData[1], false);
        }
    }
}
