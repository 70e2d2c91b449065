/*
 * Parses command 0x0003000F bodies into one MessageData item, a List<DevicePointMsgReturn> with
 * one entry per result, in body order. The head's error code is not checked. Each result starts
 * with an error code. A zero code is followed by a size, a name object of that size, a count and
 * that many object keys. A non-zero code has no further bytes and yields an entry with a null name
 * object.
 */
using System.Collections.Generic;
using System.IO;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiObject;
namespace WelneTro.UiMessageSerializer0002_0003
{
   public class MessageBagSerializer0x0003000F : Serializer
   {


      #region 实现接口
      public override int[] SerializeCommandIDs
      {
         get { return new int[] { 0x0003000F }; }
      }

      public override UiMessage.UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
      {
         UiMessage.UiMessageBag bag = new UiMessage.UiMessageBag(head);

         int byteIndex = 0;

         int ReturnResultCount = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);

         List<DevicePointMsgReturn> DevicePointMsgReturnList = new List<DevicePointMsgReturn>();


         for (int i = 0; i < ReturnResultCount; i++)
         {

            int ErrorCode = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);

            DevicePointMsgReturn DevicePointMsgReturnItem = new DevicePointMsgReturn();
            // The code is stored as a ResponseError, while the branch below tests the raw int
            // against 0.
            DevicePointMsgReturnItem.ErrorCode = (ResponseError)ErrorCode;


            if (ErrorCode == 0)
            {

               int itemSize = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);

               UiNameObject NameObject = UiMessage.ParseUtility.ReadUiNameObject(bodyBytes, ref byteIndex, itemSize);


               int NewestAlarmCount = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);

               // MjObjectKey stays null, not empty, when the alarm count is zero or negative, so
               // readers must handle null.
               List<UiMJobjectKey> MjObjectKey = null;

               if (NewestAlarmCount > 0)
               {
                  MjObjectKey = new List<UiMJobjectKey>();
               }

               // Each key read advances byteIndex, so the next result starts right after the last
               // key.
               for (int ij = 0; ij < NewestAlarmCount; ij++)
               {
                  UiMJobjectKey key = UiMessage.ParseUtility.ReadUiMJobjectKey(bodyBytes, ref byteIndex);

                  MjObjectKey.Add(key);




               }

               DevicePointMsgReturnItem.NameObject = NameObject;
               DevicePointMsgReturnItem.MjObjectKey = MjObjectKey;
               DevicePointMsgReturnList.Add(DevicePointMsgReturnItem);

            }
            else
            {

               // Failed results are still added, keeping their error code, so the list has one
               // entry per result.
               DevicePointMsgReturnItem.NameObject = null;
               DevicePointMsgReturnList.Add(DevicePointMsgReturnItem);


            }
         }
         bag.MessageData.Add(DevicePointMsgReturnList);
         return bag;
      }

      public override void ToBytes(UiMessage.UiMessageBag bag, Stream stream)
      {
      }

      #endregion

   }

}
