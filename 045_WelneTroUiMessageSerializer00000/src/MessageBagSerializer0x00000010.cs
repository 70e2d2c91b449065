/*
 * Serializes command 16 as a single int taken from MessageData[0].
 */
using System.IO;

using WelneTro.UiMessage;

namespace WelneTro.UiMessageSerializer0000_0001
{
    /// <summary>
    /// StartTransaactionWriteRequest
    /// </summary>
    public class MessageBagSerializer0x00000010 : Serializer
    {
        /// <summary>
        /// 该序列化器对象能够序列化的消息请求号列表.
        /// </summary>
        public override int[] SerializeCommandIDs { get { return new int[] { 16 }; } }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            UiMessageBag messageBody = bag;
            int data = 0;
            // The value is parsed from its string form, so a boxed int or the string "42" both
            // work. Text that is not an integer makes TryParse fail, and then nothing is written.
            if(int.TryParse(messageBody.MessageData[0].ToString(), out data))
            ParseUtility.WriteObject(stream, data);

         }
    }
}
