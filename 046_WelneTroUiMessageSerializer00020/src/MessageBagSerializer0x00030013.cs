/*
 * Parses command 0x00030013 bodies into a List<int> with one value per counted entry, without
 * checking the head's error code.
 */
using WelneTro.UiMessage;

namespace WelneTro.UiMessageSerializer0002_0003
{
   public class MessageBagSerializer0x00030013 : Serializer
   {

      #region 实现接口
      public override int[] SerializeCommandIDs
      {
         get { return new int[] { 0x00030013 }; }
      }

      public override UiMessage.UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
      {
         UiMessage.UiMessageBag mjObjectIdListBag = new UiMessage.UiMessageBag(head);

         int byteIndex = 0;

         int count = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);

         System.Collections.Generic.List<int> result = new System.Collections.Generic.List<int>();

         for (int i = 0; i < count; i++)
         {
            int errorCode = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);
            // A zero error code is followed by the value. Any other code has no value bytes and is
            // stored as -1, so list positions still match the entries in the body.
            if (errorCode == 0)
            {
               int value = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);
               result.Add(value);
            }
            else
            {
               result.Add(-1);
            }
         }
         mjObjectIdListBag.MessageData.Add(result);
         return mjObjectIdListBag;
      }
      #endregion

   }
}
