/*
 * Handles message 131087. The outgoing body is a count followed by one DeviceID, PointIndex and
 * Mask triple for each DevicePointMsg in MessageData item 0. Parsing keeps only the head.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using WelneTro.UiMessage;
using WelneTro.UiMessageCommonStruct;

namespace WelneTro.UiMessageSerializer0002_0003
{
    /// <summary>
    /// 请求读取点控件的消息体的序列化器。
    /// </summary>
    public class MessageBagSerializer0x0002000F
        : Serializer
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
            get { return new int[] { 131087 }; }
        }

        /// <summary>
        /// 序列化消息体。
        /// </summary>
        /// <param name="bag">消息包。</param>
        /// <param name="stream">存储消息的流。</param>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // Item 0 must be a List<DevicePointMsg>. Any other value makes the as cast return
            // null, and nodes.Count then throws NullReferenceException.
            var nodes = bag.MessageData[0] as List<DevicePointMsg>;
            // Writing the count first tells the reader how many triples follow. An empty list
            // writes only the count 0.
            ParseUtility.WriteObject(stream, nodes.Count);
            foreach (var node in nodes)
            {
                // The three fields are written in this order for each node, so changing the order
                // changes the wire layout.
                ParseUtility.WriteObject(stream, node.DeviceID);
                ParseUtility.WriteObject(stream, node.PointIndex);
                ParseUtility.WriteObject(stream, node.Mask);
            }
        }
    }
}
