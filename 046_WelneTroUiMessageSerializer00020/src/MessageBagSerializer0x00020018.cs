/*
 * Serializes message 131096 as a form ID followed by a hidden flag, both Int32 values from
 * MessageData items 0 and 1.
 */
using System.IO;
using WelneTro.UiMessage;

namespace WelneTro.UiMessageSerializer0002_0003
{
    /// <summary>
    /// 请求发送触发数据的消息体的序列化器。
    /// </summary>
    public class MessageBagSerializer0x00020018 : Serializer
    {
        /// <summary>
        /// 适配的消息类型ID。
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 131096 }; }
        }

        /// <summary>
        /// 序列化消息体。
        /// </summary>
        /// <param name="bag">消息包。</param>
        /// <param name="stream">存储消息的流。</param>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // No count check guards these reads, so both items must be present and must be boxed
            // ints.
            var formID = (int)(bag.MessageData[0]);
            ParseUtility.WriteObject(stream, formID);

            // The fields carry no tags, so their position alone tells them apart and the form ID
            // must stay first.
            var isHidden = (int)(bag.MessageData[1]);
            ParseUtility.WriteObject(stream, isHidden);
        }
    }
}
