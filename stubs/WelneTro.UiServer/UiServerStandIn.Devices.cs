// Stands in for the platform server's device side: the rights it gives its logged-in operators on
// the devices it stores (STA_DEVICE 117452801, setting a point's value, as 005 tests it on the tree
// node); the online status (0x2001D: device ID, online) and version (0x2001E: device ID, version)
// the collection server reports - the online status is the value of the device's online point (its
// OnlinePointIndex, else 9999, the point 012 adds), kept, pushed and checked for alarms as an
// uploaded value is; the version is set on the device object and pushed as a modify notice
// (0xF004); and every uploaded value is also pushed as 0x2F005 to every logged-in client (003's
// points view refreshes on it).
// A point inserted or modified under a device, or under anything below one, gets that device as
// its ParentDeviceID (0x2000A, alarms, history and point values find it by it).
using System;
using System.Collections.Generic;
using System.IO;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiObject;

namespace WelneTro.UiServer
{
    public partial class UiServerStandIn
    {
        /// <summary>
        /// 设置设备点值的权限(设备类属性)
        /// </summary>
        private const int RIGHT_SET_DEVICE_POINT_VALUE = 117452801;

        /// <summary>
        /// 没有指定在线状态点的设备, 在线状态点的索引(设备管理导入点时添加)
        /// </summary>
        private const int DEFAULT_ONLINE_POINT_INDEX = 9999;

        /// <summary>
        /// 设备对象带上登录操作员的权限
        /// </summary>
        private static void GrantRights(UiNameObject nameObject)
        {
            if (nameObject != null && nameObject.NameObjectAttribute != null && UiNameObject.IsDerivedFrom(nameObject.ObjectClassId, UiClassID.STA_DEVICE))
            {
                nameObject.NameObjectAttribute.AddAttribute(UiClassID.STA_DEVICE, RIGHT_SET_DEVICE_POINT_VALUE);
            }
        }

        /// <summary>
        /// 设备(或设备之下的对象)之下插入或修改的点记下它的设备ID
        /// </summary>
        private void SetParentDevice(UiDevicePoint point, UiObjectIdentity parent)
        {
            StoredObject stored;
            while (point != null && m_objects.TryGetValue(parent, out stored))
            {
                if (stored.NameObject is UiDeviceBase)
                {
                    point.ParentDeviceID = stored.NameObject.Id;
                    return;
                }
                parent = stored.Parent;
            }
        }

        private UiDeviceBase FindDevice(int deviceID)
        {
            foreach (StoredObject stored in m_objects.Values)
            {
                UiDeviceBase device = stored.NameObject as UiDeviceBase;
                if (device != null && device.Id == deviceID)
                {
                    return device;
                }
            }
            return null;
        }

        /// <summary>
        /// 设备在线状态(0x2001D): 设备ID, 是否在线; 记为设备在线状态点的值并推送
        /// </summary>
        private void SetDeviceOnlineStatus(ClientInfo client, UiMessageBag bag, byte[] body)
        {
            int offset = 0;
            UiDeviceBase device = FindDevice(body.ReadInt32(ref offset));
            bool isOnline = body.ReadBoolean(ref offset);
            if (device == null)
            {
                Reply(client, bag, ResponseError.ErrorCode_ObjectNotExist);
                return;
            }
            UiDevicePoint point = FindPoint(device.Id, device.OnlinePointIndex != 0 ? device.OnlinePointIndex : DEFAULT_ONLINE_POINT_INDEX);
            byte[] value = BitConverter.GetBytes(isOnline ? 1 : 0);
            if (point != null && point.SetValue(value))
            {
                List<KeyValuePair<UiDevicePoint, byte[]>> values = new List<KeyValuePair<UiDevicePoint, byte[]>>() { new KeyValuePair<UiDevicePoint, byte[]>(point, value) };
                PushPointValues((int)device.ObjectClassId, device.Id, values);
                SavePointValues(values);
                RaiseAlarms(values);
                PushValueReport((int)device.ObjectClassId, device.Id, values);
            }
            Reply(client, bag, ResponseError.ErrorCode_OK);
        }

        /// <summary>
        /// 设备版本(0x2001E): 设备ID, 版本; 改设备对象并推送修改通知
        /// </summary>
        private void SetDeviceVersion(ClientInfo client, UiMessageBag bag, byte[] body)
        {
            int offset = 0;
            UiDeviceBase device = FindDevice(body.ReadInt32(ref offset));
            if (device == null)
            {
                Reply(client, bag, ResponseError.ErrorCode_ObjectNotExist);
                return;
            }
            device.Version = body.ReadInt32(ref offset);
            device.ModifyTime = DateTime.Now;
            Push(0xF004, (int)device.SaveMode, (int)device.SaveMode, device);
            Reply(client, bag, ResponseError.ErrorCode_OK);
        }

        /// <summary>
        /// 上传的点值推送给所有已登录的客户端(0x2F005), 与0x2F001同样布局
        /// </summary>
        private void PushValueReport(int deviceClassID, int deviceID, List<KeyValuePair<UiDevicePoint, byte[]>> values)
        {
            if (values.Count == 0)
            {
                return;
            }
            UiMessageBag push = new UiMessageBag(0x0002F005, m_serverNO);
            push.SourceBodyData = PointValuesBody(deviceClassID, deviceID, values);
            foreach (ClientInfo client in new List<ClientInfo>(m_clients.Values))
            {
                if (client.IsLogin)
                {
                    Send(client, push);
                }
            }
        }

        /// <summary>
        /// 点值推送的包体: 设备类ID, 设备ID, 点数, (点索引, 点类ID, 点ID, 值)
        /// </summary>
        private static byte[] PointValuesBody(int deviceClassID, int deviceID, List<KeyValuePair<UiDevicePoint, byte[]>> values)
        {
            MemoryStream body = new MemoryStream();
            body.WriteObject(deviceClassID);
            body.WriteObject(deviceID);
            body.WriteObject(values.Count);
            foreach (KeyValuePair<UiDevicePoint, byte[]> value in values)
            {
                body.WriteObject(value.Key.Index);
                body.WriteObject(value.Key.ObjectClassId);
                body.WriteObject(value.Key.Id);
                body.WriteObject(value.Value);
            }
            return body.ToArray();
        }
    }
}
