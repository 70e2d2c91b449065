/*
 * Parses command 0x0003001B bodies into one MessageData item, a list of MjObjectKeyAndSubClassID.
 * Each counted entry is an object key followed by a sub-class ID int.
 */
using System.Collections.Generic;
using WelneTro.UiMessage;

using WelneTro.UiObject;
namespace WelneTro.UiMessageSerializer0002_0003
{
   public class MessageBagSerializer0x0003001B : Serializer
   {

      #region 实现接口

      public override int[] SerializeCommandIDs
      {
         get { return new int[] { 0x0003001B }; }
      }

      public override UiMessage.UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
      {
         //结构如下：
         //数量 + 术语 +subclass

         UiMessage.UiMessageBag mjObjectMessageBag = new UiMessage.UiMessageBag(head);

         int byteIndex = 0;
         // The head's error code is not checked. A count of zero or less yields an empty list.
         int count = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);
         System.Collections.Generic.List<UiMessageCommonStruct.MjObjectKeyAndSubClassID> result = new System.Collections.Generic.List<UiMessageCommonStruct.MjObjectKeyAndSubClassID>();
         for (int i = 0; i < count; i++)
         {
            UiMessageCommonStruct.MjObjectKeyAndSubClassID item = new UiMessageCommonStruct.MjObjectKeyAndSubClassID();
            // The key read advances byteIndex past its bytes, so the sub-class ID follows
            // directly.
            UiMJobjectKey key = UiMessage.ParseUtility.ReadUiMJobjectKey(bodyBytes, ref byteIndex);
            item.MjClass = key;
            item.SubClassID = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);
            result.Add(item);
         }
         mjObjectMessageBag.MessageData.Add(result);
         return mjObjectMessageBag;
      }
      #endregion
   }
}
