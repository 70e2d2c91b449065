/*
 * Parses command 65560 into a bag of server number, class id and object length, read as three
 * consecutive ints. This happens only when the head's result code counts as success; otherwise the
 * bag is returned without these entries. ToBytes is not overridden in this class.
 */
using System;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using WelneTro.MessageCommonStruct;

namespace WelneTro.UiMessageSerializer0000_0001
{
    public class MessageBagSerializer0x00010018 : Serializer
    {
        public override int[] SerializeCommandIDs { get { return new int[] { 65560 }; } }
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            var messageBody = new UiMessageBag(head);
            if (ResultCodeEnumJudgeHelper.IsSucceeded(messageBody.Head.ErrorCode))
            {
                int offset = 0;

                /*
                 * serverno、classid、 对象结构长度
                 */
                UiServerNO serverno = new UiServerNO(ParseUtility.ReadInt32(bodyBytes, ref offset));
                UiClassID classid = (UiClassID)ParseUtility.ReadInt32(bodyBytes, ref offset);

                // Only the declared length is stored; no bytes after the twelve-byte header are
                // read here.
                Int32     objectLength = ParseUtility.ReadInt32(bodyBytes, ref offset);

                messageBody.MessageData.Add(serverno);
                messageBody.MessageData.Add(classid);
                messageBody.MessageData.Add(objectLength);

            }

            return messageBody;
        }
    }
}
