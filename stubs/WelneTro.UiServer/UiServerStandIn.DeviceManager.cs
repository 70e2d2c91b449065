// Stands in for the platform server's answers to the device manager (012): one point of a device
// by point index (0x2000A: expressions' point path, linkage point names), the keys of all objects of
// a class with their sub-class (0x2001B: devices a batch point import can go to), and the objects
// inside a container (0x20018: the points of a workspace, the alarm conditions of an area), each
// from the in-memory store in the layout 046's reply serializer reads.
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
        /// 设备的点(按设备ID与点索引); 没有时为null
        /// </summary>
        private UiDevicePoint FindPoint(int deviceID, int pointIndex)
        {
            foreach (StoredObject stored in m_objects.Values)
            {
                UiDevicePoint point = stored.NameObject as UiDevicePoint;
                if (point != null && point.ParentDeviceID == deviceID && point.Index == pointIndex)
                {
                    return point;
                }
            }
            return null;
        }

        /// <summary>
        /// 取一个点: 设备ID, 点索引, 保存方式; 应答: 点对象长度, 点对象
        /// </summary>
        private void GetSinglePoint(ClientInfo client, UiMessageBag bag, byte[] body)
        {
            int offset = 0;
            int deviceID = body.ReadInt32(ref offset);
            UiDevicePoint point = FindPoint(deviceID, body.ReadInt32(ref offset));
            MemoryStream reply = new MemoryStream();
            if (point != null)
            {
                reply.WriteObjectWithLength(point);
            }
            ReplyBody(client, bag, point == null ? ResponseError.ErrorCode_ObjectNotExist : ResponseError.ErrorCode_OK, reply.ToArray());
        }

        /// <summary>
        /// 取某类(是否含派生类)的全部对象键: 服务器编号, 类ID, 是否含派生类; 应答: 数量, (类ID, ID, 服务器编号, 子类ID)
        /// </summary>
        private void GetClassObjectKeys(ClientInfo client, UiMessageBag bag, byte[] body)
        {
            int offset = 0;
            body.ReadInt32(ref offset);
            UiClassID classID = body.ReadUiClassID(ref offset);
            bool isDerivedClass = body.ReadBoolean(ref offset);
            List<UiNameObject> objects = ObjectsOfClass(classID, isDerivedClass);
            MemoryStream reply = new MemoryStream();
            reply.WriteObject(objects.Count);
            foreach (UiNameObject nameObject in objects)
            {
                UiDeviceBase device = nameObject as UiDeviceBase;
                reply.WriteObject((int)nameObject.ObjectClassId);
                reply.WriteObject(nameObject.Id);
                reply.WriteObject(m_serverNO.Value);
                reply.WriteObject(device == null ? 0 : device.ObjectSubClassID);
            }
            ReplyBody(client, bag, ResponseError.ErrorCode_OK, reply.ToArray());
        }

        /// <summary>
        /// 取容器(按ID)之下的全部对象: 容器ID, 保存方式; 应答: 数量, (地图文件名, 对象长度, 对象); 这里没有地图文件, 文件名为空
        /// </summary>
        private void GetContainerObjects(ClientInfo client, UiMessageBag bag, byte[] body)
        {
            int offset = 0;
            int containerID = body.ReadInt32(ref offset);
            List<UiObjectIdentity> contained = null;
            foreach (KeyValuePair<UiObjectIdentity, StoredObject> pair in m_objects)
            {
                if (pair.Key.Id == containerID)
                {
                    contained = SubTree(pair.Key);
                    contained.RemoveAt(0);
                    break;
                }
            }
            MemoryStream reply = new MemoryStream();
            reply.WriteObject(contained == null ? 0 : contained.Count);
            foreach (UiObjectIdentity identity in contained ?? new List<UiObjectIdentity>())
            {
                reply.WriteObject("");
                reply.WriteObjectWithLength(m_objects[identity].NameObject);
            }
            ReplyBody(client, bag, contained == null ? ResponseError.ErrorCode_ObjectNotExist : ResponseError.ErrorCode_OK, reply.ToArray());
        }
    }
}
