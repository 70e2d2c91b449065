/*
 * Handles this command's body as one 32-bit count. ParseBody reads the count only for a success
 * code and leaves the bag empty otherwise. ToBytes writes index 0 whatever the code says.
 */
using System.IO;

using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessageWorkStationStruct;
using MessageCommonStruct = WelneTro.MessageCommonStruct;


namespace WelneTro.UiMessageSerializer0012_0013
{
    public class MessageBagSerializer0x00120010 : UiMessage.Serializer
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
            // Here the code comes from the head parameter, not from messageBag.Head.
            if (WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {
                int position = 0;
                // Only one integer is read, and no check compares it with the remaining bytes.
                int objectCount = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref position);
                messageBag.MessageData.Add(objectCount);
            }
            return messageBag;
        }


        /// <summary>
        /// 本序列化类支持操作码集合
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            // 1179664 is the decimal form of 0x00120010.
            get { return new int[] { 1179664 }; }
        }

        /// <summary>
        /// 本类序列化方法
        /// </summary>
        /// <param name="bag"></param>
        /// <param name="stream"></param>
        public override void ToBytes(UiMessage.UiMessageBag bag, Stream stream)
        {
            // This method has no error-code check, so the bag must still hold a boxed int at index
            // 0 even for a failure reply.
            int objectCount = (int)bag.MessageData[0];
            UiMessage.ParseUtility.WriteObject(stream, objectCount);
        }
 #endregion

    }

 }
