/*
 * Handles command 0x00030021 by returning a bag that carries only the head. The body bytes are not
 * read, and ToBytes comes from the base Serializer.
 */
using WelneTro.UiMessage;
using WelneTro.UiObject;

namespace WelneTro.UiMessageSerializer0002_0003
{
	public class MessageBagSerializer0x00030021 : Serializer
    {

		#region 实现接口
		public override int[] SerializeCommandIDs
		{
            get { return new int[] { 0x00030021 };}
		}

		/// <summary>
		/// 消息包内容解析
		/// </summary>
		/// <param name="head"></param>
		/// <param name="bodyBytes"></param>
		/// <returns></returns>
		public override UiMessage.UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
		{
			return new UiMessage.UiMessageBag(head);
		}
		#endregion
	}

}
