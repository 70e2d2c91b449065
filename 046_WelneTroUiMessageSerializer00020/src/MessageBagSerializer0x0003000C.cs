/*
 * Parses command 0x0003000C bodies into one MessageData item, a List<UiNameObject>, when the
 * head's error code counts as success. The body is a reserved int and a count, then count entries.
 * Each entry is a size int followed by a name object of that size. ToBytes writes nothing.
 */
using System.Collections.Generic;
using System.IO;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;
using WelneTro.UiObject;
namespace WelneTro.UiMessageSerializer0002_0003
{
   class MessageBagSerializer0x0003000C : UiMessage.Serializer
   {
      #region 实现接口
      /// <summary>
      /// 消息包内容解析
      /// </summary>
      /// <param name="head"></param>
      /// <param name="bodyBytes"></param>
      /// <returns></returns>
      public override UiMessage.UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
      {

         //结构如下：
         //保留(4个字节) + al2count(4个字节) + size（4个字节）+ al2（size个字节）
         UiMessage.UiMessageBag bag = new UiMessage.UiMessageBag(head);

         // On failure no list is added, so readers must not assume MessageData holds item 0.
         if (ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
         {
            int byteIndex = 0;
            List<UiNameObject> result = new List<UiNameObject>();
            // The reserved int is read only to move byteIndex past it, and its value is dropped.
            UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);
            int count = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);
            for (int i = 0; i < count; i++)
            {
               // Each entry carries its own size, so objects of different lengths can follow one
               // another.
               int size = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);
               UiNameObject obj = UiMessage.ParseUtility.ReadUiNameObject(bodyBytes, ref byteIndex, size);
               result.Add(obj);
            }
            bag.MessageData.Add(result);
         }
         return bag;
      }

      public override int[] SerializeCommandIDs
      {
         get { return new int[] { 0x0003000C }; }
      }
      public override void ToBytes(UiMessage.UiMessageBag bag, Stream stream)
      {
      }
      #endregion

   }



}
