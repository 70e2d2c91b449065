/*
 * Extension helpers that read request data from an HttpListenerContext and write JSON replies to
 * it. GetActionName builds on GetRoutePath, while the other readers each handle one part of the
 * request. RenderHttpCode writes the body and closes the response, so it must be the last call
 * made on a context. Read failures are logged through TestHelper and give empty results instead of
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Linq;
using WelneTro;

namespace SyvoRo.ModbusCollectionServer
{
    /// <summary>
    /// HttpListen的上下文扩展辅助方法，以方便取值
    /// </summary>
    public static class HttpContextExtend
    {
        /// <summary>
        /// 获取url后的查询字符串参数
        /// </summary>
        public static Dictionary<string, string> GetQueryString(this HttpListenerContext context)
        {
            // Values are not URL-decoded, and a key that appears twice keeps its last value, e.g.
            // "?a=1&a=2" gives a = "2".
            var result = new Dictionary<string, string>();
            string query = context.Request.Url.Query ?? string.Empty;
            if (query.StartsWith("?"))
                query = query.Substring(1);
            try
            {
                var kvs = query.Split('&');
                if (kvs != null && kvs.Length > 0)
                {
                    foreach (var kv in kvs)
                    {
                        var kvCell = kv.Split('=');
                        // A pair without '=' is skipped; with extra '=' only the text up to the
                        // second one is kept, so "k=a=b" stores k = "a".
                        if (kvCell != null && kvCell.Length >= 2)
                        {
                            result[kvCell[0]] = kvCell[1];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg("解析查询字符串错误：" + ex.Message, true);
            }
            return result;
        }

        /// <summary>
        /// 获取操作名
        /// </summary>
        public static string GetActionName(this HttpListenerContext context)
        {
            // For "/read/device1" the segments are ["read","device1"], so the result is "read"; an
            // empty path gives an empty string.
            string result = string.Empty;

            var pathSegs = context.GetRoutePath();
            if (pathSegs != null && pathSegs.Count > 0)
                result = pathSegs[0];

            return result;
        }

        /// <summary>
        /// 获取路由名
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static string GetRouterName(this HttpListenerContext context)
        {
            // The context is not used; the name comes from the HttpAction singleton.
            return HttpAction.Instance.Route;
        }

        /// <summary>
        /// 获取URL路径段
        /// </summary>
        public static List<string> GetRoutePath(this HttpListenerContext context)
        {
            List<string> result = new List<string>();
            if (context != null && context.Request != null)
            {
                string path = context.Request.Url.AbsolutePath;
                // Empty segments are kept: "/api/read/" becomes ["api","read",""], while "/" alone
                // yields an empty list.
                if (path.StartsWith("/"))
                    path = path.Remove(0, 1);
                if (!string.IsNullOrWhiteSpace(path))
                {
                    result = path.Split('/').ToList();
                }
            }
            return result;
        }

        /// <summary>
        /// 获取请求内容
        /// </summary>
        public static string GetRquestContent(this HttpListenerContext context, Encoding encoding)
        {
            string result = string.Empty;
            // A null encoding falls back to UTF-8.
            encoding = encoding ?? Encoding.UTF8;
            if (context == null)
                return result;
            string url = context.Request.Url.ToString();
            HttpListenerRequest request = context.Request;
            try
            {
                // Disposing the reader also closes the request input stream, so the body can be
                // read only once per request.
                using (StreamReader reader = new StreamReader(request.InputStream, encoding))
                {
                    result = reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg($"读取请求内容异常：{ex.Message} ; Stack:{ex.StackTrace} ; url:{url}", true);
            }
            return result;
        }

        /// <summary>
        /// 响应Http请求Code
        /// </summary>
        public static void RenderHttpCode(this HttpListenerContext context, HttpStatusCode code, string returnJson)
        {
            if (context == null)
                return;
            HttpListenerResponse response = context.Response;
            response.StatusCode = (int)code;
            response.StatusDescription = code.ToString();
            try
            {
                response.ContentType = "application/json;charset=UTF-8";
                // The status passed in is overwritten here, so clients always get 200 while
                // StatusDescription still names the given code; the real outcome must be carried
                // in returnJson.
                response.StatusCode = 200;//出错也统一返回200
                response.ContentEncoding = Encoding.UTF8;//utf-8
                //加这个，解决跨域问题
                response.Headers.Add("Access-Control-Allow-Origin", "*");//指定*,允许所有服务器域名访问.
                response.Headers.Add("Access-Control-Allow-Methods", "GET, POST, DELETE, PUT, OPTIONS, TRACE, HEAD, PATCH");
                response.Headers.Add("Access-Control-Allow-Headers", "x-requested-with,content-type");

                using (StreamWriter sw = new StreamWriter(response.OutputStream))
                {
                    sw.Write(returnJson);
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg($"[RenderHttpCode]发送http响应异常 , Msg：{ex.Message} ; Stack:{ex.StackTrace}; StatusCode:{code.ToString()}", true);
            }
            finally
            {
                // Closing in finally sends the reply even after a write failure; the context
                // cannot respond again afterwards.
                response.Close();
            }
        }

        /// <summary>
        /// 获取Http头里的token值
        /// </summary>
        /// <returns></returns>
        public static string GetHttpToken(this HttpListenerContext context)
        {
            string result = string.Empty;
            // AllKeys.Contains is an exact, case-sensitive match, so only "token" and then "Token"
            // are tried; a missing header gives an empty string.
            if (context != null && context.Request.Headers.AllKeys.Contains("token"))
            {
                result = context.Request.Headers.Get("token");
            }
            if (string.IsNullOrEmpty(result) && context != null && context.Request.Headers.AllKeys.Contains("Token"))
            {
                result = context.Request.Headers.Get("Token");
            }
            return result;
        }

        /// <summary>
        /// DateTime 转为 时间戳Unix 不支持1970年之前的时间
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static long DateTimeToUnixTimestamp(this DateTime dateTime)
        {
            // 621355968000000000 is the tick count at 1970-01-01 UTC and a tick is 100 ns, so
            // 1970-01-01 00:00:10 UTC gives 100000000 / 10000000 = 10; fractions of a second are
            // dropped.
            return (dateTime.ToUniversalTime().Ticks - 621355968000000000) / 10000000;
        }

        /// <summary>
        /// 时间戳UnixTimestamp转为DateTime 不支持1970年之前的时间
        /// </summary>
        /// <param name="timestamp"></param>
        /// <returns></returns>
        public static DateTime UnixTimestampToDateTime(this long timestamp)
        {
            // The epoch is moved into the machine's local time zone before the seconds are added,
            // so the result is a local time.
            return TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)).AddSeconds(timestamp);
        }

    }
}
