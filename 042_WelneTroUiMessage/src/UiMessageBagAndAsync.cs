using System;

namespace WelneTro.UiMessage
{
    /// <summary>
    /// 消息发送的结果
    /// </summary>
    public enum ErrorType
    {
        /// <summary>
        /// 没有发生错误
        /// </summary>
        None = 0,
        /// <summary>
        /// 超时
        /// </summary>
        Timeout = 1,
        /// <summary>
        /// 发生异常
        /// </summary>
        Exception = 2,
        /// <summary>
        /// 响应的包有错误
        /// </summary>
        ResponseError = 3
    }

    /// <summary>
    /// 通信的模式
    /// </summary>
    public enum UiMessageBagMode
    {
        /// <summary>
        /// 客户端加密
        /// </summary>
        ClientEncryption = 0,
        /// <summary>
        /// 接收到的资料做解压处理
        /// </summary>
        ServerEncryption = 1,
        /// <summary>
        /// 客户端与服务器间不加密
        /// </summary>
        NotEncryption = 2,
        /// <summary>
        /// Marks that no mode has been chosen yet; it is separate from NotEncryption, which is an
        /// explicit choice.
        /// </summary>
        NotSet = 3,
    }

    /// <summary>
    /// 所有可能的通信状态
    /// </summary>
    public enum CommunicationState
    {
        /// <summary>
        /// 网络通信中断
        /// </summary>
        Disconnect = 0,
        /// <summary>
        /// 正在连接中
        /// </summary>
        Connecting = 1,
        /// <summary>
        /// 未登陆
        /// </summary>
        UnLogin = 2,
        /// <summary>
        /// 未进行数据初始化
        /// </summary>
        UnInitDataLoad = 3,
        /// <summary>
        /// 数据初始化完成
        /// </summary>
        InitDataLoaded = 4,
        /// <summary>
        /// 已登录, 可以收发业务消息
        /// </summary>
        Connected = InitDataLoaded,
        /// <summary>
        /// 连接已关闭
        /// </summary>
        Closed = Disconnect
    }

    /// <summary>
    /// 发送数据包的回调委托
    /// </summary>
    /// <param name="communication">通信的实例</param>
    /// <param name="responsedBag">响应的数据包</param>
    /// <param name="sendedBag">发出的数据包</param>
    public delegate void SendBagCallback(UiServerTcpCommunication communication, UiMessageBag responsedBag, UiMessageBag sendedBag);

    /// <summary>
    /// 发送数据包的回调委托
    /// </summary>
    /// <param name="communication">通信的实例</param>
    /// <param name="responsedBag">响应的数据包</param>
    /// <param name="sendedBag">发出的数据包</param>
    public delegate void SendBagCallbackV2(UiServerTcpCommunicationV2 communication, UiMessageBag responsedBag, UiMessageBag sendedBag);

    /// <summary>
    /// 发送数据包一步异常的回调委托
    /// </summary>
    /// <param name="communication">通信的实例</param>
    /// <param name="responsebag">响应的数据包</param>
    /// <param name="sendedBag">发出的数据包</param>
    /// <param name="errorType">错误类型</param>
    /// <param name="ex">错误参数</param>
    public delegate void SendBagErrorCallbackV2(UiServerTcpCommunicationV2 communication, UiMessageBag responsebag, UiMessageBag sendedBag, ErrorType errorType, System.Exception ex);

    /// <summary>
    /// 动作结果通知
    /// </summary>
    /// <param name="communication">通信的实例</param>
    /// <param name="actionResultInfo">动作结果信息</param>
    /// <param name="resultBag">响应的数据包</param>
    /// <param name="sendedBag">发出的数据包</param>
    public delegate void ActionResultCallback(UiServerTcpCommunication communication, UiMessageCommonStruct.ActionResultInfo actionResultInfo, UiMessageBag resultBag, UiMessageBag sendedBag);

    /// <summary>
    /// 界面线程上使用异步调用的委托方法
    /// </summary>
    public delegate void AsyncProcessCommCallBack(Delegate method, params object[] args);
}
