/*
 * Serializes command 2 as one object identity taken from MessageData[0]. ParseBody returns null
 * for any input, so this serializer only encodes.
 */
using System.IO;
using WelneTro.UiMessage;

namespace WelneTro.UiMessageSerializer0000_0001
{
    public class MessageBagSerializer0x00000002 : Serializer
    {
        /// <summary>
        /// 该序列化器对象能够序列化的消息请求号列表.
        /// </summary>
        public override int[] SerializeCommandIDs { get { return new int[] { 2 }; } }
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            return null;
        }

        public override void ToBytes(UiMessageBag bag, System.IO.Stream stream)
        {
            
            var messageBody = bag;
            // Entries after index 0 are ignored, and a value of another type at index 0 makes the
            // cast throw.
            ParseUtility.WriteObject(stream, (MessageCommonStruct.UiObjectIdentity)bag.MessageData[0]);
           
        }
    }
}
