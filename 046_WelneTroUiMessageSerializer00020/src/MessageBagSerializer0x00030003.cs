/*
 * Serializer for command 0x00030003, which handles snapshot data in both directions and acts only
 * when the head's error code counts as success. ParseBody reads two ints, a snap type and a size.
 * It then reads a raw byte block for type 1 or a string for type 2; for other types it skips that
 * many bytes and stores an empty string. Last comes a length-prefixed trailing byte block. ToBytes
 * writes the two ints and the snap type, a length-prefixed block from item 3 chosen by snap type,
 * then a length-prefixed block from item 4 or 5.
 */
using System;
using System.IO;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;


namespace WelneTro.UiMessageSerializer0002_0003
{
   class MessageBagSerializer0x00030003 : UiMessage.Serializer
   {
      #region 实现接口
      public override UiMessage.UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
      {
         //结构如下：
         //nSnapType(4个字节) + nLastOne(4个字节) + 01：RawData长度(4个字节) + 01：RawData（长度为01）
         //                              +
         //                              02：ClassParameter长度(4个字节) + 02：ClassParameter字符串（长度为02：ClassParameter长度) + 01：RawData长度(4个字节) + 01：RawData（长度为01）

         UiMessage.UiMessageBag realtimeSnapShotBag = new UiMessage.UiMessageBag(head);

         int byteIndex = 0;
         // On a failed error code no data is added and the bag carries only the head.
         if (ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
         {
            realtimeSnapShotBag.MessageData.Add(UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex));
            realtimeSnapShotBag.MessageData.Add(UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex));
            int snaptype = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);
            // MessageData order after parsing: int, int, snap type, payload, trailing length,
            // trailing bytes.
            realtimeSnapShotBag.MessageData.Add(snaptype);

            int nRawSize = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);//结构中和ClassParameter平级的一个结构，与 02：ClassParameter长度(4个字节)相同
            if (snaptype == 1)//Raw
            {
               // Checks the size before reading so a bad size throws instead of reading past the
               // body.
               CheckLength(bodyBytes, byteIndex, nRawSize);
               realtimeSnapShotBag.MessageData.Add(UiMessage.ParseUtility.ReadByteArray(bodyBytes, ref byteIndex, nRawSize));
            }
            else if (snaptype == 2)//Classparameter datatype:Undefined value
            {
               realtimeSnapShotBag.MessageData.Add(UiMessage.ParseUtility.ReadString(bodyBytes, ref byteIndex));
            }
            else
            {
               CheckLength(bodyBytes, byteIndex, nRawSize);
               // Unknown snap types still advance past their payload so the trailing length is
               // read from the right place.
               byteIndex += nRawSize;
               realtimeSnapShotBag.MessageData.Add("");
            }
            int nLastOne = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);
            realtimeSnapShotBag.MessageData.Add(nLastOne);
            // The trailing length is checked the same way, for example a 20-byte body at index 16
            // allows lengths 0 to 4.
            CheckLength(bodyBytes, byteIndex, nLastOne);
            realtimeSnapShotBag.MessageData.Add(UiMessage.ParseUtility.ReadByteArray(bodyBytes, ref byteIndex, nLastOne));
         }
         return realtimeSnapShotBag;
      }

      /// <summary>
      /// Throws ArgumentOutOfRangeException when a length is negative or runs past the end of the
      /// body from byteIndex. Comparing against Length - byteIndex, rather than adding length to
      /// byteIndex, keeps a huge length from overflowing int.
      /// </summary>
      private static void CheckLength(byte[] bodyBytes, int byteIndex, int length)
      {
         if (length < 0 || length > bodyBytes.Length - byteIndex)
         {
            throw new ArgumentOutOfRangeException("bodyBytes");
         }
      }

      public override int[] SerializeCommandIDs
      {
         get { return new int[] { 0x00030003 }; }
      }
      public override void ToBytes(UiMessage.UiMessageBag bag, Stream stream)
      {
         // A failed error code writes nothing at all, not even the two leading ints.
         if (ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode))
         {
            //结构如下：
            //clientID_HIID：	DWORD
            //clientID_LOIID：	DWORD
            //SnapType：	DWORD
            // 01：nRawSize：  DWORD
            // 01：Rawdata: 	NTByte
            //										+
            // 02：nClassParaSize：DWORD
            // 02：ClassParameter: 	ntchar
            // 03：PidSize: DWORD
            // 03：PidData：  NTByte

            UiMessage.ParseUtility.WriteObject(stream, (int)bag.MessageData[0]);
            UiMessage.ParseUtility.WriteObject(stream, (int)bag.MessageData[1]);
            int snaptype = (int)bag.MessageData[2];
            UiMessage.ParseUtility.WriteObject(stream, snaptype);

            // With only three items, nothing is written after the snap type.
            if (bag.MessageData.Count > 3)
            {
               switch (snaptype)
               {
                  // Snap types 0 and 1 both take item 3 as a byte array. Types other than 0 to 2
                  // write no item 3 block but still reach the trailing block below.
                  case 0:
                  case 1:
                     {
                        byte[] bytes = bag.MessageData[3] as byte[];
                        if (bytes != null)
                        {
                           UiMessage.ParseUtility.WriteObject(stream, bytes.Length);
                           UiMessage.ParseUtility.WriteObject(stream, bytes);
                        }
                     }
                     break;
                  case 2:
                     {
                        string bytes = bag.MessageData[3] as string;
                        if (bytes != null)
                        {
                           // The length written is the byte count returned by GetBytesV3, not the
                           // string's character count.
                           byte[] rawDatabytes = UiMessage.ParseUtility.GetBytesV3(bytes);
                           UiMessage.ParseUtility.WriteObject(stream, rawDatabytes.Length);
                           UiMessage.ParseUtility.WriteObject(stream, rawDatabytes);
                        }
                     }
                     break;
               }
               if (bag.MessageData.Count >= 5)
               {
                  // In a bag laid out as ParseBody builds it, item 4 is the int length, so the as
                  // cast gives null and the bytes come from item 5. A bag built with the trailing
                  // bytes at item 4 uses them directly.
                  byte[] bytes = bag.MessageData[4] as byte[] ?? (bag.MessageData.Count >= 6 ? bag.MessageData[5] as byte[] : null);
                  if (bytes != null)
                  {
                     UiMessage.ParseUtility.WriteObject(stream, bytes.Length);
                     UiMessage.ParseUtility.WriteObject(stream, bytes);
                  }
               }
            }
         }
      }
      #endregion

   }



}
