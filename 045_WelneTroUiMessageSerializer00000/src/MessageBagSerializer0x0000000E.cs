/*
 * Serializes command 14 as a type id followed by two int lists, each written as its count and then
 * its elements. Every value goes through BitConverter.GetBytes, so the byte order is that of the
 * running machine. ParseBody returns null, so only encoding is supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using WelneTro.UiMessage;

namespace WelneTro.UiMessageSerializer0000_0001
{
    public class MessageBagSerializer0x0000000E : Serializer
    {
        /// <summary>
        /// 该序列化器对象能够序列化的消息请求号列表.
        /// </summary>
        public override int[] SerializeCommandIDs { get { return new int[] { 14 }; } }
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            return null;
        }

        /// <summary>
        /// 规则：
        /// 添加对象类型ID int
        /// 添加对象的个数 int
        /// 添加对象的下标 List(int) 
        /// 添加对象的个数 int
        /// 添加对象的下标 List(int) 
        /// </summary>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            var messageBody = bag;
            // Index 0 must be a boxed int, and it is written as four raw bytes.
            byte[] len = BitConverter.GetBytes((int)messageBody.MessageData[0]);
            ParseUtility.Write(stream, len);

                // Index 1 must be a List<int>. For the list {3, 7} this writes 2, 3 and 7 as
                // twelve bytes.
                len = BitConverter.GetBytes(((List<int>)messageBody.MessageData[1]).Count);
            //添加对象的个数 int
                ParseUtility.Write(stream, len);
            //添加对象的下标 List(int) 
                foreach (int identify in ((List<int>)messageBody.MessageData[1]))
                {
                    //数据
                    len = BitConverter.GetBytes(identify);
                    ParseUtility.Write(stream, len);
                }

                // Index 2 is written the same way. An empty list still writes its zero count, so
                // this section is always present.
                len = BitConverter.GetBytes(((List<int>)messageBody.MessageData[2]).Count);
                //添加对象的个数 int
                ParseUtility.Write(stream, len);
                //添加对象的下标 List(int) 
                foreach (int identify in ((List<int>)messageBody.MessageData[2])) 
                {
                    //数据
                    len = BitConverter.GetBytes(identify);
                    ParseUtility.Write(stream, len);
                }
        }
    }
}
