/*
 * Handles a door-control request whose JSON body carries key, value and controlType. The key is
 * split into a server number and a point number, and the boolean value is written to that device
 * point as 1 or 0. If the write succeeds, the same key, value and controlType are also registered
 * as a linkage control with OpenDoorHttpServer. Each path ends by passing a ResultModel to action.
 */
using SyvoRo.ModbusCollectionServer.DeviceCommunication;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using WelneTro;
using WelneTro.Common;

namespace SyvoRo.ModbusCollectionServer
{
    public class OpenDoorAction:ActionBase
    {
        public override void Execute(HttpListenerContext context, string content, Dictionary<string, string> query, Action<object> action)
        {
            ResultModel responseBase = new ResultModel();
            try
            {
                // Malformed JSON throws here and is answered through the catch block, with the
                // exception text as msg.
                JObject json = JsonConvert.DeserializeObject<JObject>(content);

                // A missing field gets the same "parameters incorrect" reply as a field that fails
                // to parse.
                if (json != null && json["key"] != null && json["value"] != null && json["controlType"]!=null)
                {
                    string key = json["key"].ToString();
                    // For example, "3_17" gives serversSn 3 and sn 17; segments after the second,
                    // as in "3_17_x", are ignored, and "3" alone fails the length check.
                    string[] arrs = key.Split('_');
                    int serversSn = 0;
                    int sn = 0;
                    int controlType = 0;
                    bool val = false;
                    // Parsing stops at the first failure; value must be a boolean text such as
                    // "true" or "False", so "1" is rejected, and controlType must be an integer.
                    bool isSuccess = arrs.Length > 1 && int.TryParse(arrs[0], out serversSn)&& int.TryParse(arrs[1], out sn)&&bool.TryParse(json["value"].ToString(),out val)&& int.TryParse(json["controlType"].ToString(), out controlType);
                    if (isSuccess)
                    {
                        //设置点的值
                        bool rv = DeviceCommunication.DeviceCommunicationManager.Single.SetDevicePoint(serversSn, sn, Convert.ToInt32(val));
                        // Convert.ToInt32 maps true to 1 and false to 0; the linkage control is
                        // registered only after a successful write, so a failed write changes
                        // nothing further.
                        if (!rv) {
                            responseBase.resultCode = ErrorCode.Failed;
                            responseBase.msg = "设置点值失败";

                        }else
                        {
                            //设置关联，后台开门强制执行
                            OpenDoorHttpServer.Single.AddLinkageControl(key, Convert.ToInt32(val),controlType);

                        }
                        action?.Invoke(responseBase);
                        return;
                    }
                    else
                    {
                        responseBase.resultCode = ErrorCode.Failed;
                        responseBase.msg = "参数不正确";
                        action?.Invoke(responseBase);
                        return;
                    }
                }
                else
                {
                    responseBase.resultCode = ErrorCode.Failed;
                    responseBase.msg = "参数不正确";
                    action?.Invoke(responseBase);
                }
            }
            catch (Exception ex)
            {
                responseBase.resultCode = ErrorCode.Failed;
                responseBase.msg = ex.Message;
                TestHelper.OutputMsg(ex.ToString(), true);
                action?.Invoke(responseBase);
            }
        }
    }
}
