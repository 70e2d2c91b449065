/*
 * Reads this command's body as one string and writes two 32-bit integers, then a counted set of
 * identities packed into 64-bit values. Both directions act only for a success code. Writing also
 * needs at least three bag items and a HashSet of identities at index 2; otherwise nothing is
 * written.
 */
using System.IO;
using System.Collections.Generic;

using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessageWorkStationStruct;
using MessageCommonStruct = WelneTro.MessageCommonStruct;


namespace WelneTro.UiMessageSerializer0012_0013
{
    public class MessageBagSerializer0x00120033 : UiMessage.Serializer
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
            // A failure code skips the body entirely.
            if (WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(messageBag.Head.ErrorCode))
            {
                int position = 0;
                // The single string becomes bag item 0.
                messageBag.MessageData.Add(UiMessage.ParseUtility.ReadString(bodyBytes, ref position)); // 设备服务器NoJson
            }
            return messageBag;
        }


        /// <summary>
        /// 本序列化类支持操作码集合
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            // 1179699 is the decimal form of 0x00120033.
            get { return new int[] { 1179699 }; }
        }

        /// <summary>
        /// 本类序列化方法
        /// </summary>
        /// <param name="bag"></param>
        /// <param name="stream"></param>
        public override void ToBytes(UiMessage.UiMessageBag bag, Stream stream)
        {
            UiMessage.UiMessageBag messageBag = bag;
            // The count check keeps the three index reads below in range. A bag with two or fewer
            // items writes nothing.
            if (WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode)
                && messageBag.MessageData.Count >= 3)
            {
                int c1 = (int)messageBag.MessageData[0];
                int c2 = (int)messageBag.MessageData[1];
                // A wrong type at index 2 yields null, and the integers already taken from indexes
                // 0 and 1 are then never written.
                HashSet<MessageCommonStruct.UiObjectIdentity> date = messageBag.MessageData[2] as HashSet<MessageCommonStruct.UiObjectIdentity>;
                if (date != null)
                {
                    UiMessage.ParseUtility.WriteObject(stream, c1);//partitionID
                    UiMessage.ParseUtility.WriteObject(stream, c2);//periodID
                    // The set size comes before the values, so a reader knows how many values to
                    // read. An empty set writes a zero count and no values.
                    UiMessage.ParseUtility.WriteObject(stream, date.Count);
                    foreach (var item in date)
                    {
                        // ClassId fills the upper 32 bits and Id the lower. For example, ClassId 4
                        // and Id 1 give 17179869185.
                        long itemCombine = ((long)item.ClassId << 32 | item.Id);
                        UiMessage.ParseUtility.WriteObject(stream, itemCombine);
                    }
                }
            }
        }
 #endregion

    }

 }
