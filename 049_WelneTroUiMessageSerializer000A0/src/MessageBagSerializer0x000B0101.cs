/*
 * Handles the reply to command 721153 (0x000B0101) by returning a bag that holds only the head.
 */
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;

namespace WelneTro.UiMessageSerializer000A_000B
{
    /// <summary>
    /// 警航员心跳
    /// </summary>
   public class MessageBagSerializer0x000B0101 : WelneTro.UiMessage.Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 721153 };
            }
        }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);
            // The success branch is empty, so the body is never read and the outcome is known only
            // from ErrorCode.
            if(ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode)==true)
            {
            }
            return bag;
        }

    }
}
