/*
 * Asks a server for the 32-bit RGB colour value of each device point linked to a device, and hands
 * the result to a callback. It flattens the device-to-points map into unique 64-bit keys and
 * builds one request listing every distinct point. It then fills the answer back into a
 * key-to-colour dictionary. The colours in the reply are matched to the keys by position, in the
 * order the points were first met.
 */
using System;
using System.Collections.Generic;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessageCommonStruct;

namespace WelneTro.Reporting.Reports
{
    public class DevicePointDegreeEntity
    {
        /// <summary>
        /// 获取监控点的渲染颜色
        /// </summary>
        /// <param name="communication"></param>
        /// <param name="dicDeviceRelatedPoints"></param>
        /// <param name="action"></param>
        public static void GetDevicePointDegree(UiServerTcpCommunication communication, Dictionary<int, List<int>> dicDeviceRelatedPoints, 
            Action<object> action)
        {
            // Maps each combined device/point key to its colour; -1 stays for any point the reply
            // does not cover.
            Dictionary<long, int> dicDevicePointRgb = new Dictionary<long, int>();
            List<DevicePointMsg > points = new List<DevicePointMsg>();
            // Keeps the keys in request order, because the reply list is read by index and matched
            // against this list.
            List<long> keylist = new List<long>();
            foreach (KeyValuePair<int, List<int>> line in dicDeviceRelatedPoints)
            {
                foreach (int pointIndex in line.Value)
                {
                    // The device ID goes into the high 32 bits and the point index is added into
                    // the low bits, e.g. device 3, point 5 gives 3 × 4294967296 + 5 = 12884901893.
                    long key = (Convert.ToInt64(line.Key) << 32) + pointIndex;
                    // A point listed twice for the same device is requested only once, so the
                    // request and keylist stay aligned.
                    if (!dicDevicePointRgb.ContainsKey(key))
                    {
                        dicDevicePointRgb.Add(key, -1);
                        keylist.Add(key);
                        DevicePointMsg point = new DevicePointMsg();
                        point.DeviceID = (uint)line.Key;
                        point.PointIndex = (uint)pointIndex;
                        //FIELD_VALUE
                        point.Mask = 0x01;
                        points.Add(point);
                    }
                }
            }
            // All points travel in one message, so a single blocking round trip answers the whole
            // map.
            UiMessageBag bag = new UiMessageBag(UiFunctionCode.GetSpecialClassDevicePointField32BitRgbValue, communication.TopLevelServerNO);
            bag.MessageData.Add(points);

            UiMessageBag retBag = communication.SendMessageBagWait(bag);
            // On a null or failed reply the callback is never invoked, so callers get nothing
            // rather than an all -1 map.
            if (retBag != null && ResultCodeEnumJudgeHelper.IsSucceeded(retBag.Head.ErrorCode))
            {
                if (retBag.MessageData.Count > 0)
                {
                    List<int> rgbs = (List<int>)retBag.MessageData[0];
                    if (rgbs != null)
                    {
                        for (int i = 0; i < rgbs.Count; i++)
                        {
                            long key = keylist[i];
                            if (dicDevicePointRgb.ContainsKey(key))
                            {
                                dicDevicePointRgb[key] = rgbs[i];
                            }
                        }
                    }
                }
                // The callback runs only when the reply is not marked as having a follow-up
                // message.
                if (!retBag.Head.HasFollowMsg)
                {
                    action(dicDevicePointRgb);
                }
            }
        }
    }
}
