/*
 * Pairs a MessageHead with a body held as a list of objects, plus optional raw body bytes, a check
 * code and a free-form state slot. Both constructors end in the one that takes a head, which sets
 * the head once and starts an empty MessageData list. CmdID and Description read straight through
 * to the head.
 */
using System.Collections.Generic;
using WelneTro.UiMessageCommonStruct;

namespace WelneTro.UiMessage
{
    /// <summary>
    /// 一个消息包。数据用两种情况下的表达：
    /// 1、原始数据。在IsParse等于false时有效。发送前由UiServerTcpCommunication将List数据转换成原始数据，接受到数据之后由UiDataTcpCommunaction将原始数据转换为List数据。
    /// 2、解析数据。IsParse等于true时有效。由用户的业务逻辑进行创建、使用。由UiServerTcpCommunication将List数据转换成原始数据，接受到数据之后由UiDataTcpCommunaction将原始数据转换为List数据。
    /// </summary>
    public class UiMessageBag
    {
        /// <summary>
        /// 服务器NO, 对于本地服务器来说, 0为默认值
        /// </summary>
        public const int LOCAL_SERVER_NO = 0;

        /// <summary>
        /// Builds a head with the given property and response flag, and the object initializer
        /// fills CommandID and ServerNO before the head is passed to the other constructor.
        /// </summary>
        public UiMessageBag(int cmdID, WelneTro.UiObject.UiServerNO serverNO, WelneTro.UiObject.MsgProperty msgProperty = WelneTro.UiObject.MsgProperty.NORMAL, bool isResponseMessageBag = false) :
            this(new MessageHead(msgProperty, isResponseMessageBag)
            {
                CommandID = cmdID,
                ServerNO = serverNO
            })
        {
        }

        /// <summary>
        /// 根据消息头创建消息包
        /// </summary>
        /// <param name="head"></param>
        public UiMessageBag(MessageHead head)
        {
            this.Head = head;
            // The list starts empty rather than null, so callers can Add fields to it directly,
            // though the setter can replace it.
            this.MessageData = new List<object>();
        }

        /// <summary>
        /// 程序的根目录路径, 该路径下的BaseFileTree会被下传到实时服务
        /// </summary>
        public static string ApplicationPath
        {
            // Static, so one value is shared by every bag in the process.
            get;
            set;
        }
        /// <summary>
        /// 消息头
        /// </summary>
        public MessageHead Head
        {
            get;
            private set;
        }
        /// <summary>
        /// 校验码
        /// </summary>
        public uint CheckCode
        {
            get;
            set;
        }
        /// <summary>
        /// 命令代码
        /// </summary>
        public int CmdID
        {
            // A read-only view of the head, so change the command through Head.CommandID.
            get { return this.Head.CommandID; }
        }
        /// <summary>
        /// 消息体内的数据
        /// </summary>
        public List<object> MessageData
        {
            get;
            set;
        }
        /// <summary>
        /// 消息体的状态，用于在收包后传递该数据包的状态
        /// </summary>
        public object MessageState
        {
            get;
            set;
        }
        /// <summary>
        /// 存储暂时未被解析的包体，应用于0xC2（请求变化数据）中因为时标不同暂时被过滤的原始数据，这样避免业务代码再次处理原始数据
        /// </summary>
        public byte[] SourceBodyData
        {
            get;
            set;
        }
        /// <summary>
        /// 消息的描述
        /// </summary>
        public virtual string Description
        {
            get { return this.Head.ToString(); }
        }
        /// <summary>
        /// Delegates to Description, so a subclass that overrides Description changes ToString as
        /// well.
        /// </summary>
        public override string ToString()
        {
            return this.Description;
        }
    }
}
