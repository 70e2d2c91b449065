/*
 * Serializes message 131093 as three Int32 values in order: form ID, control ID and a hidden flag,
 * read from the first three MessageData items.
 */
using System.IO;
using WelneTro.UiMessage;
using WelneTro.UiObject;

namespace WelneTro.UiMessageSerializer0002_0003
{
    /// <summary>
    /// 请求发送触发数据的消息体的序列化器。
    /// </summary>
    public class MessageBagSerializer0x00020015 : Serializer
    {
        /// <summary>
        /// 适配的消息类型ID。
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 131093 }; }
        }

        /// <summary>
        /// 序列化消息体。
        /// </summary>
        /// <param name="bag">消息包。</param>
        /// <param name="stream">存储消息的流。</param>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // The body is written only when at least three items exist. A bag with two or fewer
            // items yields an empty body.
            if (bag.MessageData.Count > 2)
            {
                var formID = (int)(bag.MessageData[0]);
                ParseUtility.WriteObject(stream, formID);

                var controlID = (int)(bag.MessageData[1]);
                ParseUtility.WriteObject(stream, controlID);

                // The hidden flag travels as an Int32, not a bool, so callers must store an int in
                // item 2 for the cast to succeed.
                var isHidden = (int)(bag.MessageData[2]);
                ParseUtility.WriteObject(stream, isHidden);
            }
        }
    }
}
