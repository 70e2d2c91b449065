/*
 * Parses the response body of message 196634 into a list of UiNameObject entries, stored as the
 * single MessageData item. The body is read only when the head's ErrorCode counts as success.
 * Otherwise the bag holds no data items at all. Each entry is an Int32 length followed by that
 * many bytes, which are handed to ParseUtility.ReadUiNameObject.
 */
using System.Collections.Generic;
using System.IO;
using WelneTro.UiObject;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;

namespace WelneTro.UiMessageSerializer0002_0003
{
    /// <summary>
    /// UI的控件请求的响应。
    /// </summary>
    public class MessageBagSerializer0x0003001A : Serializer
    {
        /// <summary>
        /// 适配的命令ID。
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 196634 }; }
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
            var paths = new List<UiNameObject>();
            // On failure MessageData stays empty, so consumers must check the error code before
            // reading item 0.
            if (ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {
                int offset = 0;
                // 一共有几个Form
                int count = ParseUtility.ReadInt32(bodyBytes, ref offset);
                // Each entry needs at least its 4-byte length prefix, so a count above the
                // remaining bytes divided by 4 cannot fit. For example, 12 remaining bytes allow
                // at most 3 entries. A negative count passes this check, and the loop then reads
                // nothing.
                if (count > (bodyBytes.Length - offset) / 4)
                    throw new InvalidDataException("消息体数据长度不足。");
                for (int i = 0; i < count; i++)
                {
                    int strLength = ParseUtility.ReadInt32(bodyBytes, ref offset);
                    // The length is compared against the remaining bytes rather than offset +
                    // strLength, so no overflowing sum is formed. Negative lengths are rejected.
                    if (strLength < 0 || strLength > bodyBytes.Length - offset)
                        throw new InvalidDataException("消息体数据长度不足。");
                    // Form的desp字符串
                    paths.Add(ParseUtility.ReadUiNameObject(bodyBytes, ref offset, strLength));
                }
                // On success the list is added even when count is 0, giving an empty list as item
                // 0.
                bag.MessageData.Add(paths);
            }
            return bag;
        }
    }
}
