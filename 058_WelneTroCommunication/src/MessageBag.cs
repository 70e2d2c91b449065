/*
 * Abstract message: a typed head plus a body that subclasses serialize and parse.
 */
namespace WelneTro.Communication
{
    /// <summary>
    /// 消息包基类
    /// </summary>
    public abstract class MessageBag<THead> where THead : MessageBagHead
    {
        protected MessageBag(THead messageBagHead)
        {
            this.MessageBagHead = messageBagHead;
        }

        public THead MessageBagHead { get; private set; }

        /// <summary>
        /// 是否是应答包(收到的包按 OrderID 配上了本端发出的请求)
        /// </summary>
        public bool IsResponseMsg { get; set; }

        public abstract byte[] BodyToBytes();

        public abstract void ParseBody(byte[] bodyByteArray);

        /// <summary>
        /// NamePipeClient.SendMessageBag writes these bytes to the pipe unchanged, after setting
        /// OrderID.
        /// </summary>
        public abstract byte[] ToBytes();
    }
}
