/*
 * Parses command 0x00030032 bodies into a List<int> of counted int values. The list is always
 * added to MessageData, even when it is empty.
 */
using System.Collections.Generic;
using WelneTro.UiMessage;

namespace WelneTro.UiMessageSerializer0002_0003
{
	/*
	 * 
        	搜索表元名称——创建新的群组列表——返回结果
	 */
	public class MessageBagSerializer0x00030032 : Serializer
	{
		#region 实现接口

		public override int[] SerializeCommandIDs
		{
			get { return new int[] { 0x00030032 }; }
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
			//uiSn(4个字节) 采集器幺米

			UiMessage.UiMessageBag mjObjectIdListBag = new UiMessage.UiMessageBag(head);
			List<int> result = new List<int>();
			// A body shorter than 4 bytes has no count, so an empty list is added and nothing is
			// read.
			if (bodyBytes.Length >= 4)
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
