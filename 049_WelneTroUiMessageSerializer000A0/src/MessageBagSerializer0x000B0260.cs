/*
 * Handles the generic acknowledge command. ParseBody wraps the received header in a new
 * UiMessageBag and reads nothing from bodyBytes, whatever ResultCodeEnumJudgeHelper says about
 * head.ErrorCode. Any status the caller needs is therefore in the header alone.
 */
using WelneTro.UiMessage;

namespace WelneTro.UiMessageSerializer000A_000B
{
    /// <summary>
    /// 协议序列化器
    /// </summary>
    [MessageSerializerAttribute]
    public class MessageBagSerializer0x000B0260 : Serializer
    {
        /// <summary>
        /// 对应的命令编号，首先4位指示是否压包,第二位指示包是否是出错反馈包,后两位为ID业务模块号，后四位为具体的序号
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { (int)CommandID.acknowledge };
            }
        }

        /// <summary>
        /// 解析数据，无数据
        /// </summary>
        /// <param name="head">消息头</param>
        /// <param name="bodyBytes">消息体字节数组</param>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);

            if (MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {

            }

            return bag;
        }
    }
}
