/*
 * Parses command 0x0003000A bodies: a size int followed by a name object spanning that many bytes,
 * stored as the single MessageData item. The head's error code is not checked, and ToBytes writes
 * nothing.
 */
using System.IO;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;
using WelneTro.UiObject;
namespace WelneTro.UiMessageSerializer0002_0003
{
   //搜索点对元素定义
   class MessageBagSerializer0x0003000A : UiMessage.Serializer
   {
      #region 实现接口
      public override UiMessage.UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
      {
         //结构如下：
         //nsize(4个字节)  + oneTermInterpretation的Buffer（nsize个字节） （老UiMessage、MjObjectTreeItem的UiBuffer字节数组）
         UiMessage.UiMessageBag tagUserInterpretationListBag = new UiMessage.UiMessageBag(head);

         int byteIndex = 0;
         int size = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);
         // The size read first tells ReadUiNameObject how many bytes belong to the object.
         UiNameObject nameObject = UiMessage.ParseUtility.ReadUiNameObject(bodyBytes, ref byteIndex, size);
         tagUserInterpretationListBag.MessageData.Add(nameObject);
         return tagUserInterpretationListBag;
      }

      public override int[] SerializeCommandIDs
      {
         get { return new int[] { 0x0003000A }; }
      }
      public override void ToBytes(UiMessage.UiMessageBag bag, Stream stream)
      {
      }
      #endregion
   }
}
