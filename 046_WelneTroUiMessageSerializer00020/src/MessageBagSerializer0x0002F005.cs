/*
 * Parses command 0x0002F005 into a UiClassID, an int id and a list of DevicePoint records. Each
 * record has a fixed 12-byte header (index, type, id) followed by a type-dependent value.
 * DevicePoint.GetDevicePointValue decodes that value while advancing the shared offset, and the
 * raw bytes it consumed are kept alongside the decoded value.
 */
using System;
using System.Collections.Generic;

using System.Runtime.Serialization.Formatters.Binary;
using WelneTro.UiMessage;
using WelneTro.UiMessageDeviceStruct;
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiObject;

namespace WelneTro.UiMessageSerializer0002_0003
{
    public class MessageBagSerializer0x0002F005 : Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 0x0002f005 }; }
        }

        /// <summary>
        ///  上位机收到 上传设备点UI数据的ID
        /// </summary>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag Bag = new UiMessageBag(head);
            int offset = 0;
            Bag.MessageData = new List<object>();

            Bag.MessageData.Add(ParseUtility.ReadUiClassID(bodyBytes,ref offset));   // 图元类型  无用
            Bag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref offset));   // 图元id    无用
            // A count of 0 or below yields an empty list. Points are read one after another, so a
            // misread value shifts every later point.
            int devicePointCount =  ParseUtility.ReadInt32(bodyBytes, ref offset);
            List<DevicePoint> devicePointLst = new List<DevicePoint>();

            DevicePoint devicePoint;
            for (int index = 0; index < devicePointCount; index++)
            {
                devicePoint = new DevicePoint();
                devicePoint.DeviceIndex = ParseUtility.ReadInt32(bodyBytes, ref offset);
                // 设备类型                                                                                   
                devicePoint.DeviceType = ParseUtility.ReadUiClassID(bodyBytes, ref offset);
                // 通道或者是参数的id or parentId
                devicePoint.ID = ParseUtility.ReadInt32(bodyBytes, ref offset);

                // startIndex marks where the value begins so the exact bytes consumed can be kept.
                // If the offset moves from 40 to 52, DataBytes gets the 12 bytes at 40 to 51.
                int startIndex = offset;

                // 把要解析的设备类型和设备数据全部拷贝到devicePoint.DataBytes中
                // 这样一来，当buffer在被转换为对象时设备类别为value才不会在解析时丢失数据
                devicePoint.DeviceData = DevicePoint.GetDevicePointValue(devicePoint.DeviceType, bodyBytes, ref offset);
                devicePoint.DataBytes = new byte[offset - startIndex];
                Array.Copy(bodyBytes, startIndex, (devicePoint.DataBytes), 0, devicePoint.DataBytes.Length);

                devicePointLst.Add(devicePoint);
            }
            // The final layout is [class id, int id, point list].
            Bag.MessageData.Add(devicePointLst);
            return Bag;
        }
    }
}
