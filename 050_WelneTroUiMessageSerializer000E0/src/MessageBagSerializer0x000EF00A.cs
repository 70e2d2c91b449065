/*
 * Holds four client-to-server serializers. Each reads its fields from the body in a fixed order
 * and writes them back in the same order, so ParseBody and ToBytes of a class must change
 * together. None of them looks at the head's CommandID, so both ids of a paired class share one
 * layout. Values sit in MessageData by index. ToBytes uses exact casts, so a slot holding another
 * type, such as a boxed long where an int is expected, throws InvalidCastException.
 */
using System.Collections.Generic;
using System.IO;
using WelneTro.UiMessage;

namespace WelneTro.UiMessageSerializer000E_000F
{
    /// <summary>
    /// Registers (0x000EF00A) or unregisters (0x000EF00B) the notices a client wants: a count,
    /// then the message ids. MessageData: [0] List&lt;int&gt;.
    /// </summary>
    public class MessageBagSerializer0x000EF00A : Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 0x000EF00A, 0x000EF00B }; }
        }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);
            int offset = 0;
            // The count is not checked against the body length; a count of zero or below reads
            // nothing more and yields an empty list.
            int count = ParseUtility.ReadInt32(bodyBytes, ref offset);
            List<int> messageIDs = new List<int>();
            for (int i = 0; i < count; i++)
            {
                messageIDs.Add(ParseUtility.ReadInt32(bodyBytes, ref offset));
            }
            // The list is added even when empty, so MessageData always has exactly one entry after
            // parsing.
            bag.MessageData.Add(messageIDs);
            return bag;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            List<int> messageIDs = (List<int>)bag.MessageData[0];
            // The count goes first so ParseBody knows how many ids follow: ids { 0x000EF001,
            // 0x000EF002 } go out as 2, 0x000EF001, 0x000EF002. A null slot 0 throws
            // NullReferenceException here.
            ParseUtility.WriteObject(stream, messageIDs.Count);
            foreach (int messageID in messageIDs)
            {
                ParseUtility.WriteObject(stream, messageID);
            }
        }
    }

    /// <summary>
    /// Tells the server whether the client receives events and alarms: two bools in that order.
    /// </summary>
    public class MessageBagSerializer0x000EF00D : Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 0x000EF00D }; }
        }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);
            int offset = 0;
            // Slot 0 holds the events flag and slot 1 the alarms flag; swapping these reads would
            // swap their meaning.
            bag.MessageData.Add(ParseUtility.ReadBoolean(bodyBytes, ref offset));
            bag.MessageData.Add(ParseUtility.ReadBoolean(bodyBytes, ref offset));
            return bag;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            ParseUtility.WriteObject(stream, (bool)bag.MessageData[0]);
            ParseUtility.WriteObject(stream, (bool)bag.MessageData[1]);
        }
    }

    /// <summary>
    /// Confirms (0x000EF0E1) or ends (0x000EF0E2) an alarm: the alarm id as a ulong, then the
    /// user name, password and description.
    /// </summary>
    public class MessageBagSerializer0x000EF0E1 : Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 0x000EF0E1, 0x000EF0E2 }; }
        }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);
            int offset = 0;
            // The alarm id is read as an unsigned 64-bit value, so ToBytes needs a boxed ulong in
            // slot 0; a boxed long fails the cast.
            bag.MessageData.Add(ParseUtility.ReadUInt64(bodyBytes, ref offset));
            bag.MessageData.Add(ParseUtility.ReadString(bodyBytes, ref offset));
            bag.MessageData.Add(ParseUtility.ReadString(bodyBytes, ref offset));
            bag.MessageData.Add(ParseUtility.ReadString(bodyBytes, ref offset));
            return bag;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            ParseUtility.WriteObject(stream, (ulong)bag.MessageData[0]);
            ParseUtility.WriteObject(stream, (string)bag.MessageData[1]);
            ParseUtility.WriteObject(stream, (string)bag.MessageData[2]);
            ParseUtility.WriteObject(stream, (string)bag.MessageData[3]);
        }
    }

    /// <summary>
    /// Asks for the history alarms: two doubles and the most alarms wanted, as 0x000E0003 writes
    /// them; the alarms come back as 0x000EF001.
    /// </summary>
    public class MessageBagSerializer0x000EF0E3 : Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 0x000EF0E3 }; }
        }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);
            int offset = 0;
            // The two doubles go in slots 0 and 1 and the wanted alarm count in slot 2, the same
            // order in which ToBytes writes them.
            bag.MessageData.Add(ParseUtility.ReadDouble(bodyBytes, ref offset));
            bag.MessageData.Add(ParseUtility.ReadDouble(bodyBytes, ref offset));
            bag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref offset));
            return bag;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            ParseUtility.WriteObject(stream, (double)bag.MessageData[0]);
            ParseUtility.WriteObject(stream, (double)bag.MessageData[1]);
            ParseUtility.WriteObject(stream, (int)bag.MessageData[2]);
        }
    }
}
