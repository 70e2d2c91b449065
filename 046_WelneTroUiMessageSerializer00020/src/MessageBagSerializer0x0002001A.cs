/*
 * Serializer for command 0x0002001A. ToBytes writes two ints from MessageData, then a
 * count-prefixed run of uint tags. Parsing is left to the base Serializer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WelneTro.UiMessage;

namespace WelneTro.UiMessageSerializer0002_0003
{
	public class MessageBagSerializer0x0002001A : Serializer
	{
		#region 实现接口
		public override int[] SerializeCommandIDs
		{
			get { return new int[] { 0x0002001A };}
		}

		public override void ToBytes(UiMessage.UiMessageBag bag, Stream stream)
		{
			UiMessage.ParseUtility.WriteObject(stream, (int)bag.MessageData[0]);
			UiMessage.ParseUtility.WriteObject(stream, (int)bag.MessageData[1]);
			// Item 2 must be a List<uint>. An empty list writes only a zero count, and a null list
			// throws when its Count is read.
			List<uint> tags = (List<uint>)bag.MessageData[2];
			UiMessage.ParseUtility.WriteObject(stream, tags.Count);
			foreach (uint tag in tags)
			{
				UiMessage.ParseUtility.WriteObject(stream, (uint)tag);
			}
		}

		public override UiMessage.UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
		{
			return base.ParseBody(head, bodyBytes);
		}
		#endregion
	}
}
