/*
 * Builds the body for command 131082 (0x0002000A) from three int values in the first three message
 * items. An incoming body is turned into a bag that holds only the head.
 */
using System.Collections.Generic;

using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using WelneTro.UiMessage;

namespace WelneTro.UiMessageSerializer0002_0003
{
    class MessageBagSerializer0x0002000A : Serializer
    {
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            // bodyBytes is never read, so the returned bag carries no values from the body.
            UiMessageBag Bag = new UiMessageBag(head);

            return Bag;
        }
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 131082 }; }
        }
       
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // With fewer than three items nothing is written and the body stays empty; items past
            // index 2 are ignored.
            if (bag.MessageData.Count >= 3)
            {
                ParseUtility.WriteObject(stream, (int)bag.MessageData[0]);
                ParseUtility.WriteObject(stream, (int)bag.MessageData[1]);
                ParseUtility.WriteObject(stream, (int)bag.MessageData[2]);
            }
        }

    }

}
