namespace WelneTro.UiMessage
{
    /// <summary>
    /// 加密版本的服务器通信, 收发与 UiServerTcpCommunication 相同
    /// </summary>
    public class UiServerTcpCommunicationV2 : UiServerTcpCommunication
    {
        public UiServerTcpCommunicationV2(UiServerInfo serverInfo)
            : base(serverInfo)
        {
        }
    }
}

namespace Uicomm.UiComm
{
    /// <summary>
    /// 加密版本通信建立时的底层连接
    /// </summary>
    public class UiComm
    {
    }
}
