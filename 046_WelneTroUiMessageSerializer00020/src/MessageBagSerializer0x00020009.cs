/*
 * Serializer for command 0x00020009. ToBytes writes three fields from the bag's MessageData: a
 * string, then two uints. ParseBody ignores the body and returns a bag that carries only the head.
 */
using System.IO;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using UiMessage = WelneTro.UiMessage;

namespace WelneTro.UiMessageSerializer0002_0003
{
    /// <summary>
    /// 添加到收藏夹
    /// </summary>
    class MessageBagSerializer0x00020009 : Serializer
    {

        #region Serializer抽象接口

        /// <summary>
        /// 消息包类ID
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 0x00020009 };
            }
        }

      /// <summary>
      /// bodyBytes is never read, so the returned bag has nothing beyond the head.
      /// </summary>
      public override UiMessage.UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
      {
         UiMessage.UiMessageBag favaorToBeCreatedMjObjectBag = new UiMessage.UiMessageBag(head);

         return favaorToBeCreatedMjObjectBag;
      }
        public override void ToBytes(UiMessage.UiMessageBag bag, Stream stream)
        {
         //暂时只考虑通过搜索节点添加关注点
            if (bag.MessageData.Count >= 3)
            {
                UiMessage.ParseUtility.WriteObject(stream, bag.MessageData[0].ToString());
                // Items 1 and 2 are unboxed straight to uint, so they must hold boxed uint values,
                // or the cast throws InvalidCastException.
                UiMessage.ParseUtility.WriteObject(stream, (uint)bag.MessageData[1]);
                UiMessage.ParseUtility.WriteObject(stream, (uint)bag.MessageData[2]);
            }
        }

        #endregion
    }
}
