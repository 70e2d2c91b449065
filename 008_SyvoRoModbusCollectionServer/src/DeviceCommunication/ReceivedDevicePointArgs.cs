/*
 * Event payload pairing a device name object with a list of integer-keyed object values. The list
 * starts empty rather than null, so handlers can add to it directly.
 */
using System;
using System.Collections.Generic;
using WelneTro.UiObject;

namespace SyvoRo.ModbusCollectionServer.DeviceCommunication
{
    // 设备点值接收记录类
    public class ReceivedDevicePointArgs : EventArgs
    {
        // 设备名称
        private UiNameObject m_DeviceNameObject;
        public UiNameObject DeviceNameObject
        {
            get { return m_DeviceNameObject; }
            set { m_DeviceNameObject = value; }
        }

        // 点值列表
        private List<KeyValuePair<int, object>> m_DevicePointValueList = new List<KeyValuePair<int, object>>();
        public List<KeyValuePair<int, object>> DevicePointValueList
        {
            get { return m_DevicePointValueList; }
            set { m_DevicePointValueList = value; }
        }
    }
}
