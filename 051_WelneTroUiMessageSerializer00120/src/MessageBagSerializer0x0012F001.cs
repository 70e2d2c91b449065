/*
 * Carries two identities in this command's body, stored at bag indexes 0 and 1. Both ParseBody and
 * ToBytes act only when the head's error code counts as success. ParseBody reads both identities
 * with one cursor before adding either to the bag, and ToBytes writes them in the same order.
 */
using System.IO;

using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessageWorkStationStruct;
using MessageCommonStruct = WelneTro.MessageCommonStruct;


namespace WelneTro.UiMessageSerializer0012_0013
{
    public class MessageBagSerializer0x0012F001 : UiMessage.Serializer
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
            // The cursor is declared before the check, but it is only used inside the success
            // branch.
            int position = 0;

            // On a failure code the bag keeps only its head.
            if (WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {
                MessageCommonStruct.UiObjectIdentity operations = UiMessage.ParseUtility.ReadUiObjectIdentity(bodyBytes, ref position); // 读取操作码
                MessageCommonStruct.UiObjectIdentity words = UiMessage.ParseUtility.ReadUiObjectIdentity(bodyBytes, ref position);// 读取口令

                // Both items are added only after both reads finish, so the bag is never left with
                // a lone first identity.
                messageBag.MessageData.Add(operations);
                messageBag.MessageData.Add(words);
            }
            return messageBag;
        }


        /// <summary>
        /// 本序列化类支持操作码集合
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            // 1241089 is the decimal form of 0x0012F001.
            get { return new int[] { 1241089 }; }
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
                MessageCommonStruct.UiObjectIdentity operations = (MessageCommonStruct.UiObjectIdentity)bag.MessageData[0]; // 读取操作码
                MessageCommonStruct.UiObjectIdentity words = (MessageCommonStruct.UiObjectIdentity)bag.MessageData[1]; // 读取口令
                // The order matches ParseBody: the first identity, then the second.
                UiMessage.ParseUtility.WriteObject(stream, operations);
                UiMessage.ParseUtility.WriteObject(stream, words);

            }
          
        }
 #endregion

    }

 }
