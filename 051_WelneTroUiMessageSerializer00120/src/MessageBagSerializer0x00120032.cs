/*
 * Reads this command's body as one string on a success code and writes a single identity taken
 * from bag index 0. On any other error code, ParseBody returns a head-only bag and ToBytes writes
 * nothing.
 */
using System.IO;

using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessageWorkStationStruct;
using MessageCommonStruct = WelneTro.MessageCommonStruct;


namespace WelneTro.UiMessageSerializer0012_0013
{
    public class MessageBagSerializer0x00120032 : UiMessage.Serializer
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
            // The body is read only when the code counts as success.
            if (WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(messageBag.Head.ErrorCode))
            {
                int position = 0;
                // The string lands at index 0, the only item this bag receives.
                messageBag.MessageData.Add(UiMessage.ParseUtility.ReadString(bodyBytes, ref position)); // 解析并添加节目单发布列表string
            }
            return messageBag;
        }


        /// <summary>
        /// 本序列化类支持操作码集合
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            // 1179698 is the decimal form of 0x00120032.
            get { return new int[] { 1179698 }; }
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
                // Index 0 must hold an identity when writing. This cast throws if it holds the
                // string ParseBody stores there.
                MessageCommonStruct.UiObjectIdentity droper = (MessageCommonStruct.UiObjectIdentity)messageBag.MessageData[0];
                UiMessage.ParseUtility.WriteObject(stream, droper);
            }
        }
 #endregion

    }

 }
