/*
 * Defines the outcomes of attaching a device connection and a callback type that receives the
 * client communication and its macBytes array, and reports one of those outcomes through the
 * supplied action rather than through a return value.
 */
using System;
using SyvoRo.Data;
using WelneTro;
using System.Net.Sockets;
using WelneTro.Common;
using SyvoRo.Common.DeviceSettingAbout;
using SyvoRo.Common;
using Newtonsoft.Json;

namespace SyvoRo.ModbusCollectionServer.DeviceCommunication
{
    public enum DeviceConnectedResult
    {
           
        /// <summary>
        /// 设备未找到
        /// </summary>
        DeviceNotFound=0,
        /// <summary>
        /// 初始化设备连接失败
        /// </summary>
        CommunicationInitFail = 1,

        Success=2
      
    }

    public delegate void DeviceConnectedHander(NetWorkClientCommunication communication,byte[] macBytes, Action<DeviceConnectedResult> action);

}
