/*
 * Two types carry a handler's outcome back to an HTTP client. ResultModel holds a result code, a
 * message and an optional data object. ActionBase keeps the last ResultModel built by GetReponse
 * and exposes it as JSON through ResponseContext. Subclasses override Execute and call GetReponse
 * before reading ResponseContext. The base Execute passes a fresh default ResultModel to the
 * callback and marks the action as returned.
 */
using SyvoRo.Data;
using SyvoRo.ServerHelper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using VCom.Windows.Common;

namespace SyvoRo.ModbusCollectionServer
{
    public class ActionBase
    {
        /// <summary>
        /// 响应信息
        /// </summary>
        private ResultModel m_responseBase = null;

        /// <summary>
        /// 请求响应内容
        /// </summary>
        public string ResponseContext
        {
            get
            {
                // Empty string, not null, is returned while no response has been built, for
                // example after only the base Execute has run.
                string resultJson = string.Empty;
                if (m_responseBase != null)
                {
                    resultJson = DynamicJson.Serialize(m_responseBase);
                }
                return resultJson;
            }
        }
        /// <summary>
        /// 授权卡值
        /// </summary>
        private string m_token = null;

        /// <summary>
        /// 授权卡值
        /// </summary>
        protected string TokenValue
        {
            get { return m_token; }
        }

        /// <summary>
        /// 是否已经返回过数据给客户端,如果返回过作为返回值,直接返回,否则调用基类生成返回值
        /// </summary>
        private bool m_isReturned = false;
        /// <summary>
        /// 是否已经返回过数据给客户端,如果返回过作为返回值,直接返回,否则调用基类生成返回值
        /// </summary>

        protected bool IsReturned
        {
            get
            {
                return m_isReturned;
            }
        }
        /// <summary>
        /// 获取请求响应对象
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        protected ResultModel GetReponse(ErrorCode errorCode, string errorMsg)
        {
            // Each call replaces the previous response, so ResponseContext always reflects the
            // latest GetReponse call.
            m_responseBase = new ResultModel();
            m_responseBase.resultCode = errorCode;
            m_responseBase.msg = errorMsg;

            return m_responseBase;
        }
        //基类, 真正产生控制权限的约定
        public virtual void Execute(HttpListenerContext context, string content, Dictionary<string, string> query, Action<object> action)
        {
            // This result is handed to the callback but never stored in m_responseBase, so
            // ResponseContext is unaffected.
            ResultModel result = new ResultModel();
            m_isReturned = true;
            action(result);
            return;

        }
    }
    /// <summary>
    /// 返回控制层数据使用的通用类型
    /// </summary>
    public class ResultModel
    {
        /// <summary>
        /// 创建返回值,并且设置默认值 为成功和空字符
        /// </summary>
        public ResultModel()
        {
            // A new result means success with an empty message, and data stays null until a caller
            // sets it.
            resultCode = ErrorCode.OK;
            msg = "";
        }
        /// <summary>
        /// 返回代码
        /// </summary>
        public ErrorCode resultCode { get; set; }
        /// <summary>
        /// 附加信息
        /// </summary>
        public string msg { get; set; }
        /// <summary>
        /// 业务标记
        /// </summary>
        public object data { get; set; }
    }

}
