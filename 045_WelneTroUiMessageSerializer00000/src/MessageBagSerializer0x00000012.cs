/*
 * Serializes command 18 as three consecutive ints from MessageData indexes 0 to 2. They are
 * written as raw BitConverter bytes, twelve bytes in all.
 */
using System;
using System.Text;
using System.IO;
using WelneTro.UiMessage;

namespace WelneTro.UiMessageSerializer0000_0001
{
    /// <summary>
    /// TransactionRequest事务请求
    /// </summary>
    public class MessageBagSerializer0x00000012 : Serializer
    {
        /// <summary>
        /// 该序列化器对象能够序列化的消息请求号列表.
        /// </summary>
        public override int[] SerializeCommandIDs { get { return new int[] { 18 }; } }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
                //添加参数对象个数数量
                ParseUtility.Write(stream, BitConverter.GetBytes((int)bag.MessageData[0]));
                //添加参数属性名称数量
                ParseUtility.Write(stream, BitConverter.GetBytes((int)bag.MessageData[1]));
                //添加事务编号
                ParseUtility.Write(stream, BitConverter.GetBytes((int)bag.MessageData[2]));

        }
    }
}
