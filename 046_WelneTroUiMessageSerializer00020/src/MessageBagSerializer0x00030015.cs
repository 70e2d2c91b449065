/*
 * Parses command 196629 (0x00030015) into two items. The first is a list of UiMJobjectKey values
 * read after an int count; the second is one UiNameObject read from a byte length and the bytes
 * after it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Runtime.Serialization.Formatters.Binary;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using WelneTro.UiMessageCommonStruct;

namespace WelneTro.UiMessageSerializer0002_0003
{
    public class MessageBagSerializer0x00030015 : Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 196629 }; }
        }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag Bag = new UiMessageBag(head);

            int offset = 0;
            // A count of zero or less gives an empty key list, but the length and name object are
            // still read after it.
            int lstCount = ParseUtility.ReadInt32(bodyBytes, ref offset);
            List<UiMJobjectKey> uiMJokeyLst = new List<UiMJobjectKey>();
            for (int i = 0; i < lstCount; i++)
            {
                UiMJobjectKey uiMJobjectKey = ParseUtility.ReadUiMJobjectKey(bodyBytes, ref offset);
                    uiMJokeyLst.Add(uiMJobjectKey);
            }

            int bytesCount = ParseUtility.ReadInt32(bodyBytes, ref offset);
            // bytesCount is read just before the object and tells ReadUiNameObject how many bytes
            // belong to it.
            UiNameObject uiNameObject = ParseUtility.ReadUiNameObject(bodyBytes, ref offset, bytesCount);
            Bag.MessageData.Add(uiMJokeyLst);
            Bag.MessageData.Add(uiNameObject); 
            return Bag;
        }

        /// <summary>
        /// Joins the class number and the id as decimal text with no separator; for example, class
        /// 3 and id 12 give "312".
        /// </summary>
        private string MakeKey(UiClassID classID,int id)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append((int)classID);
            stringBuilder.Append(id);
            return stringBuilder.ToString();
        }
    }
}
