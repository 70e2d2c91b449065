/*
 * Singleton holding the "v1" route and a table that maps request action names to action class
 * names; the constructor fills it with two entries.
 */
using System.Collections.Generic;

namespace SyvoRo.ModbusCollectionServer
{
    public class HttpAction
    {
        public readonly string Route = "v1";

        public Dictionary<string, string> Actions = new Dictionary<string, string>();

        private HttpAction()
        {
            //添加请求方法类型 [

            Actions.Add("OpenDoor", "OpenDoorAction"); // 开门
            Actions.Add("GetDeviceStatus", "GetDeviceStatusAction");    // 获取设备状态
            // ]
        }

        public static readonly HttpAction Instance = new HttpAction();

    }
}
