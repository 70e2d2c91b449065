/*
 * Handles the reply to command 721154 (0x000B0102) by returning a bag that holds only the head.
 */
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;

namespace WelneTro.UiMessageSerializer000A_000B
{
    /// <summary>
    /// PDA上传登陆执勤情况
    /// </summary>
    public class MessageBagSerializer0x000B0102: WelneTro.UiMessage.Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 721154 };
            }
        }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);
            // Nothing is parsed on success either, so consumers get no MessageData items and rely
            // on ErrorCode alone.
            if(ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode)==true)
            {
            }
            return bag;
        }

    }
}
