/*
 * Parses command 0x0003000D bodies into a dictionary from object identity with server number to
 * custom alarm, when the head's error code counts as success. Each of oidCount entries is an
 * identity, a data length and that many raw bytes. Those bytes are pinned and handed as a pointer
 * and length to CreateDevicePointCustomAlarm. ToBytes writes nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WelneTro.UiMessage;
using UiMessage = WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;
using WelneTro.UiObject;
namespace WelneTro.UiMessageSerializer0002_0003
{
   class MessageBagSerializer0x0003000D : UiMessage.Serializer
   {

      #region 实现接口
      public override int[] SerializeCommandIDs
      {
         get { return new int[] { 0x0003000D }; }
      }

      public override UiMessage.UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
      {
         //结构如下：oidCount（4B）+ serverNo(4B)+ oid（4B）+ size（4B）+ 实际的自定义告警结构：size（Byte） + Count (4B) + X (TagCustomAlarm27.size())
         UiMessage.UiMessageBag bag = new UiMessage.UiMessageBag(head);
         if (ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
         {
            int byteIndex = 0;
            int oidCount = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);
            Dictionary<UiObjectIdentityWithServerNO, UiDevicePointCustomAlarm> result = new Dictionary<UiObjectIdentityWithServerNO, UiDevicePointCustomAlarm>();
            for (int i = 0; i < oidCount; i++)
            {
               // Reading the identity also advances byteIndex, so the data length comes next.
               UiObjectIdentityWithServerNO oid = UiMessage.ParseUtility.ReadUiObjectIdentityWithServerNO(bodyBytes, ref byteIndex);
               int dataLength = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);
               // Rejects negative lengths and lengths past the end of the body before any copy.
               // The subtraction form avoids int overflow.
               if (dataLength < 0 || dataLength > bodyBytes.Length - byteIndex)
               {
                  throw new ArgumentOutOfRangeException("bodyBytes");
               }
               unsafe
               {
                  byte[] rawData = UiMessage.ParseUtility.ReadByteArray(bodyBytes, ref byteIndex, dataLength);//拿到当前数组的首地址
                  // fixed pins rawData so pData stays valid while the factory reads it. The
                  // pointer is only good inside this block.
                  fixed (byte* pData = rawData)
                  {
                     UiDevicePointCustomAlarm cusAlarm = UiDevicePointCustomAlarm.CreateDevicePointCustomAlarm((IntPtr)pData, rawData.Length);//传递一个bufferptr
                     // A null alarm is dropped. For a repeated identity only the first alarm is
                     // kept, though its bytes are still consumed.
                     if (cusAlarm != null)
                     {
                        if (!result.ContainsKey(oid))
                        {
                           result.Add(oid, cusAlarm);
                        }
                     }
                  }
               }
            }
            bag.MessageData.Add(result);
         }
         return bag;
      }

      public override void ToBytes(UiMessage.UiMessageBag bag, Stream stream)
      {
      }
      #endregion


   }

}
