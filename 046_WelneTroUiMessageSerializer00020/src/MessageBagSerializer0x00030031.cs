using System.Collections.Generic;
using WelneTro.UiMessage;

namespace WelneTro.UiMessageSerializer0002_0003
{
	public class MessageBagSerializer0x00030031 : UiMessage.Serializer
	{

		#region 实现接口

		public override int[] SerializeCommandIDs
		{
			get { return new int[] { 0x00030031 }; }
		}

		/// <summary>
		/// 消息包内容解析
		/// </summary>
		/// <param name="head"></param>
		/// <param name="bodyBytes"></param>
		/// <returns></returns>
		public override UiMessage.UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
		{
			//结构如下：
			//V2.		DATA：Collects.uiSN →Terminal UiUint8 uiSN 采集器幺米
			//Collects 返回列表中的 uint8 uiSN，即软件 “查勘工程”选项树 “所有采集器”下的所有满足条件的采集器。
			UiMessage.UiMessageBag mjObjectIdListBag = new UiMessage.UiMessageBag(head);
			List<int> result = new List<int>();

			// A body shorter than four bytes gives an empty list instead of a read. The list is
			// always added, so index 0 always exists.
			if (bodyBytes.Length >= 4)//有数据，才进行解析
			{
				int byteIndex = 0;
				int count = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);
				for (int i = 0; i < count; i++)
				{
					int value = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref byteIndex);
					result.Add(value);
				}
			}
			mjObjectIdListBag.MessageData.Add(result);
			return mjObjectIdListBag;
		}
		#endregion
	}


}
