/*
 * Named-pipe server for PWMessageHead/PWMessageBag traffic, parameterised with PWClient. It
 * defaults to the pipe name PWServer, the same as PWClient's default, and passes a backlog of 200
 * to the base.
 */
using System;
using WelneTro.Communication;
using WelneTro.Communication.Pipes;
using WelneTro.MessagePackaging;

namespace WelneTro.ProcessWatcher.Communication
{
    public class PWServer : NamePipeServer<PWMessageHead, PWMessageBag, PWClient>
    {
        #region Constructors
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="pipeName"></param>
        /// <param name="backBlog"></param>
        public PWServer(String pipeName = "PWServer", int backBlog = 200)
            : base(pipeName, backBlog)
        {
        }
        #endregion
    }
}
