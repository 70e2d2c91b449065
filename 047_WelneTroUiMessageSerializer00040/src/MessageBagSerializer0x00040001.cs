/*
 * Reads and writes the login request body as five fields in a fixed order. A static field shared
 * by every instance keeps the last body written. ParseBody never touches that copy; each ToBytes
 * call replaces it.
 */
using System;
using System.IO;
using WelneTro.UiMessage;

namespace WelneTro.UiMessageSerializer0004_0005
{
    /// <summary>
    /// 登录请求: 用户名, 密码, 登录类型, 工作站类型, 本机机器码(16字节); 应答为 0x00050001.
    /// 最近一次登录的消息体保存在 LOGOINFO 中, 进入场景(0x00040009)时原样带上.
    /// </summary>
    public class MessageBagSerializer0x00040001 : Serializer
    {
        /// <summary>
        /// 最近一次登录请求的消息体
        /// </summary>
        public static byte[] LOGOINFO = new byte[0];

        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 0x00040001 }; }
        }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            int offset = 0;
            UiMessageBag bag = new UiMessageBag(head);
            bag.MessageData.Add(ParseUtility.ReadString(bodyBytes, ref offset));
            bag.MessageData.Add(ParseUtility.ReadString(bodyBytes, ref offset));
            bag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref offset));
            bag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref offset));
            bag.MessageData.Add(ParseUtility.ReadByteArray(bodyBytes, ref offset, 16));
            return bag;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            MemoryStream body = new MemoryStream();
            ParseUtility.WriteObject(body, (string)bag.MessageData[0]);
            ParseUtility.WriteObject(body, (string)bag.MessageData[1]);
            // Unboxing needs a boxed int in slots 2 and 3; a boxed long or short there throws
            // InvalidCastException.
            ParseUtility.WriteObject(body, (int)bag.MessageData[2]);
            ParseUtility.WriteObject(body, (int)bag.MessageData[3]);
            // The machine code always goes out as 16 bytes: a 20-byte code is cut to its first 16,
            // a 10-byte code gets 6 zero bytes appended, and null or a value that is not a byte[]
            // gives 16 zeros.
            byte[] machineCode = new byte[16];
            byte[] code = bag.MessageData[4] as byte[];
            if (code != null)
            {
                Buffer.BlockCopy(code, 0, machineCode, 0, Math.Min(code.Length, machineCode.Length));
            }
            ParseUtility.WriteObject(body, machineCode);
            LOGOINFO = body.ToArray();
            ParseUtility.WriteObject(stream, LOGOINFO);
        }
    }
}
