/*
 * Handles command 0x0003F003 by returning a bag that carries only the head. The body is not read,
 * and ToBytes writes nothing.
 */
using System.IO;

namespace WelneTro.UiMessageSerializer0002_0003
{
	class MessageBagSerializer0x0003F003 : UiMessage.Serializer
	{

		#region 实现接口
		public override UiMessage.UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
		{
			return new UiMessage.UiMessageBag(head);
		}

		public override int[] SerializeCommandIDs
		{
            get { return new int[] { 0x0003F003 }; }
		}
		public override void ToBytes(UiMessage.UiMessageBag bag, Stream stream)
		{
		}
		#endregion
	}
}
