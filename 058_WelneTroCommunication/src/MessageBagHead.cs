/*
 * Abstract message header with an ID, order number, version and body length; subclasses define the
 * byte layout.
 */
namespace WelneTro.Communication
{
    /// <summary>
    /// 消息头基类
    /// </summary>
    public abstract class MessageBagHead
    {
        protected MessageBagHead(int msgID)
        {
            this.MsgID = msgID;
        }

        public int MsgID { get; set; }

        /// <summary>
        /// Set by NamePipeClient.SendMessageBag for new requests and used there to pair responses
        /// with requests.
        /// </summary>
        public int OrderID { get; set; }

        public float Version { get; set; }

        public int BodyLength { get; set; }

        /// <summary>
        /// 消息体长度字段在头里的偏移
        /// </summary>
        public abstract int BodyLengthOffSet { get; }

        public abstract bool IsSucceeded { get; }

        public abstract byte[] ToBytes();
    }
}
