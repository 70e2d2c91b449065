/*
 * Serializes the login-show request. ToBytes writes MessageData index 0 and then index 1 as ints;
 * both must be boxed ints or the unbox casts throw. SerializeCommandIDs reports only
 * loginUserLoginShowRequest.
 */
using System.IO;

using WelneTro.UiMessage;
using WelneTro;

namespace WelneTro.UiMessageSerializer000A_000B
{
    /// <summary>
    /// 协议序列化器
    /// </summary>
    [MessageSerializerAttribute]
    public class MessageBagSerializer0x000A0007 : Serializer
    {
        /// <summary>
        /// 对应的命令编号，首先4位指示是否压包,第二位指示包是否是出错反馈包,后两位为ID业务模块号，后四位为具体的序号
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { (int)CommandID.loginUserLoginShowRequest };
            }
        }


        /// <summary>
        /// 把数据序列化成字节数组
        /// </summary>
        /// <param name="bag">执行数据</param>
        /// <param name="stream">传入的流</param>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // 写用户类编号
            ParseUtility.WriteObject(stream, (int)bag.MessageData[0]);

            // 写ID号
            ParseUtility.WriteObject(stream, (int)bag.MessageData[1]);
        }
    }
}
