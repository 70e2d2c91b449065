/*
 * Converts the body of message 131075 between raw bytes and the positional MessageData list of a
 * UiMessageBag. ParseBody first reads two Int32 values. When the body is longer than 8 bytes, it
 * then reads an Int32 type code that decides which length-prefixed fields follow. CheckLength
 * guards byte-array reads against lengths that are negative or run past the buffer end. ToBytes
 * writes the first three items as Int32 values. For type codes 0, 1 and 2 it then adds a
 * length-prefixed payload from item 3 and an optional length-prefixed byte array from item 4.
 */
using System.IO;
using WelneTro.UiObject;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;

namespace WelneTro.UiMessageSerializer0002_0003
{
    /// <summary>
    /// 请求插入控件的消息体的序列化器。
    /// </summary>
    class MessageBagSerializer0x00020003 : Serializer
    {

        /// <summary>
        /// 格式化消息的体数据为UiMessageBag对象。
        /// </summary>
        /// <param name="head">消息头部。</param>
        /// <param name="bodyBytes">消息体。</param>
        /// <returns>消息包。</returns>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            var bag = new UiMessageBag(head);
            // The offset is passed by ref to every ParseUtility read, so each read continues where
            // the previous one stopped.
            int offset = 0;
            bag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref offset));
            bag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref offset));
            // A body of 8 bytes or fewer holds only the two leading Int32 values, so the bag then
            // ends with two data items.
            if (bodyBytes.Length > 8)
            {
                var bt = ParseUtility.ReadInt32(bodyBytes, ref offset);
                bag.MessageData.Add(bt);
                // Types 0 and 1 carry two length-prefixed byte blocks, and each length is added to
                // MessageData before its bytes, so a full parse of these types yields seven items.
                if (bt == 1 || bt == 0)
                {
                    int beginLen = ParseUtility.ReadInt32(bodyBytes, ref offset);
                    // The length is checked before the read. A length larger than the bytes
                    // remaining, such as 20 with only 12 left, throws InvalidDataException instead
                    // of reading beyond the array.
                    CheckLength(bodyBytes, offset, beginLen);
                    bag.MessageData.Add(beginLen);
                    bag.MessageData.Add(ParseUtility.ReadByteArray(bodyBytes, ref offset, beginLen));

                    int executingLen = ParseUtility.ReadInt32(bodyBytes, ref offset);
                    CheckLength(bodyBytes, offset, executingLen);
                    bag.MessageData.Add(executingLen);
                    bag.MessageData.Add(ParseUtility.ReadByteArray(bodyBytes, ref offset, executingLen));
                }
                else if (bt == 2)
                {
                    int descpLen = ParseUtility.ReadInt32(bodyBytes, ref offset);
                    bag.MessageData.Add(descpLen);
                    // ParseUtility.ReadString reads the string from the current offset, and
                    // descpLen is only stored in the bag.
                    bag.MessageData.Add(ParseUtility.ReadString(bodyBytes, ref offset));

                    int actionLen = ParseUtility.ReadInt32(bodyBytes, ref offset);
                    CheckLength(bodyBytes, offset, actionLen);
                    bag.MessageData.Add(actionLen);
                    bag.MessageData.Add(ParseUtility.ReadByteArray(bodyBytes, ref offset, actionLen));
                }
            }

            // The untouched raw body is kept on the bag next to the parsed values.
            bag.SourceBodyData = bodyBytes;
            return bag;
        }

        private static void CheckLength(byte[] bodyBytes, int offset, int length)
        {
            // The length is compared against the remaining byte count rather than against offset +
            // length, so the sum is never computed and cannot overflow int.
            if (length < 0 || length > bodyBytes.Length - offset)
                throw new InvalidDataException("消息体数据长度不足。");
        }
        /// <summary>
        /// 适配的消息类型ID。
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 131075 };
            }
        }
        /// <summary>
        /// 序列化消息体。
        /// </summary>
        /// <param name="bag">消息包。</param>
        /// <param name="stream">存储消息的流。</param>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            var iUIHandle = (int)(bag.MessageData[0]);
            ParseUtility.WriteObject(stream, iUIHandle);
            var controlId = (int)(bag.MessageData[1]);
            ParseUtility.WriteObject(stream, controlId);
            var type = (int)(bag.MessageData[2]);
            ParseUtility.WriteObject(stream, type);

            // A bag with only three items ends the body after the three Int32 values.
            if (bag.MessageData.Count > 3)
            {
                // A type code other than 0, 1 or 2 writes nothing from item 3.
                switch (type)
                {
                    case (int)EventPerfromType.ActionTypeMsg: // 1 action是字节流
                    case (int)EventPerfromType.ActionType: // 0
                        var bytesAction = bag.MessageData[3] as byte[];
                        if (bytesAction != null)
                        {
                            // The length goes first so the reader knows how many bytes follow. If
                            // item 3 is null or not a byte array, neither the length nor the bytes
                            // are written.
                            ParseUtility.WriteObject(stream, bytesAction.Length);
                            ParseUtility.WriteObject(stream, bytesAction);
                        }
                        break;
                    case (int)EventPerfromType.ActionTypeWindowsShow:// 2 action是String
                        var action = bag.MessageData[3] as string;
                        if (action != null)
                        {
                            // GetBytesV3 turns the string into bytes, so the prefix is the byte
                            // count, not the character count.
                            byte[] actionBytes = ParseUtility.GetBytesV3(action);
                            ParseUtility.WriteObject(stream, actionBytes.Length);       // action的长度
                            ParseUtility.WriteObject(stream, actionBytes);
                        }
                        break;
                }
                // Item 4 is written only when it exists and is a byte array. Otherwise it is
                // skipped with no marker in the stream.
                if (bag.MessageData.Count >= 5)
                {
                    var preMetaData = bag.MessageData[4] as byte[];// 不带偏移量的preMetaData
                    if (preMetaData != null)
                    {
                        ParseUtility.WriteObject(stream, preMetaData.Length);
                        ParseUtility.WriteObject(stream, preMetaData);
                    }
                }
            }
        }
    }
}
