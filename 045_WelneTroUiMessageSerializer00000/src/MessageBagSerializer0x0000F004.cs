/*
 * Converts command 61444 between bytes and a three-entry bag: the server-side save mode, the
 * client's requested save mode and a name object. ParseBody reads the two modes as ints and gives
 * the name object every remaining byte. ToBytes writes the same order, but only when the result
 * code counts as success.
 */
using System.IO;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using WelneTro.MessageCommonStruct;

namespace WelneTro.UiMessageSerializer0000_0001
{
    public class MessageBagSerializer0x0000F004 : Serializer
    {
        public override int[] SerializeCommandIDs { get { return new int[] { 61444 }; } }
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            int offset = 0;

            /* 
             * ObjectSaveMode sysSaveMode表示服务器端的对象状态
             * ObjectSaveMode userSaveMode表示客户端希望设置的对象状态
             * */
            UiObjectSaveMode sysSaveMode = (UiObjectSaveMode)ParseUtility.ReadInt32(bodyBytes, ref offset);
            UiObjectSaveMode userSaveMode = (UiObjectSaveMode)ParseUtility.ReadInt32(bodyBytes, ref offset);

            var messageBody = new UiMessageBag(head);
            messageBody.MessageData.Add(sysSaveMode);
            messageBody.MessageData.Add(userSaveMode);
            // The name object's length is whatever is left after the two ints. For a 40-byte body,
            // that is 32 bytes starting at offset 8.
            messageBody.MessageData.Add(ParseUtility.ReadUiNameObject(bodyBytes,ref offset,bodyBytes.Length - offset));

            return messageBody;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            if (ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode))
            {
                var messageBody = bag;

                // Indexes 0 and 1 are cast to int, which matches the two Int32 reads in ParseBody.
                ParseUtility.WriteObject(stream, (int)bag.MessageData[0]);

                ParseUtility.WriteObject(stream, (int)bag.MessageData[1]);

                ParseUtility.WriteObject(stream, (UiNameObject)bag.MessageData[2], false);  
            }
        }
    }
}
