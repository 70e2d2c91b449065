using System;
using System.Collections.Generic;
using System.IO;

using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;

namespace WelneTro.UiMessageSerializer0008_0009
{
    /// <summary>
    /// Handles the transaction-begin request, which is sent but never parsed.
    /// </summary>
    public class MessageBagSerializer0x00080001 : Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 0x00080001 };
            }
        }

        public override WelneTro.UiMessage.UiMessageBag ParseBody(WelneTro.UiMessage.MessageHead head, byte[] bodyBytes)
        {
            // No reply body is parsed for this command.
            return null;
        }

        public override void ToBytes(WelneTro.UiMessage.UiMessageBag bag, System.IO.Stream stream)
        {
            // MessageData[0] must be a string, and it is written as the whole body. Any
            // exception here is passed on to the caller.
            ParseUtility.WriteObject(stream, (string)bag.MessageData[0]);
        }
    }
}
