/*
 * Handles command 1245233 as a message with no body. Parsing keeps only the head and ignores
 * bodyBytes, and writing adds no bytes to the stream.
 */
using System.IO;

namespace WelneTro.UiMessageSerializer0012_0013
{
    // 0x00130031
    public class MessageBagSerializer0x00130031 : WelneTro.UiMessage.Serializer
    {
        public override WelneTro.UiMessage.UiMessageBag ParseBody(WelneTro.UiMessage.MessageHead head, byte[] bodyBytes)
        {
            WelneTro.UiMessage.UiMessageBag bag = new WelneTro.UiMessage.UiMessageBag(head);
            WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode);
            return bag;
        }

        public override int[] SerializeCommandIDs
        {
            get
            {
                int[] ret = new int[1];
                // 1245233 is 0x00130031 written in decimal.
                ret[0] = 1245233;
                return ret;
            }
        }

        /// <summary>
        /// The stream is left untouched, so this message goes out with an empty body.
        /// </summary>
        public override void ToBytes(WelneTro.UiMessage.UiMessageBag bag, Stream stream)
        {
            WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode);
        }
    }
}
