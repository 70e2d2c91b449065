/*
 * Parses command 196631 (0x00030017) into two parallel lists. For each counted entry it reads a
 * string, then a byte length and a UiNameObject of that length.
 */
using System.Collections.Generic;

using System.Runtime.Serialization.Formatters.Binary;
using WelneTro.UiMessage;
using WelneTro.UiObject;

namespace WelneTro.UiMessageSerializer0002_0003
{
    public class MessageBagSerializer0x00030017 : Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 196631 }; }
        }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag Bag = new UiMessageBag(head);

            // map id count
            int offset = 0;
            int mapCount = ParseUtility.ReadInt32(bodyBytes, ref offset);

            List<string> getMapFileNameLst = new List<string>();
            List<UiNameObject> uiNameObjectLst = new List<UiNameObject>();
            // Entry i fills index i of both lists, so the lists always end with equal length. A
            // count of 0 or less leaves both lists empty.
            for (int i = 0; i < mapCount; i++)
            {
                getMapFileNameLst.Add(ParseUtility.ReadString(bodyBytes, ref offset));
                int bytesCount = ParseUtility.ReadInt32(bodyBytes, ref offset);
                uiNameObjectLst.Add(ParseUtility.ReadUiNameObject(bodyBytes, ref offset, bytesCount));
            }

            // Names go in item 0 and name objects in item 1, matched by position.
            Bag.MessageData.Add(getMapFileNameLst);
            Bag.MessageData.Add(uiNameObjectLst);

            return Bag;
        }
    }
}
