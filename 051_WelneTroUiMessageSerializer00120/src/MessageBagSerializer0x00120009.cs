/*
 * Converts one UI message body between a byte array and a UiMessageBag's MessageData list. The
 * body holds an identity, an int, a DateTime, two more ints and a counted list of identities.
 * ParseBody reads these fields in order through ParseUtility, sharing one position cursor, and
 * appends them to MessageData at indexes 0 to 5. ToBytes casts the same indexes back and writes
 * them in the same order. The two methods must stay in step, since adding, removing or reordering
 * a field in one alone shifts every later index or field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;

namespace WelneTro.UiMessageSerializer0012_0013
{
    // 0x00120009
    public class MessageBagSerializer0x00120009 : WelneTro.UiMessage.Serializer
    {
        public override WelneTro.UiMessage.UiMessageBag ParseBody(WelneTro.UiMessage.MessageHead head, byte[] bodyBytes)
        {
            WelneTro.UiMessage.UiMessageBag bag = new WelneTro.UiMessage.UiMessageBag(head);
            WelneTro.MessageCommonStruct.UiObjectIdentity identity;
            System.Collections.Generic.List<WelneTro.MessageCommonStruct.UiObjectIdentity> identities;
            int count;
            int temp_2;
            System.DateTime temp_3;
            int temp_4;
            // Every read passes position by ref, so the order of the reads below is the order of
            // the fields in the body; swapping two reads changes which bytes each field is read
            // from.
            int position = 0;
            identity = WelneTro.UiMessage.ParseUtility.ReadUiObjectIdentity(bodyBytes, ref position);
            temp_2 = WelneTro.UiMessage.ParseUtility.ReadInt32(bodyBytes, ref position);
            temp_3 = WelneTro.UiMessage.ParseUtility.ReadDateTime(bodyBytes, ref position);
            temp_4 = WelneTro.UiMessage.ParseUtility.ReadInt32(bodyBytes, ref position);
            int temp_value_120009 = WelneTro.UiMessage.ParseUtility.ReadInt32(bodyBytes, ref position);
            identities = new System.Collections.Generic.List<WelneTro.MessageCommonStruct.UiObjectIdentity>();
            {
                // The list is preceded by its element count; a count of zero or less skips the
                // loop and leaves identities empty.
                count = WelneTro.UiMessage.ParseUtility.ReadInt32(bodyBytes, ref position);
                for (int i = 0; i < count; i++)
                {
                    identities.Add(WelneTro.UiMessage.ParseUtility.ReadUiObjectIdentity(bodyBytes, ref position));
                }
            }
            // The order of these Add calls fixes the MessageData indexes that ToBytes casts from.
            bag.MessageData.Add(identity);
            bag.MessageData.Add(temp_2);
            bag.MessageData.Add(temp_3);
            bag.MessageData.Add(temp_4);
            bag.MessageData.Add(temp_value_120009);
            bag.MessageData.Add(identities);
            return bag;
        }

        public override int[] SerializeCommandIDs
        {
            get
            {
                int[] ret = new int[1];
                // The only command ID this serializer reports.
                ret[0] = 1179657;
                return ret;
            }
        }

        public override void ToBytes(WelneTro.UiMessage.UiMessageBag bag, Stream stream)
        {
            WelneTro.MessageCommonStruct.UiObjectIdentity identity = (WelneTro.MessageCommonStruct.UiObjectIdentity)(bag.MessageData[0]);
            System.Collections.Generic.List<WelneTro.MessageCommonStruct.UiObjectIdentity> identities;
            int count;
            // An entry of another type, or null, at indexes 1 to 4 makes these unboxing casts
            // throw.
            int temp_2 = (int)(bag.MessageData[1]);
            System.DateTime temp_3 = (System.DateTime)(bag.MessageData[2]);
            int temp_4 = (int)(bag.MessageData[3]);
            int temp_value_120009 = (int)(bag.MessageData[4]);
            WelneTro.UiMessage.ParseUtility.WriteObject(stream, identity);
            WelneTro.UiMessage.ParseUtility.WriteObject(stream, temp_2);
            WelneTro.UiMessage.ParseUtility.WriteObject(stream, temp_3);
            WelneTro.UiMessage.ParseUtility.WriteObject(stream, temp_4);
            WelneTro.UiMessage.ParseUtility.WriteObject(stream, temp_value_120009);
            count = 0;
            // The as cast gives null for a null entry or one of another type; count then stays 0
            // and no items are written, so the body still carries a count.
            identities = bag.MessageData[5] as System.Collections.Generic.List<WelneTro.MessageCommonStruct.UiObjectIdentity>;
            if (identities != null)
            {
                count = identities.Count;
            }
            WelneTro.UiMessage.ParseUtility.WriteObject(stream, count);
            if (identities != null)
            {
                foreach (WelneTro.MessageCommonStruct.UiObjectIdentity item in identities)
                {
                    WelneTro.UiMessage.ParseUtility.WriteObject(stream, item);
                }
            }

        }
    }
}
