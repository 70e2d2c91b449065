/*
 * Named-pipe client for PWMessageHead/PWMessageBag traffic, retried every 100 ms when reconnection
 * is enabled. InitMessagePacker configures the packager to read a head of PWMessageHead.HeadLength
 * bytes with no check code, parse it, take the body length from it and accept each message.
 * ParseMessageBag then fills a PWMessageBag from the body. A packaging failure closes the
 * connection. SendMessageBag adapts the caller's typed callback so that a timeout still delivers a
 * bag carrying a Timeout result code.
 */
using System;
using WelneTro.Communication;
using WelneTro.Communication.Pipes;
using System.IO.Pipes;
using WelneTro.MessagePackaging;

namespace WelneTro.ProcessWatcher.Communication
{
    /// <summary>
    /// 自定义的命名管道客户端
    /// </summary>
    public class PWClient : NamePipeClient<PWMessageHead, PWMessageBag>
    {
        #region Constructors
        public PWClient(String pipeName = "PWServer")
            : base(pipeName)
        {
            this.Init();
        }

        public PWClient(String uri, String pipeName = "PWServer")
            : base(uri, pipeName)
        {
            this.Init();
        }

        /// <summary>
        /// Wraps an existing server-side stream and, unlike the public constructors, does not call
        /// Init, so AutoReconnectEnabled is left as the base sets it.
        /// </summary>
        protected PWClient(NamedPipeServerStream pipeStream)
            : base(pipeStream)
        {
        }

        private void Init()
        {
            this.AutoReconnectEnabled = true;
        }
        #endregion

        #region Properties
        public int ProcessId
        {
            get { return m_ProcessId; }
            set { m_ProcessId = value; }
        }

        private int m_ProcessId = 0;
        #endregion

        #region Methods
        protected override void InitMessagePacker()
        {
            base.InitMessagePacker(PWMessageHead.HeadLength, 0, CheckCodePosition.None);

            this.MessagePackager.PackageFailed += new EventHandler<MessagePackageEventArgs>(MessagePackager_PackageFailed);
            this.MessagePackager.HeadChecker = HeadChecker;
            this.MessagePackager.BodyLengthParser = BodyLengthParser;
            this.MessagePackager.MessageChecker = MessageChecker;
        }

        private void MessagePackager_PackageFailed(Object sender, MessagePackageEventArgs e)
        {
            // 主动断开连接, 是为了让客户端重新连上来
            this.Close();
            TestHelper.OutputMsg(string.Format("因打包失败主动断开客户端(命名管道名称: {1})的连接, 原因: {0}", e.PackageLog, this.PipeName), true);


        }
        public override int ReconnectInterval
        {
            get
            {
                return 100;
            }
        }

        private PWMessageHead HeadChecker(Byte[] messageHeadInBytes)
        {
            return PWMessageHead.ParseHead(messageHeadInBytes);
        }

        /// <summary>
        /// A null head yields a body length of 0.
        /// </summary>
        private Int32 BodyLengthParser(PWMessageHead msgHead)
        {
            Int32 result = 0;

            if (msgHead != null)
            {
                result = msgHead.BodyLength;
            }

            return result;
        }

        /// <summary>
        /// Every message passes, which matches CheckCodePosition.None in InitMessagePacker.
        /// </summary>
        private Boolean MessageChecker(Byte[] messageBytes, Byte[] checkCodeBytes)
        {
            return true;
        }

        protected override PWMessageBag ParseMessageBag(PWMessageHead messageHead, Byte[] bodyByteArray, Byte[] checkCodeArray)
        {
            PWMessageBag msgBag = null;

            if (messageHead != null)
            {
                msgBag = new PWMessageBag(messageHead);
                msgBag.ParseBody(bodyByteArray);
            }

            return msgBag;
        }

        public Int32 SendMessageBag(PWMessageBag messageBag, PWMessageBagResponseCallback responseCallback = null, Int32 timeOutInterval = 6000)
        {
           Int32 result;

            // Without a callback, no wrapper is built and null goes to the base.
            if (responseCallback == null)
            {
                result = base.SendMessageBag(messageBag, null, timeOutInterval);
            }
            else
            {
                // On timeout, the bag handed to the caller is a new one built from msgRst's head,
                // marked as a response, with ResultCode set to Timeout. Otherwise msgRnd is passed
                // on unchanged. In both cases msgRst goes as the third argument.
                result = base.SendMessageBag(messageBag, (comm, msgRnd, msgRst, isTimeout, userData) =>
                {
                    PWMessageBag msgRspFix;
                    if (isTimeout)
                    {
                        msgRspFix = new PWMessageBag(msgRst.MessageBagHead);
                        msgRspFix.IsResponseMsg = true;
                        msgRspFix.MessageBagHead.ResultCode = PWResultCode.Timeout;
                    }
                    else
                    {
                        msgRspFix = msgRnd;
                    }
                    responseCallback(comm as PWClient, msgRspFix, msgRst);
                }, timeOutInterval);
            }

            return result;
        }
        #endregion
    }
}
