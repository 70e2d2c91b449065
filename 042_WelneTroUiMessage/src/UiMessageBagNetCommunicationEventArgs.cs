/*
 * Defines event-argument types and a callback delegate for the two communication classes: the
 * plain set refers to UiServerTcpCommunication and the V2 set to UiServerTcpCommunicationV2. Each
 * type only carries the values given to its constructor. The error types also have ErrorSrc and
 * ErrorCode, which stay zero until whoever raises the event sets them.
 */
using System;
using WelneTro.UiObject;

namespace WelneTro.UiMessage
{
    #region     非加密版本

    /// <summary>
    /// 收到原始数据的事件参数
    /// </summary>
    public class RawMessageBagDataEventArgs : EventArgs
    {

        /// <summary>
        /// 消息体数据
        /// </summary>
        public byte[] MsgData { get; private set; }
        /// <summary>
        /// 采用指定通信的构造函数
        /// </summary>
        /// <param name="msgData"></param>
        public RawMessageBagDataEventArgs(byte[] msgData)
        {
            // Keeps the reference it is given without copying the array, so later changes made by
            // the raiser are visible to handlers.
            this.MsgData = msgData;
        }
    }

    /// <summary>
    /// 发送包错误的回调
    /// </summary>
    /// <param name="communication"></param>
    /// <param name="responsebag"></param>
    /// <param name="sendedBag"></param>
    /// <param name="errorType"></param>
    public delegate void SendBagErrorCallback(UiServerTcpCommunication communication, UiMessageBag responsebag, UiMessageBag sendedBag, ErrorType errorType, Exception ex);




    /// <summary>
    /// 通信的事件参数，继承消息包的类型
    /// </summary>
    public class CommunicationEventArgs : EventArgs
    {
        /// <summary>
        /// 采用指定通信的构造函数
        /// </summary>
        /// <param name="communication"></param>
        public CommunicationEventArgs(UiServerTcpCommunication communication)
        {
            // Communication has a public setter, so a handler can replace it after construction.
            Communication = communication;
        }

        /// <summary>
        /// set and get the communication instance
        /// </summary>
        public UiServerTcpCommunication Communication { get; set; }
    }

    /// <summary>
    /// 通信的错误事件参数，继承消息包的类型
    /// </summary>
    public class ErrorCommunicationEventArgs : EventArgs
    {
        /// <summary>
        /// 采用指定通信的构造函数
        /// </summary>
        /// <param name="communication"></param>
        public ErrorCommunicationEventArgs(UiServerTcpCommunication communication)
        {
            Communication = communication;
        }

        /// <summary>
        /// 错误来源：通信服务器发出的错误代码：100，发送出错：111，接收出错：101
        /// </summary>
        public int ErrorSrc { get; set; }

        /// <summary>
        /// The constructor leaves this at 0, so it only means something once the raiser assigns it.
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// set and get the communication instance
        /// </summary>
        public UiServerTcpCommunication Communication { get; set; }
    }
    #endregion

    #region  加密版本

    /// <summary>
    /// 通信的事件参数，继承消息包的类型
    /// </summary>
    public class CommunicationEventArgsV2 : EventArgs
    {
        public CommunicationEventArgsV2(UiServerTcpCommunicationV2 communication)
        {
            // Only Communication is set here, and any derived type adds its own values.
            this.Communication = communication;
        }

        public UiServerTcpCommunicationV2 Communication { get; set; }
    }
    /// <summary>
    /// 通信的错误事件参数，继承消息包的类型
    /// </summary>
    public class ErrorCommunicationEventArgsV2 : EventArgs
    {
        public ErrorCommunicationEventArgsV2(UiServerTcpCommunicationV2 communication)
        {
            this.Communication = communication;
        }

        /// <summary>
        /// Both start at 0, because the constructor sets only Communication.
        /// </summary>
        public int ErrorSrc { get; set; }
        public int ErrorCode { get; set; }

        public UiServerTcpCommunicationV2 Communication { get; set; }
    }

    /// <summary>
    /// Carries the two objects together, and both are fixed after construction because their
    /// setters are private.
    /// </summary>
    public class UiCommConnectedEventArgsV2 : EventArgs
    {
        public UiCommConnectedEventArgsV2(Uicomm.UiComm.UiComm uiComm, UiServerTcpCommunicationV2 communicator)
        {
            this.UiComm = uiComm;
            this.Communicator = communicator;
        }

        public Uicomm.UiComm.UiComm UiComm { get; private set; }

        public UiServerTcpCommunicationV2 Communicator { get; private set; }
    }

    /// <summary>
    /// Inherits Communication from CommunicationEventArgsV2 and adds the port that was tried and
    /// whether listening on it succeeded.
    /// </summary>
    public class ListenOnPortEventArgsV2 : CommunicationEventArgsV2
    {
        public ListenOnPortEventArgsV2(UiServerTcpCommunicationV2 communication, int port, bool isSucceed)
            : base(communication)
        {
            this.Port = port;
            // A false value still comes with the port, so handlers can tell which listen attempt
            // failed.
            this.IsSucceed = isSucceed;
        }

        public int Port { get; private set; }

        public bool IsSucceed { get; private set; }
    }
    #endregion
}
