/*
 * Writes the body of command 0x00020012 as a count-prefixed list of ints taken from the first
 * message item; this class does not override ParseBody.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using WelneTro.UiMessage;
using WelneTro.UiMessageCommonStruct;

namespace WelneTro.UiMessageSerializer0002_0003
{
    class MessageBagSerializer0x00020012 : Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 0x00020012 }; }
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // The hard cast throws for any item that is not a List<int>. For [7] the stream gets 1
            // then 7, and an empty list writes only 0.
            List<int> connectIDs = (List<int>)bag.MessageData[0];
            ParseUtility.WriteObject(stream, connectIDs.Count);
            foreach (int id in connectIDs)
            {
                ParseUtility.WriteObject(stream, id);
            }
        }
    }
}
