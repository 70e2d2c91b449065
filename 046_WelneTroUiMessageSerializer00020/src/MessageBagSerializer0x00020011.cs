/*
 * Writes command 0x00020011 as a count followed by each int from a list, and turns incoming bodies
 * into a bag holding only the head.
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
    class MessageBagSerializer0x00020011 : Serializer
    {
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            return new UiMessageBag(head);
        }

        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 0x00020011 }; }
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // The first item must be a List<int>. The hard cast throws for any other type, and a
            // null item throws at Count.
            List<int> priIDs = (List<int>)bag.MessageData[0];
            // The count goes first so a reader knows how many values follow. For [5, 9] the stream
            // gets 2, 5, 9, and an empty list writes only 0.
            ParseUtility.WriteObject(stream, priIDs.Count);
            foreach (int id in priIDs)
            {
                ParseUtility.WriteObject(stream, id);
            }
        }
    }
}
