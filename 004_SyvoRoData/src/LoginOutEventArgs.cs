/*
 * Login/logout event data built from a communicator and a message bag. The constructor copies the
 * bag's header error code into ResultCode once, when a bag is given. ServerName and UserName are
 * read from the communicator on every access, not captured, and fall back to an empty string when
 * the communicator is null.
 */
using System;

using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.Tree;


namespace SyvoRo.Data
{
    public class LoginOutEventArgs:EventArgs
    {
        /// <summary>
        /// With a null message bag this keeps the default value of ResponseError.
        /// </summary>
        public ResponseError ResultCode { get; set; }

        public String ServerName
        {
            get 
            {
                String serverName = "";
                if (null != Communicator)
                {
                    serverName = Communicator.ServerInfo.ServerName;
                }
                return serverName;
            }
        }

        public String UserName
        {
            get
            { 
                String userName = "";
                if(null != Communicator)
                {
                    userName = Communicator.UserName;
                }
                return userName;
            }
        }

        public UiServerTcpCommunication Communicator { get; private set; }
        public UiMessageBag MessageBag { get; private set; }
        public LoginOutEventArgs(
                UiServerTcpCommunication communicator,
                UiMessageBag messageBag)
        {
            Communicator = communicator;
            MessageBag = messageBag;

            if (null != MessageBag)
            {
                // Assumes a non-null bag has a non-null Head.
                ResultCode = MessageBag.Head.ErrorCode;
            }
        }
    }
}
