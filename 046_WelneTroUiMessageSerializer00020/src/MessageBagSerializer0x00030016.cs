/*
 * Handles command 196630 (0x00030016) by returning a bag that holds only the message head. The
 * body bytes are never read, and no ToBytes override is present.
 */
using System.Runtime.Serialization.Formatters.Binary;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using WelneTro.UiMessageCommonStruct;

namespace WelneTro.UiMessageSerializer0002_0003
{
    public class MessageBagSerializer0x00030016 : Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 196630 }; }
        }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            return new UiMessageBag(head);
        }
    }
}
