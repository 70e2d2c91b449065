/*
 * Serializes message 131094 from six positional MessageData items. It writes two UiClassID values
 * around a parent handle, then two description length fields, then a byte array after its own
 * length prefix. Every item is indexed and cast directly with no count check. A short list or a
 * wrong type therefore throws partway, after the earlier fields have already been written to the
 * stream.
 */
using System.IO;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using WelneTro.MessageCommonStruct;

namespace WelneTro.UiMessageSerializer0002_0003
{
    /// <summary>
    /// 请求发送触发数据的消息体的序列化器。
    /// </summary>
    public class MessageBagSerializer0x00020016 : Serializer
    {
        /// <summary>
        /// 适配的消息类型ID。
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 131094 }; }
        }

        /// <summary>
        /// 序列化消息体。
        /// </summary>
        /// <param name="bag">消息包。</param>
        /// <param name="stream">存储消息的流。</param>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // The UiClassID values are passed to WriteObject as the enum type, so their encoding
            // is whatever ParseUtility.WriteObject does for that type.
            var newObjClassID = (UiClassID)(bag.MessageData[0]);
            ParseUtility.WriteObject(stream, newObjClassID);

            int parentIUIHandle = (int)(bag.MessageData[1]);
            ParseUtility.WriteObject(stream, parentIUIHandle);

            UiClassID ctlClassID = (UiClassID)(bag.MessageData[2]);
            ParseUtility.WriteObject(stream, ctlClassID);

            // Items 3 and 4 are written exactly as stored and are not derived from the byte array
            // in item 5.
            int ctlDespLength = (int)(bag.MessageData[3]);
            ParseUtility.WriteObject(stream, ctlDespLength);

            int ctlDespFullLength = (int)(bag.MessageData[4]);
            ParseUtility.WriteObject(stream, ctlDespFullLength);

            // The length prefix is read from the same array written next, so it always matches the
            // number of bytes that follow.
            int bytesLength = ((byte[])(bag.MessageData[5])).Length;
            ParseUtility.WriteObject(stream, bytesLength);

            byte[] bs = (byte[])(bag.MessageData[5]);
            ParseUtility.WriteObject(stream, bs);
        }
    }
}
