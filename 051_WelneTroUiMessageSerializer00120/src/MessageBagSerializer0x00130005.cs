/*
 * Carries this command's body as a single string at bag index 0, read and written only when the
 * head's error code counts as success. On any other error code, ParseBody returns a head-only bag
 * and ToBytes writes nothing.
 */
using System.IO;

using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessageWorkStationStruct;
using MessageCommonStruct = WelneTro.MessageCommonStruct;


namespace WelneTro.UiMessageSerializer0012_0013
{
    public class MessageBagSerializer0x00130005 : UiMessage.Serializer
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
            // The body is skipped on a failure code.
            if (WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(messageBag.Head.ErrorCode))
            {
                int position = 0;
                // The string is read from the body's first byte and becomes the bag's only item.
                messageBag.MessageData.Add(UiMessage.ParseUtility.ReadString(bodyBytes, ref position)); // 解析并添加发布单开始时间节点
            }
            return messageBag;
        }


        /// <summary>
        /// 本序列化类支持操作码集合
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            // 1245189 is the decimal form of 0x00130005.
            get { return new int[] { 1245189 }; }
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

                // Index 0 must be a string; any other type makes this cast throw.
                UiMessage.ParseUtility.WriteObject(stream, (string)messageBag.MessageData[0]);
            }
        }
 #endregion

    }

 }
