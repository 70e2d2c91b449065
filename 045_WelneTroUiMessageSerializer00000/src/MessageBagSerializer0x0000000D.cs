/*
 * Serializes command 13 as a counted list of name objects: an int count, then each UiNameObject
 * written with its length in front. ParseBody returns null, so this serializer only encodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using WelneTro.UiMessage;

namespace WelneTro.UiMessageSerializer0000_0001
{
    public class MessageBagSerializer0x0000000D : Serializer
    {
        /// <summary>
        /// 该序列化器对象能够序列化的消息请求号列表.
        /// </summary>
        public override int[] SerializeCommandIDs { get { return new int[] { 13 }; } }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            return null;
        }

        /// <summary>
        /// 规则：
        /// 添加对象的个数 int
        /// 添加每个对象的长度 int
        /// 添加每个对象 UiNameObject  
        /// </summary>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            var messageBody = bag;

            // The as-cast gives null both when index 0 holds null and when it holds some other
            // type, and both cases take the else branch.
            var lists = messageBody.MessageData[0] as List<UiObject.UiNameObject>;

            if (lists != null)
            {
                ParseUtility.WriteObject(stream, lists.Count);
                foreach (UiObject.UiNameObject UiObject in lists)
                {
                    ParseUtility.WriteObjectWithLength(stream, UiObject);
                }
            }
            else
            {
                // Writing a zero count means the body still starts with a count, here of zero
                // items.
                ParseUtility.WriteObject(stream, 0);
            }
        }
    }
}
