/*
 * Handles command 0x0003001E by returning a bag that carries only the head. The body is not read,
 * and ToBytes comes from the base Serializer.
 */
using WelneTro.UiMessage;

using WelneTro.UiObject;
namespace WelneTro.UiMessageSerializer0012_0013
{
   public class MessageBagSerializer0x0003001E : Serializer
   {

      #region 实现接口
      public override UiMessage.UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
      {
         return new UiMessage.UiMessageBag(head);
      }

      public override int[] SerializeCommandIDs
      {
         get { return new int[] { 0x0003001E }; }
      }
      #endregion
   }
}
