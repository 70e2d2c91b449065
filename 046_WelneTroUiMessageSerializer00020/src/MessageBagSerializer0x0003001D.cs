/*
 * Handles command 0x0003001D by returning a bag that carries only the head, without reading the
 * body bytes.
 */
namespace WelneTro.UiMessageSerializer0002_0003
{
   public class MessageBagSerializer0x0003001D : UiMessage.Serializer
   {
      #region 实现接口

      public override int[] SerializeCommandIDs
      {
         get { return new int[] { 0x0003001D }; }
      }

      public override UiMessage.UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
      {
         return new UiMessage.UiMessageBag(head);
      }
      #endregion

   }

}
