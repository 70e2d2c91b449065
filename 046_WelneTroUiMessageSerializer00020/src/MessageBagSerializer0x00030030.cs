/*
 * Parses the body of message 196656 into a list of Int32 page IDs, stored as the only MessageData
 * item. The body is a count followed by that many Int32 values.
 */
using System.Collections.Generic;
using System.IO;
using WelneTro.UiObject;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;

namespace WelneTro.UiMessageSerializer0002_0003
{
    /// <summary>
    /// UI的参数设置信息。
    /// </summary>
    public class MessageBagSerializer0x00030030
        : Serializer
    {
        /// <summary>
        /// 适配的命令ID。
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 196656 }; }
        }

        /// <summary>
        /// 格式化消息的体数据为UiMessageBag对象。
        /// </summary>
        /// <param name="head">消息头。</param>
        /// <param name="bodyBytes">消息的体。</param>
        /// <returns>消息包。</returns>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            var bag = new UiMessageBag(head);
            var pageIds = new List<int>();
            // A body shorter than 4 bytes has no room for the count, so the bag gets an empty list
            // instead of failing.
            if (bodyBytes.Length >= 4)
            {
                int offset = 0;
                var num = ParseUtility.ReadInt32(bodyBytes, ref offset);
                // Every ID takes 4 bytes, so with 8 bytes after the count the limit is 2. A larger
                // count throws before any ID is read, and a negative count reads nothing.
                if (num > (bodyBytes.Length - offset) / 4)
                    throw new InvalidDataException("消息体数据长度不足。");
                for (int i = 0; i < num; i++)
                    pageIds.Add(ParseUtility.ReadInt32(bodyBytes, ref offset));
            }
            // The list is added whenever parsing does not throw, so item 0 is always present for
            // callers.
            bag.MessageData.Add(pageIds);
            return bag;
        }
    }
}
