/*
 * Builds the outgoing body for command 655368, which is 0x000A0008 as in the class name. It writes
 * two ints, a byte array and a long, taken from MessageData slots 0 to 3.
 */
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;

namespace WelneTro.UiMessageSerializer000A_000B
{
    /// <summary>
    /// 应用资源申请下载
    /// </summary>
    public class MessageBagSerializer0x000A0008 : WelneTro.UiMessage.Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 655368 };
            }
        }

        public override void ToBytes(UiMessageBag bag, System.IO.Stream stream)
        {
            // Write order is the wire order, so the bag's slots must be filled in exactly this
            // sequence and with these types, or the casts fail.
            ParseUtility.WriteObject(stream, (int)bag.MessageData[0]);
            ParseUtility.WriteObject(stream, (int)bag.MessageData[1]);
            ParseUtility.WriteObject(stream, ((byte[])bag.MessageData[2]));
            ParseUtility.WriteObject(stream, ((long)bag.MessageData[3]));

        }

    }
}
