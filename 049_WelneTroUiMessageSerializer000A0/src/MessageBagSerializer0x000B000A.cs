/*
 * Parses the heartbeat reply, command 720906 (0x000B000A), by ignoring the body entirely; the
 * returned bag carries only the head, whatever ErrorCode says.
 */
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;

namespace WelneTro.UiMessageSerializer000A_000B
{
    /// <summary>
    /// 心跳
    /// </summary>
   public class MessageBagSerializer0x000B000A : WelneTro.UiMessage.Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 720906 };
            }
        }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            return new UiMessageBag(head);
        }

    }
}
