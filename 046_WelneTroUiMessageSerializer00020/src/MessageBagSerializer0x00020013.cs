/*
 * Serializes message 131091 with the same layout as message 131087. The body is the number of
 * DevicePointMsg entries in MessageData item 0, then each entry's DeviceID, PointIndex and Mask.
 * No ParseBody override is declared here, so parsing comes from the Serializer base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using WelneTro.UiMessage;
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiObject;

namespace WelneTro.UiMessageSerializer0002_0003
{
    /// <summary>
    /// 请求发送多个控件值的消息体的序列化器。
    /// </summary>
    public class MessageBagSerializer0x00020013 : Serializer
    {
        /// <summary>
        /// 适配的消息类型ID。
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 131091 }; }
        }

        /// <summary>
        /// 序列化消息体。
        /// </summary>
        /// <param name="bag">消息包。</param>
        /// <param name="stream">存储消息的流。</param>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            var nodes = bag.MessageData[0] as List<DevicePointMsg>;
            // For a list of two nodes, the body is the count 2 followed by six fields, three for
            // each node in list order.
            ParseUtility.WriteObject(stream, nodes.Count);
            foreach (var node in nodes)
            {
                ParseUtility.WriteObject(stream, node.DeviceID);
                ParseUtility.WriteObject(stream, node.PointIndex);
                ParseUtility.WriteObject(stream, node.Mask);
            }

        }
    }
}
