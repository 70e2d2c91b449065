namespace WelneTro.UiMessage
{
    /// <summary>
    /// “收到一个消息包”事件的参数信息
    /// </summary>
    public class MessageBagEventArgs : CommunicationEventArgs
    {
        /// <summary>
        /// “收到一个消息包”事件的参数信息
        /// </summary>
        /// <param name="communication"></param>
        /// <param name="bag"></param>
        public MessageBagEventArgs(UiServerTcpCommunication communication, UiMessageBag bag)
            : base(communication)
        {
            // The bag is stored as given and may be null; the receive handler in UiMsg20003Helper
            // checks for null.
            this.MessageBag = bag;
        }

        /// <summary>
        /// 消息的内容
        /// </summary>
        public UiMessageBag MessageBag
        {
            // Settable, so a handler can replace the bag that later handlers will see.
            get;
            set;
        }
    }

    /// <summary>
    /// “收到一个消息包”事件的参数信息
    /// </summary>
    public class MessageBagEventArgsV2 : CommunicationEventArgsV2
    {
        /// <summary>
        /// “收到一个消息包”事件的参数信息
        /// </summary>
        /// <param name="communication"></param>
        /// <param name="bag"></param>
        public MessageBagEventArgsV2(UiServerTcpCommunicationV2 communication, UiMessageBag bag)
            : base(communication)
        {
            // The V2 version of MessageBagEventArgs; it stores the bag unchanged.
            this.MessageBag = bag;
        }

        /// <summary>
        /// 消息的内容
        /// </summary>
        public UiMessageBag MessageBag
        {
            // Settable, like the non-V2 MessageBag.
            get;
            set;
        }
    }

    /// <summary>
    /// 定义消息包的处理委托
    /// </summary>
    /// <param name="communicator"></param>
    /// <param name="messageBag"></param>
    public delegate void MessageBagHandler(UiServerTcpCommunicationV2 communicator, UiMessageBag messageBag);
}
