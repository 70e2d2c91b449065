/*
 * Serializes command 17 as one int, the result count from MessageData[0]. The entry must be a
 * boxed int, or the cast throws. ParseBody is not overridden in this class.
 */
using System.IO;
using WelneTro.UiMessage;

namespace WelneTro.UiMessageSerializer0000_0001
{
    public class MessageBagSerializer0x00000011 : Serializer
    {
        /// <summary>
        /// 该序列化器对象能够序列化的消息请求号列表.
        /// </summary>
        public override int[] SerializeCommandIDs { get { return new int[] { 17 }; } }

        /// <summary>
        /// 规则：
        /// 添加结果数量  int
        /// </summary>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            ParseUtility.WriteObject(stream, (int)bag.MessageData[0]);
        }
    }
}
