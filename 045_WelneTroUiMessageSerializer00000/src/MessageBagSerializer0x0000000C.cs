/*
 * Converts command 12 between bytes and a four-entry UiMessageBag: save mode, class id, sort flag
 * and server number. ParseBody reads them in that order from offset 0, and ToBytes writes them in
 * the same order. Parsing depends only on a non-null head, not on the result code. The flag goes
 * through the boolean read and write helpers rather than being stored as an int.
 */
using WelneTro.UiMessage;

namespace WelneTro.UiMessageSerializer0000_0001
{
    class MessageBagSerializer0x0000000C : Serializer
    {
        /// <summary>
        /// 该序列化器对象能够序列化的消息请求号列表.
        /// </summary>
        public override int[] SerializeCommandIDs { get { return new int[] { 12 }; } }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag messageBody = null;
            // A null head returns a null bag and bodyBytes is never read.
            if (head != null)
            {
                int offset = 0;
                var objectSaveMode = (UiObject.UiObjectSaveMode)ParseUtility.ReadInt32(bodyBytes, ref offset);
                // readState holds the class id, read as an int, and is stored at MessageData[1].
                var readState = (UiObject.UiClassID)ParseUtility.ReadInt32(bodyBytes, ref offset);
                bool sort = ParseUtility.ReadBoolean(bodyBytes, ref offset);
                var serverno = ParseUtility.ReadUiServerNO(bodyBytes, ref offset);

                messageBody = new UiMessageBag(head);
                messageBody.MessageData.Add(objectSaveMode);
                messageBody.MessageData.Add(readState);
                messageBody.MessageData.Add(sort);
                messageBody.MessageData.Add(serverno);
            }
            return messageBody;
        }

        /// <summary>
        /// 规则：
        /// 添加对象保存状态 ObjectSaveMode    int
        /// 添加类型 							UiClassID
        /// 添加是否排序
        /// 添加服务器编号 UiServerNO
        /// </summary>
        public override void ToBytes(UiMessageBag bag, System.IO.Stream stream)
        {
            var messageBody = bag;
            ParseUtility.WriteObject(stream, (int)messageBody.MessageData[0]);
            ParseUtility.WriteObject(stream, (UiObject.UiClassID)messageBody.MessageData[1]);
            ParseUtility.WriteObject(stream, (bool)bag.MessageData[2]);
            // The server-number slot accepts either a UiServerNO or a boxed int. The type test
            // picks the matching WriteObject overload, and any other type fails the int cast.
            if (messageBody.MessageData[3] is UiObject.UiServerNO)
            {
                ParseUtility.WriteObject(stream, (UiObject.UiServerNO)messageBody.MessageData[3]);
            }
            else
            {
                ParseUtility.WriteObject(stream, (int)messageBody.MessageData[3]);
            }          
        }
    }
}
