/*
 * HTTP front end plus a delayed control scheduler. Start stops any previous run, launches a
 * background loop and loads the config, listening on the configured port only when the feature is
 * enabled. Each request is handed to a task that resolves an action by name and writes a JSON
 * reply. AddLinkageControl queues timed device-point writes that the background loop later sends
 * through DeviceCommunicationManager. A shared generation counter ends the old loop whenever Stop
 * or Start runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Collections.Concurrent;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Threading;
using SyvoRo.ModbusCollectionServer.DeviceCommunication;
using WelneTro;

namespace SyvoRo.ModbusCollectionServer
{
    public class OpenDoorHttpServer
    {
        private static OpenDoorHttpServer s_Single;
        /// <summary>
        /// Lazy creation without a lock, so this relies on the first access not racing.
        /// </summary>
        public static OpenDoorHttpServer Single
        {
            get
            {
                if (s_Single == null)
                {
                    s_Single = new OpenDoorHttpServer();
                }

                return s_Single;
            }
        }

        private HttpListener m_httpListener;
        private object m_httpListenerLock = new object();
        /// <summary>
        /// Accepted contexts keyed by their hash code, held until a worker task picks them up; Stop
        /// clears it.
        /// </summary>
        private ConcurrentDictionary<int, HttpListenerContext> m_httpListenserContexts = new ConcurrentDictionary<int, HttpListenerContext>();

        /// <summary>
        /// Generation counter for the linkage loop. A loop runs only while this still equals the
        /// value it captured at launch, so any increment ends it.
        /// </summary>
        private ulong m_LinkageThreadIndex = 0;
        /// <summary>
        /// Pending delayed writes, grouped by the triggering point key passed to AddLinkageControl.
        /// </summary>
        private Dictionary<string, List<LinkageControlInfo>> m_LinkageControlInfoList = new Dictionary<string, List<LinkageControlInfo>>();
        private readonly object m_LinkageControlInfoListLock = new object();

        private OpenDoorConfig m_OpenDoorConfig = null;
        private OpenDoorHttpServer()
        {

        }

        public void Start()
        {
            // 7850 only appears in the failure log when no config port was read.
            int port = 7850;
            try
            {
                // Stop first, so a repeated Start does not leave a second listener or loop
                // running.
                Stop();

                StartLinkageControlThread();

                m_OpenDoorConfig = RemoteOpenDoorHelper.Single.LoadConfig();
                if (m_OpenDoorConfig != null && m_OpenDoorConfig.OpenDoorEnabled)
                {
                    port = m_OpenDoorConfig.Port;
                    lock (m_httpListenerLock)
                    {
                        m_httpListener = new HttpListener();
                        m_httpListener.AuthenticationSchemes = AuthenticationSchemes.Anonymous;
                        m_httpListener.Prefixes.Add(string.Format("http://*:{0}/", port));

                        m_httpListener.Start();
                        TestHelper.OutputMsg(string.Format("监听端口:{0}成功", port), true);

                        // Arms the first asynchronous accept; GetContextCallBack re-arms after
                        // each request.
                        m_httpListener.BeginGetContext(new AsyncCallback(GetContextCallBack), m_httpListener);
                    }
                }
            }
            catch(Exception ex)
            {
                TestHelper.OutputMsg(string.Format("监听端口:{0}失败，原因：{1}", port.ToString(), ex.Message), true);
            }

        }

        public void Stop()
        {
            try
            {
                // Ending the linkage loop does not depend on a listener existing.
                m_LinkageThreadIndex++;

                if (m_httpListener != null)
                {
                    lock (m_httpListenerLock)
                    {
                        try
                        {
                            m_httpListener.Stop();
                            m_httpListener.Abort();

                        }
                        catch (Exception ex)
                        {
                            TestHelper.OutputMsg(ex.ToString(), true);
                        }
                        finally
                        {
                            m_httpListenserContexts.Clear();
                            m_httpListener = null;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg(ex.ToString(), true);
            }
        }

        private void StartLinkageControlThread()
        {
            m_LinkageThreadIndex++;
            ulong currentLinkageThreadIndex = m_LinkageThreadIndex;
            // The loop polls every 50 ms. Under the lock it takes out every entry whose elapsed
            // time exceeds its delay. It then sends them outside the lock, so slow device writes
            // do not block AddLinkageControl.
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                while (m_LinkageThreadIndex == currentLinkageThreadIndex)
                {
                    try
                    {
                        List<LinkageControlInfo> linkageInfoList = new List<LinkageControlInfo>();

                        lock (m_LinkageControlInfoListLock)
                        {
                            foreach (KeyValuePair<string, List<LinkageControlInfo>> item in m_LinkageControlInfoList)
                            {
                                if (item.Value != null)
                                {
                                    List<LinkageControlInfo> listRemove = new List<LinkageControlInfo>();
                                    foreach (LinkageControlInfo linkageInfo in item.Value)
                                    {
                                        // TickCount is in milliseconds. An entry queued at 10000
                                        // with DelayTime 500 fires once TickCount passes 10500.
                                        if (Math.Abs(Environment.TickCount - linkageInfo.TimeTick) > linkageInfo.DelayTime)
                                        {
                                            linkageInfoList.Add(linkageInfo);
                                            listRemove.Add(linkageInfo);
                                        }
                                    }

                                    foreach (LinkageControlInfo removeInfo in listRemove)
                                    {
                                        item.Value.Remove(removeInfo);
                                    }
                                }
                            }
                        }

                        if (linkageInfoList.Count > 0)
                        {
                            foreach (LinkageControlInfo item in linkageInfoList)
                            {
                                // The key is expected as device_point, for example "3_12" giving
                                // device 3 and point 12. Keys that do not parse are dropped
                                // without a write.
                                string[] deviceGroups = item.LinkageDevicePointKey.Split('_');
                                int deviceIndex = 0;
                                int devicePointIndex = 0;
                                if (deviceGroups.Length > 1
                                    && int.TryParse(deviceGroups[0], out deviceIndex)
                                    && int.TryParse(deviceGroups[1], out devicePointIndex))
                                {
                                    bool result = DeviceCommunicationManager.Single.SetDevicePoint(deviceIndex, devicePointIndex, item.LinkagePointValue);
                                    TestHelper.OutputMsg(string.Format("联动设备点[{0}]，值：{1}，结果：{2}", item.LinkageDevicePointKey, item.LinkagePointValue, result), true);
                                }
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        TestHelper.OutputMsg("联动控制出错：" + ex.ToString(), true);
                    }

                    Thread.Sleep(50);
                }
            });
        }

        /// <summary>
        /// Config values are matched against the triggering point. Each linkage whose PointValue
        /// equals linkageValue queues a write of ControlPointValue to ControlPoint, due after
        /// DelayTime. Nothing is queued until Start has loaded a config with a point list.
        /// </summary>
        public void AddLinkageControl(string linkageDevicePointKey, int linkageValue, int controlType)
        {
            try
            {
                if (m_OpenDoorConfig != null
                        && m_OpenDoorConfig.OpenDoorPointInfoList != null)
                {
                    // A nonzero controlType cancels writes still pending for this trigger before
                    // new ones are queued.
                    if (controlType != 0)
                    {
                        lock (m_LinkageControlInfoListLock)
                        {
                            if (m_LinkageControlInfoList.ContainsKey(linkageDevicePointKey))
                            {
                                m_LinkageControlInfoList[linkageDevicePointKey].Clear();
                            }
                        }
                    }

                    foreach (OpenDoorPointInfo item in m_OpenDoorConfig.OpenDoorPointInfoList)
                    {
                        if (item.OpenDoorPoint == linkageDevicePointKey)
                        {
                            foreach (LinkageInfo linkageInfo in item.LinkageInfoList)
                            {
                                if (linkageInfo.PointValue == linkageValue)
                                {
                                    LinkageControlInfo linkageControlInfo = new LinkageControlInfo();
                                    linkageControlInfo.TimeTick = Environment.TickCount;
                                    linkageControlInfo.DelayTime = linkageInfo.DelayTime;
                                    linkageControlInfo.LinkageDevicePointKey = linkageInfo.ControlPoint;
                                    linkageControlInfo.LinkagePointValue = linkageInfo.ControlPointValue;

                                    lock (m_LinkageControlInfoListLock)
                                    {
                                        if (m_LinkageControlInfoList.ContainsKey(linkageDevicePointKey))
                                        {
                                            m_LinkageControlInfoList[linkageDevicePointKey].Add(linkageControlInfo);
                                        }
                                        else
                                        {
                                            List<LinkageControlInfo> listLinkageControl = new List<LinkageControlInfo>();
                                            listLinkageControl.Add(linkageControlInfo);
                                            m_LinkageControlInfoList.Add(linkageDevicePointKey, listLinkageControl);
                                        }
                                    }
                                    TestHelper.OutputMsg(string.Format("缓存联动控制，点：{0} 值：{1} 延时：{2}", linkageControlInfo.LinkageDevicePointKey, linkageControlInfo.LinkagePointValue, linkageControlInfo.DelayTime), true);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg("添加点值联动控制出错：" + ex.ToString(), true);
            }
        }

        #region Private Method

        /// <summary>
        /// Accepts one request, records it, hands it to a task and re-arms the accept. After Stop,
        /// IsListening is false, so no further accept is armed.
        /// </summary>
        private void GetContextCallBack(IAsyncResult ar)
        {
            try
            {
                HttpListener listener = ar.AsyncState as HttpListener;
                if (listener.IsListening)
                {
                    HttpListenerContext context = listener.EndGetContext(ar);
                    context.Response.KeepAlive = true;
                    // If the key already exists, the stored context is kept.
                    m_httpListenserContexts.AddOrUpdate(context.GetHashCode(), context, (int key, HttpListenerContext value) => value);
                    PrecessHttpContext(context);
                    listener.BeginGetContext(new AsyncCallback(GetContextCallBack), listener);
                }
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg("接收http请求异常 , msg：" + ex.Message + " ;stack:" + ex.StackTrace, true);
                // After an error, the accept is re-armed so one bad request does not end
                // listening. If re-arming also fails, the server is stopped.
                try
                {
                    HttpListener listener = ar.AsyncState as HttpListener;
                    if (listener != null && listener.IsListening)
                        listener.BeginGetContext(new AsyncCallback(GetContextCallBack), listener);
                }
                catch (Exception retryEx)
                {
                    TestHelper.OutputMsg("接收http请求异常 , msg：" + retryEx.Message + " ;stack:" + retryEx.StackTrace, true);
                    if (m_httpListener != null)
                        Stop();
                }
            }
        }

        protected virtual void PrecessHttpContext(HttpListenerContext context)
        {

            // Each request runs on its own task, so the accept callback returns without waiting
            // for the action.
            Task<HttpListenerContext> tsk_get = new Task<HttpListenerContext>(PrecessHttpContextHandler, context);

            tsk_get.Start();
        }

        protected virtual HttpListenerContext PrecessHttpContextHandler(object context)
        {
            HttpListenerContext httpContext = context as HttpListenerContext;
            if (httpContext != null)
            {
                HttpListenerContext removeTmpContext = null;
                // The context leaves the pending table before its action runs.
                m_httpListenserContexts.TryRemove(httpContext.GetHashCode(), out removeTmpContext);
                ExecuteAction(httpContext);
            }

            return httpContext;
        }

        /// <summary>
        /// Every outcome is written with HTTP 200. Failures, including an unknown action name, are
        /// reported through resultCode and msg in the JSON body.
        /// </summary>
        protected void ExecuteAction(HttpListenerContext context)
        {
            ResultModel errResult = new ResultModel();
            errResult.resultCode = ErrorCode.Failed;
            errResult.msg = "接口不存在";
            try
            {
                string actionName = HttpContextExtend.GetActionName(context);
                string jsonContent = HttpContextExtend.GetRquestContent(context, System.Text.Encoding.UTF8);
                TestHelper.OutputMsg(string.Format("处理请求:{0} 参数：{1}", context.Request.Url.ToString(), jsonContent), true);
                ActionBase curAction = ActionFactory.CreateAction(actionName);
                if (curAction != null)
                {
                    // The reply is written inside the callback. A result that is not a ResultModel
                    // gets the failure body with its message replaced.
                    curAction.Execute(context, jsonContent, null, response =>
                    {
                        if (response is ResultModel)
                        {
                            ResultModel apiResult = response as ResultModel;
                            TestHelper.OutputMsg(string.Format("返回处理请求结果码:{0}，信息:{1}，地址:{2}", apiResult.resultCode, apiResult.msg, context.Request.Url.ToString()), true);
                            HttpContextExtend.RenderHttpCode(context, HttpStatusCode.OK, JsonConvert.SerializeObject(apiResult));
                        }
                        else
                        {
                            errResult.msg = "接口返回失败";
                            HttpContextExtend.RenderHttpCode(context, HttpStatusCode.OK, JsonConvert.SerializeObject(errResult));
                        }
                    });
                }
                else
                    HttpContextExtend.RenderHttpCode(context, HttpStatusCode.OK, JsonConvert.SerializeObject(errResult));

            }
            catch (Exception ex)
            {
                errResult.msg = ex.Message;
                HttpContextExtend.RenderHttpCode(context, HttpStatusCode.OK, JsonConvert.SerializeObject(errResult));
                TestHelper.OutputMsg(string.Format("处理http请求失败，原因：{0}", ex.Message), true);
            }
        }
        #endregion
    }

    /// <summary>
    /// One delayed write. TimeTick is the TickCount at queuing, DelayTime is in milliseconds, and
    /// the key is in device_point form.
    /// </summary>
    public class LinkageControlInfo
    {
        private int m_TimeTick;

        private int m_DelayTime;

        private string m_LinkageDevicePointKey="";

        private int m_LinkagePointValue;

        public int TimeTick
        {
            get { return m_TimeTick; }
            set { m_TimeTick = value; }
        }

        public int DelayTime
        {
            get { return m_DelayTime; }
            set { m_DelayTime = value; }
        }

        public string LinkageDevicePointKey
        {
            get { return m_LinkageDevicePointKey; }
            set { m_LinkageDevicePointKey = value; }
        }

        public int LinkagePointValue
        {
            get { return m_LinkagePointValue; }
            set { m_LinkagePointValue = value; }
        }
    }
}
