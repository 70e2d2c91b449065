/*
 * Handles this command, whose body carries no fields. ParseBody returns a bag holding only the
 * head, and ToBytes writes nothing, whatever the error code.
 */
using System.IO;

using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessageWorkStationStruct;
using MessageCommonStruct = WelneTro.MessageCommonStruct;


namespace WelneTro.UiMessageSerializer0012_0013
{
    public class MessageBagSerializer0x00120011 : UiMessage.Serializer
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
            // The success branch is empty, so bodyBytes is never read for any code.
            if (WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {
            }
            return messageBag;
        }


        /// <summary>
        /// 本序列化类支持操作码集合
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            // 1179665 is the decimal form of 0x00120011.
            get { return new int[] { 1179665 }; }
        }

        /// <summary>
        /// 本类序列化方法
        /// </summary>
        /// <param name="bag"></param>
        /// <param name="stream"></param>
        public override void ToBytes(UiMessage.UiMessageBag bag, Stream stream)
        {
            // Both branches leave the stream untouched. The check only decides between two ways of
            // doing nothing.
            if (WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode))
            {
            }
        }
 #endregion

    }

 }
