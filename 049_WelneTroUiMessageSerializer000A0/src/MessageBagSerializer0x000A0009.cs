/*
 * Builds the outgoing body for command 655369 (0x000A0009) from MessageData: two ints from slots 0
 * and 1, then the byte arrays in slots 2 and 3.
 */
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;

namespace WelneTro.UiMessageSerializer000A_000B
{
    /// <summary>
    /// 应用资源下载
    /// </summary>
    public class MessageBagSerializer0x000A0009 : WelneTro.UiMessage.Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 655369 };
            }
        }

        public override void ToBytes(UiMessageBag bag, System.IO.Stream stream)
        {
            ParseUtility.WriteObject(stream, (int)bag.MessageData[0]);
            ParseUtility.WriteObject(stream, (int)bag.MessageData[1]);
            ParseUtility.WriteObject(stream, ((byte[])bag.MessageData[2]));
            // Unlike 0x000A0008, slot 3 here is a second byte array rather than a long, so bags
            // built for one command cannot be sent with the other.
            ParseUtility.WriteObject(stream, ((byte[])bag.MessageData[3]));

        }

    }
}
