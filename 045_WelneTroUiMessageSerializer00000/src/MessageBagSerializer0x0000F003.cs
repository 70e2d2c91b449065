/*
 * Converts command 61443 between bytes and a single object identity. ParseBody decodes it
 * regardless of the result code, while ToBytes writes the identity only on success.
 */
using System.IO;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using WelneTro.MessageCommonStruct;

namespace WelneTro.UiMessageSerializer0000_0001
{
    public class MessageBagSerializer0x0000F003 : Serializer
    {
        public override int[] SerializeCommandIDs { get { return new int[] { 61443 }; } }
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            int offset = 0;

            var messageBody = new UiMessageBag(head);

            messageBody.MessageData.Add(ParseUtility.ReadUiObjectIdentity(bodyBytes, ref offset));
            
            return messageBody;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // A failure code writes nothing to the stream.
            if (ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode))
            {
                var messageBody = bag;

                ParseUtility.WriteObject(stream, (UiObjectIdentity)bag.MessageData[0]);
            }
        }

    }
}
