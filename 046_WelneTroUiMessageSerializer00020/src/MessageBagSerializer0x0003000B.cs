/*
 * Parses command 0x0003000B bodies into two MessageData items: an int, then a string read from the
 * bytes after it. The head's error code is not checked, and ToBytes writes nothing.
 */
using System.IO;
using WelneTro.UiMessage;

namespace WelneTro.UiMessageSerializer0002_0003
{
   //搜索点对元素定义中的二级目录，Second value 是-1，位分组读整数的时候
   class MessageBagSerializer0x0003000B : UiMessage.Serializer
   {
      #region 实现接口
      public override UiMessage.UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
      {
         //结构如下：
         //pid(4个字节)  + pidname 

         UiMessage.UiMessageBag tagUserInterpretationListBag = new UiMessage.UiMessageBag(head);

         int byteIndex = 0;


         tagUserInterpretationListBag.MessageData.Add(UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex));
         // The string starts right after the 4-byte int, at byteIndex 4.
         tagUserInterpretationListBag.MessageData.Add(UiMessage.ParseUtility.ReadString(bodyBytes, ref byteIndex));


         return tagUserInterpretationListBag;
      }

      public override int[] SerializeCommandIDs
      {
         get { return new int[] { 0x0003000B }; }
      }
      public override void ToBytes(UiMessage.UiMessageBag bag, Stream stream)
      {
      }
      #endregion
   }
}
