/*
 * Parses command 65559 into a bag with a single name object read from the whole body, without
 * checking the result code. ToBytes writes nothing.
 */
using System.IO;
using WelneTro.UiMessage;
using WelneTro.UiObject;

namespace WelneTro.UiMessageSerializer0000_0001
{
    public class MessageBagSerializer0x00010017 : Serializer
    {
        public override int[] SerializeCommandIDs { get { return new int[] { 65559 }; } }
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            int offset = 0;

            /* 
             * 解析
            */
            var messageBody = new UiMessageBag(head);
            // Since offset is 0, the length passed is the full body length: for a 24-byte body,
            // all 24 bytes go to the name object.
            messageBody.MessageData.Add(ParseUtility.ReadUiNameObject(bodyBytes, ref offset, bodyBytes.Length - offset));

            return messageBody;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
           
        }
    }
}
