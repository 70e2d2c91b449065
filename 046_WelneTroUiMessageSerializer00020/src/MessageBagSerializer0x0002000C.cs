/*
 * Handles command 131084 (0x0002000C). ToBytes writes the first two message items as ints in list
 * order, and ParseBody returns a head-only bag without reading the body.
 */
using System.Collections.Generic;

using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using WelneTro.UiMessage;
using WelneTro.UiObject;

namespace WelneTro.UiMessageSerializer0002_0003
{
    class MessageBagSerializer0x0002000C : Serializer
    {
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag Bag = new UiMessageBag(head);

            return Bag;
        }
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 131084 }; }
        }
       
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // Both items must be boxed ints. The bag needs at least two items or the second index
            // throws, and later items are not written.
            ParseUtility.WriteObject(stream, (int)bag.MessageData[0]);
            ParseUtility.WriteObject(stream, (int)bag.MessageData[1]);
        }
    }
}
