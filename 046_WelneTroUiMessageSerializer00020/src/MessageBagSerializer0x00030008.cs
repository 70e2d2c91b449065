using System.IO;
using WelneTro.UiObject;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;

namespace WelneTro.UiMessageSerializer0002_0003
{
    /// <summary>
    /// UI的二维控件请求的响应。
    /// </summary>
    public class MessageBagSerializer0x00030008 : Serializer
    {
        /// <summary>
        /// 适配的命令ID。
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            // 196616 is 0x00030008 in hex.
            get { return new int[] { 196616 }; }
        }

        /// <summary>
        /// 格式化消息的体数据为UiMessageBag对象。
        /// </summary>
        /// <param name="head">消息头。</param>
        /// <param name="bodyBytes">消息的体。</param>
        /// <returns>消息包。</returns>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            // This reply carries no body data, so the bag holds only the head.
            return new UiMessageBag(head);
        }

        /// <summary>
        /// 序列化消息体。
        /// </summary>
        /// <param name="bag">消息包。</param>
        /// <param name="stream">存储体的流。</param>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // 协议体没有数据
        }
    }
}
