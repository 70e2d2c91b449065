/*
 * Reads and writes this command's body as a single identity kept at bag index 0, with no check of
 * the head's error code in either direction.
 */
using System.IO;

using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessageWorkStationStruct;
using MessageCommonStruct = WelneTro.MessageCommonStruct;


namespace WelneTro.UiMessageSerializer0012_0013
{
    public class MessageBagSerializer0x0012000C : UiMessage.Serializer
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
            // Only one value is read, so position is never used after this call. The body may hold
            // more bytes than the identity; those are ignored.
            int position = 0;
            // 粗时间段内的精时间段标识
            MessageCommonStruct.UiObjectIdentity detailPeriod = UiMessage.ParseUtility.ReadUiObjectIdentity(bodyBytes, ref position);
            // Index 0 is the only slot ToBytes reads.
            messageBag.MessageData.Add(detailPeriod);
         
            return messageBag;
        }


        /// <summary>
        /// 本序列化类支持操作码集合
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            // 1179660 is the decimal form of 0x0012000C.
            get { return new int[] { 1179660 }; }
        }

        /// <summary>
        /// 本类序列化方法
        /// </summary>
        /// <param name="bag"></param>
        /// <param name="stream"></param>
        public override void ToBytes(UiMessage.UiMessageBag bag, Stream stream)
        {
            // 粗时间段内的精时间段标识
            MessageCommonStruct.UiObjectIdentity detailPeriod = (MessageCommonStruct.UiObjectIdentity)bag.MessageData[0];
            // The stream receives just the identity, with no count or length before it.
            UiMessage.ParseUtility.WriteObject(stream, detailPeriod);
           
        }
 #endregion

    }

 }
