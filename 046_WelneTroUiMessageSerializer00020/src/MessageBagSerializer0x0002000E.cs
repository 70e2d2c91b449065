/*
 * Handles message 131086. Parsing ignores the body bytes and returns a bag holding only the head.
 * Serializing writes a single Int32 taken from the first MessageData item.
 */
using System.IO;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;
using WelneTro.UiObject;

namespace WelneTro.UiMessageSerializer0002_0003
{
    /// <summary>
    /// 请求发送单个控件值的消息体的序列化器。
    /// </summary>
    class MessageBagSerializer0x0002000E : Serializer
    {

        /// <summary>
        /// 格式化消息的体数据为UiMessageBag对象。
        /// </summary>
        /// <param name="head">消息头部。</param>
        /// <param name="bodyBytes">消息体。</param>
        /// <returns>消息包。</returns>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            return new UiMessageBag(head);
        }
        /// <summary>
        /// 适配的消息类型ID。
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 131086 }; }
        }

        /// <summary>
        /// 序列化消息体。
        /// </summary>
        /// <param name="bag">消息包。</param>
        /// <param name="stream">存储消息的流。</param>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // MessageData must hold at least one item and item 0 must be a boxed int. Otherwise
            // indexing or the cast throws before anything is written.
            var controlId =(int)( bag.MessageData[0]);
            ParseUtility.WriteObject(stream, controlId);
        }
    }
}
