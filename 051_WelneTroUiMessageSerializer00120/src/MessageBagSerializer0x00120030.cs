/*
 * Reads this command's body as a single string, but writes a different shape: an identity, then a
 * set of identities given as a count and one combined 64-bit value each. Both directions act only
 * when the head's error code counts as success. When writing, index 0 must be an identity and
 * index 1 a HashSet of identities.
 */
using System.IO;
using System.Collections.Generic;

using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessageWorkStationStruct;
using MessageCommonStruct = WelneTro.MessageCommonStruct;


namespace WelneTro.UiMessageSerializer0012_0013
{
    public class MessageBagSerializer0x00120030 : UiMessage.Serializer
    {
        #region --命令序列化方法--
        /// <summary>
        /// 数据序列化方法
        /// </summary>
        /// <param name="head"></param>
        /// <param name="bodyBytes"></param>
        /// <returns></returns>
        public override UiMessage.UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
        {
            UiMessage.UiMessageBag messageBag = new UiMessage.UiMessageBag(head);
            // A failure code leaves MessageData empty.
            if (WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(messageBag.Head.ErrorCode))
            {
                int position = 0;
                // The string is stored as read. It is not split or decoded into separate items
                // here.
                messageBag.MessageData.Add(UiMessage.ParseUtility.ReadString(bodyBytes, ref position)); // 解析并添加媒体文件状态列表
            }
            return messageBag;
        }


        /// <summary>
        /// 本序列化类支持操作码集合
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            // 1179696 is the decimal form of 0x00120030.
            get { return new int[] { 1179696 }; }
        }

        /// <summary>
        /// 本类序列化方法
        /// </summary>
        /// <param name="bag"></param>
        /// <param name="stream"></param>
        public override void ToBytes(UiMessage.UiMessageBag bag, Stream stream)
        {
            if (WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode))
            {
                UiMessage.UiMessageBag messageBag = bag;
                MessageCommonStruct.UiObjectIdentity player = (MessageCommonStruct.UiObjectIdentity)messageBag.MessageData[0];
                // The as cast gives null rather than throwing when index 1 is missing its expected
                // type. Index 0 is cast directly and throws on a mismatch.
                HashSet<MessageCommonStruct.UiObjectIdentity> date = messageBag.MessageData[1] as HashSet<MessageCommonStruct.UiObjectIdentity>;
                // If the set is null, nothing at all is written, not even the identity read just
                // above.
                if (date != null)
                {
                    UiMessage.ParseUtility.WriteObject(stream, player);
                    UiMessage.ParseUtility.WriteObject(stream, date.Count);
                    // HashSet gives no fixed enumeration order, so the values may come out in any
                    // order. The count written before them tells a reader how many values follow.
                    foreach (var item in date)
                    {
                        // ClassId is widened to long and moved into the upper 32 bits, and Id
                        // fills the lower bits. For example, ClassId 2 and Id 5 give 2 << 32 | 5 =
                        // 8589934597.
                        long itemCombine = ((long)item.ClassId << 32 | item.Id);
                        UiMessage.ParseUtility.WriteObject(stream, itemCombine);
                    }
                }
            }
        }
 #endregion

    }

 }
