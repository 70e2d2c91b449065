using System.IO;
using WelneTro.UiMessage;

namespace WelneTro.UiMessageSerializer0002_0003
{
    /// <summary>
    /// 请求插入控件的消息体的序列化器。
    /// </summary>
    public class MessageBagSerializer0x00020008
        : Serializer
    {
        /// <summary>
        /// 适配的消息类型ID。
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            // 131080 is 0x00020008 in hex.
            get { return new int[] { 131080 }; }
        }

        /// <summary>
        /// 格式化消息的体数据为UiMessageBag对象。
        /// </summary>
        /// <param name="head">消息头部。</param>
        /// <param name="bodyBytes">消息体。</param>
        /// <returns>消息包。</returns>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            // Returns null rather than a bag, so callers that parse this ID must handle a null
            // result.
            return null;
        }

        /// <summary>
        /// 序列化消息体。
        /// </summary>
        /// <param name="bag">消息包。</param>
        /// <param name="stream">存储消息的流。</param>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // 没有数据
        }
    }
}
