/*
 * Parses the reply to command 721155 (0x000B0103). On success it reads a string followed by a
 * length-prefixed byte array and stores them in MessageData slots 0 and 1; on failure the bag
 * holds only the head.
 */
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;

namespace WelneTro.UiMessageSerializer000A_000B
{
    /// <summary>
    /// Turbo申请更新
    /// </summary>
    public class MessageBagSerializer0x000B0103 : WelneTro.UiMessage.Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 721155 };
            }
        }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);
            if (ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode) == true)
            {
                int bodyOffset = 0;

                string somePath = ParseUtility.ReadString(bodyBytes, ref bodyOffset);
                // count is the byte length of the array that follows, and ReadByteArray takes
                // exactly that many bytes after the string.
                int count = ParseUtility.ReadInt32(bodyBytes, ref bodyOffset);
                byte[] tempArray = ParseUtility.ReadByteArray(bodyBytes, ref bodyOffset, count);

                bag.MessageData.Add(somePath);
                bag.MessageData.Add(tempArray);
            }
            return bag;
        }

    }
}
