/*
 * Serializes message 131092 as two Int32 handles taken from the first two MessageData items.
 */
using System.IO;
using WelneTro.UiMessage;

namespace WelneTro.UiMessageSerializer0002_0003
{
    /// <summary>
    /// 请求发送触发数据的消息体的序列化器。
    /// </summary>
    public class MessageBagSerializer0x00020014
        : Serializer
    {
        /// <summary>
        /// 适配的消息类型ID。
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 131092 }; }
        }

        /// <summary>
        /// 序列化消息体。
        /// </summary>
        /// <param name="bag">消息包。</param>
        /// <param name="stream">存储消息的流。</param>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // With fewer than two items nothing is written, so the body stays empty instead of
            // throwing on a missing index.
            if(bag.MessageData.Count > 1)
            {
                // Item 0 is written before item 1, and both must be boxed ints or the casts throw.
                var iUIHandle = (int)(bag.MessageData[0]);
                ParseUtility.WriteObject(stream, iUIHandle);
                var iControlHandle = (int)(bag.MessageData[1]);
                ParseUtility.WriteObject(stream, iControlHandle);
            }
        }
    }
}
