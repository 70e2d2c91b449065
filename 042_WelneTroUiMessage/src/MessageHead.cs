/*
 * Represents the fixed-size header that precedes every message body, and converts it to and from
 * bytes. ParseV3 copies a byte array of exactly HeadLength bytes into the private MsgHeadData
 * struct. It rejects the header unless the marker and protocol fields match the two constants,
 * then splits the serial field into HasFollowMsg and SerialNumber. ToBytesV3 writes the same nine
 * fields in the same order and packs the flag back into the top bit. The other properties are
 * plain state the caller fills in, and MajorCmdID and MinorCmdID split CommandID into its two
 * halves.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using WelneTro.MessageCommonStruct;
using WelneTro.UiObject;

namespace WelneTro.UiMessage
{
    /// <summary>
    /// 消息头
    /// </summary>
    public class MessageHead
    {
        /// <summary>
        /// 消息头的长度
        /// </summary>
        public static readonly int HeadLength = 0x24;

        /// <summary>
        /// ToBytesV3 writes this first and ParseV3 requires it, so a header whose first field
        /// differs is rejected with null.
        /// </summary>
        public static readonly int FixedHeadID = 0x0ACCFF33;
        /// <summary>
        /// This is the second field of every header, and ParseV3 also returns null when it differs,
        /// so both sides must use the same value.
        /// </summary>
        public static readonly int CurrentProtocolID = 0x00000003;

        /// <summary>
        /// 是否后续包，表示该包后面还有其他包
        /// </summary>
        public bool HasFollowMsg
        {
            get;
            set;
        }
        /// <summary>
        /// 序号，在通信记录中有效，实际传输中就是获取和发送数据包的序号
        /// 前31个Bit为序号，最大值为0x7fff ffff
        /// </summary>
        public int SerialNumber
        {
            // Only 31 bits survive a round trip, because ToBytesV3 ORs the follow flag into bit 31
            // and ParseV3 masks it off again.
            get;
            set;
        }
        /// <summary>
        /// 事务号表示可以用于将不同包之间的相关联起来
        /// </summary>
        public int OrderID
        {
            get;
            set;
        }
        /// <summary>
        /// 服务器标识
        /// </summary>
        public UiServerNO ServerNO
        {
            get;
            set;
        }
        /// <summary>
        /// 包属性
        /// </summary>
        public MsgProperty Property
        {
            get;
            set;
        }
        /// <summary>
        /// 命令代码
        /// </summary>
        public int CommandID
        {
            get;
            set;
        }
        /// <summary>
        /// 命令代码的高16位
        /// </summary>
        public int MajorCmdID
        {
            // This is an arithmetic shift, so CommandID 0x00020003 gives 2, and a CommandID with
            // bit 31 set gives a negative value.
            get { return CommandID >> 16; }
        }
        /// <summary>
        /// 命令代码的低16位
        /// </summary>
        public int MinorCmdID
        {
            // For 0x00020003 this gives 3, and the result is always in 0..0xFFFF.
            get { return CommandID & 0xFFFF; }
        }
        /// <summary>
        /// 消息体的长度
        /// </summary>
        public int BodyLength
        {
            // ParseV3 copies this from the wire, but nothing in this class computes it from a
            // body, so senders must set it before calling ToBytesV3.
            get;
            set;
        }
        /// <summary>
        /// 错误码，只有新版本才使用该字段
        /// </summary>
        public ResponseError ErrorCode
        {
            get;
            set;
        }
        /// <summary>
        /// 是否是响应的消息包，暂不起作用，以后消息包都区分为请求包和应答包
        /// </summary>
        public bool IsResponseMessageBag
        {
            // This flag, IsTransferMessageBag and ShouldParseResponseMsgBody stay local: ToBytesV3
            // does not write them, and ParseV3 leaves them at their constructor defaults.
            get;
            set;
        }
        /// <summary>
        /// 指示该包是否是中转包
        /// </summary>
        public bool IsTransferMessageBag
        {
            get;
            set;
        }
        /// <summary>
        /// 指示该包是否是应该被解析，消息体以待解析的原始字节的形式保持，针对每条命令的要求
        /// </summary>
        public bool ShouldParseResponseMsgBody
        {
            get;
            set;
        }

        /// <summary>
        /// 消息头的构造方法
        /// </summary>
        /// <param name="msgProperty"></param>
        /// <param name="isResponseMessageBag"></param>
        public MessageHead(MsgProperty msgProperty = MsgProperty.NORMAL, bool isResponseMessageBag = false)
            : this()
        {
            // Runs after the private constructor's defaults, so these two arguments are applied on
            // top of them.
            this.IsResponseMessageBag = isResponseMessageBag;
            this.Property = msgProperty;
        }

        /// <summary>
        /// 消息头的构造方法
        /// </summary>
        private MessageHead()
        {
            // These are the defaults shared by both constructors, and ParseV3 calls this
            // constructor directly, so every parsed head starts with them.
            this.ShouldParseResponseMsgBody = true;
            this.IsTransferMessageBag = false;
            this.ErrorCode = ResponseError.ErrorCode_OK;
        }

        /// <summary>
        /// 解析通信加密V2版本以及V3版本的消息头信息
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static MessageHead ParseV3(byte[] bytes)
        {
            // Any other length, or null, gives null rather than an exception, so callers must
            // check the result.
            if (bytes != null && bytes.Length == HeadLength)
            {
                MessageHead rnd = null;
                byte[] arrBytes = bytes;
                MsgHeadData hidRnd;

                unsafe
                {
                    // Pinning keeps the array from moving while its address is passed to Marshal.
                    fixed (byte* p = arrBytes)
                    {
                        // Copies the bytes onto the struct fields by position in native byte
                        // order, which relies on the struct's default sequential layout.
                        hidRnd = (MsgHeadData)Marshal.PtrToStructure(new IntPtr(p), typeof(MsgHeadData));
                    }
                }

                // On a mismatch rnd stays null, so a null result means either a wrong length or a
                // wrong marker or protocol.
                if (hidRnd.fixedHeadId == FixedHeadID && hidRnd.currentProtocolId == CurrentProtocolID)
                {
                    // Built with the private constructor, so IsResponseMessageBag is false for
                    // every parsed head.
                    rnd = new MessageHead();
                    // Bit 31 of the raw serial field is the follow flag, so raw 0x80000005 gives
                    // HasFollowMsg true and SerialNumber 5.
                    rnd.HasFollowMsg = ((hidRnd.serialNumber & unchecked((int)0x80000000)) != 0);
                    rnd.SerialNumber = hidRnd.serialNumber & 0x7FFFFFFF;
                    rnd.ErrorCode = hidRnd.errorCode;
                    // Wraps the raw int, and ToBytesV3 writes it back through ServerNO.Value.
                    rnd.ServerNO = new UiServerNO(hidRnd.serverNO);
                    rnd.Property = (MsgProperty)hidRnd.property;
                    rnd.CommandID = hidRnd.commandID;
                    rnd.OrderID = hidRnd.orderID;
                    rnd.BodyLength = hidRnd.bodyLength;
                }

                return rnd;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 将消息头序列化到一个字节数组
        /// </summary>
        /// <returns></returns>
        public byte[] ToBytesV3()
        {
            // The argument is only the initial capacity, and the stream grows if the writes need
            // more room.
            MemoryStream rnd = new MemoryStream(HeadLength);

            // The write order here must match MsgHeadData, because ParseV3 reads fields by their
            // position in the struct.
            ParseUtility.WriteObject(rnd, FixedHeadID);
            ParseUtility.WriteObject(rnd, CurrentProtocolID);
            // For example, SerialNumber 5 with HasFollowMsg true is written as 0x80000005, and the
            // uint cast keeps the same bits.
            ParseUtility.WriteObject(rnd, (uint)(this.SerialNumber | (this.HasFollowMsg ? unchecked((int)0x80000000L) : 0))); //第一个bit表示后续包 
            ParseUtility.WriteObject(rnd, this.OrderID);
            ParseUtility.WriteObject(rnd, this.ServerNO.Value);
            ParseUtility.WriteObject(rnd, (int)this.Property);
            ParseUtility.WriteObject(rnd, this.CommandID);
            ParseUtility.WriteObject(rnd, (int)this.ErrorCode);
            ParseUtility.WriteObject(rnd, this.BodyLength);

            return rnd.ToArray();
        }

        /// <summary>
        /// 用于描述消息的替代方法
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The placeholders are filled out of order: {4} adds the follow-package text and {5}
            // the serial number right after the command. The command is lowercase hex padded to
            // eight digits, so 0x20003 prints as 00020003.
            return string.Format("命令:0x{0};{4}{5}事务号:{1};消息体长度:{2};错误码:{3};",
                Convert.ToString(this.CommandID, 16).PadLeft(8, '0'),
                this.OrderID, this.BodyLength, this.ErrorCode,
                this.HasFollowMsg ? "有后续包;" : "",
                this.SerialNumber);
        }

        /// <summary>
        /// 字节里存储的消息头
        /// </summary>        
        private struct MsgHeadData
        {
            /// <summary>
            /// Declaration order is the wire order, and ParseV3 maps bytes onto these fields by
            /// position, so reordering or resizing a field changes what is read.
            /// </summary>
            public int fixedHeadId;
            public int currentProtocolId;
            public int serialNumber;
            public int orderID;
            public int serverNO;
            public MsgProperty property;
            public int commandID;
            public ResponseError errorCode;
            public int bodyLength;
        }
    }
}
