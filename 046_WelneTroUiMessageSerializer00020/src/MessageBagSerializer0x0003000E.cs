/*
 * Parses command 0x0003000E bodies into a HashSet<int> from a counted run of int values, when the
 * head's error code counts as success. ToBytes writes nothing.
 */
using System.Collections.Generic;
using System.IO;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;
namespace WelneTro.UiMessageSerializer0002_0003
{
   class MessageBagSerializer0x0003000E : UiMessage.Serializer
   {
      #region 实现接口

      public override int[] SerializeCommandIDs
      {
         get { return new int[] { 0x0003000E }; }
      }
      /// <summary>
      /// 消息包内容解析
      /// </summary>
      /// <param name="head">消息包包头</param>
      /// <param name="bodyBytes">消息包内容字节数组</param>
      /// <returns></returns>
      public override UiMessage.UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
      {
         //结构如下：
         //Count(4个字节) + TagWDevice(TagCount个字节)

         UiMessage.UiMessageBag tagCountBag = new UiMessage.UiMessageBag(head);

         // On failure no set is added, and the bag carries only the head.
         if (ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
         {
            int byteIndex = 0;
            HashSet<int> result = new HashSet<int>();
            int count = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);
            for (int i = 0; i < count; i++)
            {
               // The HashSet drops duplicates. A body with count 3 and values 5, 5, 7 yields {5,
               // 7}, though all 12 value bytes are read.
               result.Add(UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex));
            }
            tagCountBag.MessageData.Add(result);
         }
         return tagCountBag;
      }

      public override void ToBytes(UiMessage.UiMessageBag bag, Stream stream)
      {
      }

      #endregion

   }


}
