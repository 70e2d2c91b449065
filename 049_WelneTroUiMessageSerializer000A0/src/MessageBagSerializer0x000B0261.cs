/*
 * Registers command 721505 (0x000B0261) and passes body parsing straight to the base Serializer.
 */
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;

namespace WelneTro.UiMessageSerializer000A_000B
{
    /// <summary>
    /// 多媒体查询
    /// </summary>
    public class MessageBagSerializer0x000B0261 : WelneTro.UiMessage.Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 721505 };
            }
        }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            // The result depends wholly on the base ParseBody implementation; no fields are read
            // here.
            return base.ParseBody(head, bodyBytes);
        }

     }
}
