/*
 * Answers a request for door-control point status. It loads the open-door configuration, passes
 * its point list to ServerCommunication, and sends a ResultModel whose data holds the list that
 * comes back.
 */
using SyvoRo.ModbusCollectionServer;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using WelneTro;
using WelneTro.Common;
using WelneTro.UiMessageCommonStruct;

namespace SyvoRo.ModbusCollectionServer
{
    public class GetDeviceStatusAction : ActionBase
    {
        public override void Execute(HttpListenerContext context, string content, Dictionary<string, string> query, Action<object> action)
        {
            ResultModel responseBase = new ResultModel();
            try
            {
                OpenDoorConfig config = RemoteOpenDoorHelper.Single.LoadConfig();
                if (config != null && config.OpenDoorPointInfoList != null)
                {
                    // The response is sent only from inside this callback, so when the caller is
                    // answered depends on GetOpenDoorDevicePointStatusList.
                    ServerCommunication.Single.GetOpenDoorDevicePointStatusList(config.OpenDoorPointInfoList, (list) =>
                    {
                        responseBase.data = list;
                        action?.Invoke(responseBase);
                    });
                }
                else
                {
                    // When the configuration is missing, the default ResultModel is sent without
                    // its result code being set to Failed.
                    TestHelper.OutputMsg("获取控制点列表失败：配置对象为空", true);
                    action?.Invoke(responseBase);
                }
            }
            catch (Exception ex)
            {
                // Only exceptions raised while Execute itself runs reach this handler; they are
                // reported as Failed with the exception message.
                responseBase.resultCode = ErrorCode.Failed;
                responseBase.msg = ex.Message;
                TestHelper.OutputMsg(ex.ToString(), true);
                action?.Invoke(responseBase);
            }
        }
    }
}
