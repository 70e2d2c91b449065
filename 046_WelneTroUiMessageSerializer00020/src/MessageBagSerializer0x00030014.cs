/*
 * Parses command 0x00030014 bodies into a dictionary from a string key, built from an object key's
 * class ID and ID, to the name objects listed under that key. Each of count groups lists some
 * object keys, followed by one size-prefixed name object. That object is appended to the list of
 * every key in the group.
 */
using System.Text;
using System.Collections.Generic;

using WelneTro.UiObject;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;

using WelneTro.UiMessageCommonStruct;

namespace WelneTro.UiMessageSerializer0002_0003
{
   public class MessageBagSerializer0x00030014 : Serializer
   {
      #region 实现接口

      public override int[] SerializeCommandIDs
      {
         get { return new int[] { 0x00030014 }; }
      }
      /// <summary>
      /// 消息包内容解析
      /// </summary>
      /// <param name="head">消息包包头</param>
      /// <param name="bodyBytes">消息包内容字节数组</param>
      /// <returns></returns>
      public override UiMessage.UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
      {
         UiMessage.UiMessageBag bag = new UiMessage.UiMessageBag(head);

         int byteIndex = 0;
         int count = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);
         Dictionary<string, List<UiNameObject>> result = new Dictionary<string, List<UiNameObject>>();
         for (int i = 0; i < count; i++)
         {
            int tmpCount = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);
            List<string> keys = new List<string>();
            for (int j = 0; j < tmpCount; j++)
            {
               UiMJobjectKey key = UiMessage.ParseUtility.ReadUiMJobjectKey(bodyBytes, ref byteIndex);
               // Class ID 12 with ID 3 gives the key "123".
               string okey = this.MakeKey(((UiClassID)key.ClassID), key.ID);
               keys.Add(okey);
               // A key already present keeps its list, so name objects from several groups build
               // up under it.
               if (result.ContainsKey(okey))
                  continue;
               result.Add(okey, new List<UiNameObject>());
            }
            int iLen = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);
            UiNameObject obj = UiMessage.ParseUtility.ReadUiNameObject(bodyBytes, ref byteIndex, iLen);
            // A key repeated within one group appears twice in keys, so the object is added to its
            // list twice.
            foreach (string okey in keys)
            {
               if (result.ContainsKey(okey))
               {
                  result[okey].Add(obj);
               }
            }
         }
         bag.MessageData.Add(result);
         return bag;
      }

      /// <summary>
      /// Appends the class ID's digits and then the ID's digits, with no separator.
      /// </summary>
      private string MakeKey(UiClassID classID, int id)
      {
         StringBuilder sb = new StringBuilder();
         sb.Append((int)classID);
         sb.Append(id);
         return sb.ToString();
      }

      #endregion

   }
}
