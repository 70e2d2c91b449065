/*
 * For command 131099 (0x0002001B), writes three values in fixed order: an int, a UiClassID and a
 * bool, taken from message items 0, 1 and 2.
 */
using System.Collections.Generic;

using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using WelneTro.UiMessageCommonStruct;

namespace WelneTro.UiMessageSerializer0002_0003
{
    public class MessageBagSerializer0x0002001B : Serializer
    {
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // Each item must hold exactly the type it is cast to, or the unboxing cast throws
            // before the rest is written.
            ParseUtility.WriteObject(stream, (int)bag.MessageData[0]);
            ParseUtility.WriteObject(stream, (UiClassID)bag.MessageData[1]);
            ParseUtility.WriteObject(stream, (bool)bag.MessageData[2]);
        }
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 131099 }; }
        }
    }
}
