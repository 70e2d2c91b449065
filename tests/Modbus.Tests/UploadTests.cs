/*
 * Exercises ServerCommunication's private upload logic on its singleton through reflection.
 * GetDevicePointValueUploadStruct turns a reading into an upload entry only when needed, and
 * remembers each point's last sent content and tick in m_DevicePointValueList.
 * Single_ReceivedDevicePointData gathers a device's readings into one pending bag with command
 * 131105 in m_Ui20016MessageBagList. Because every test shares the singleton, each one uses its
 * own device id (501, 502, 503).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SyvoRo.ModbusCollectionServer;
using SyvoRo.ModbusCollectionServer.DeviceCommunication;
using WelneTro.UiMessage;
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessageDeviceStruct;
using WelneTro.UiObject;
using Xunit;

namespace Modbus.Tests
{
    public class UploadTests
    {
        /// <summary>
        /// Registers the object classes once, before any CreateObject call in the tests.
        /// </summary>
        static UploadTests()
        {
            UiAccessInitClass.InitDllAllClass();
            UiDeviceInitClass.InitDllAllClass();
        }

        private static UiNameObject NewDevice(int id)
        {
            UiNameObject device = UiNameObject.CreateObject(UiClassID.UiModbusTcpDevice);
            device.Id = id;
            device.FullName = "meter " + id;
            return device;
        }

        private static UiDevicePoint NewPoint(int deviceId, int index)
        {
            UiDevicePoint point = (UiDevicePoint)UiNameObject.CreateObject(UiClassID.UD_TYPE_LONG);
            // Point ids are deviceId*10+index, so device 501 point 1 gets id 5011 and the points
            // of different tests never share an entry keyed by point id.
            point.Id = deviceId * 10 + index;
            point.ParentDeviceID = deviceId;
            point.Index = index;
            return point;
        }

        private static object Call(string name, params object[] args)
        {
            // Lookup is by name among non-public instance methods, and Invoke wraps any exception
            // the method throws in a TargetInvocationException.
            return typeof(ServerCommunication).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ServerCommunication.Single, args);
        }

        private static FieldInfo Field(string name)
        {
            return typeof(ServerCommunication).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
        }

        [Fact]
        public void ValueIsUploadedOnlyWhenItsBytesChangeOrItWasLastSentAnHourAgo()
        {
            UiNameObject device = NewDevice(501);
            UiDevicePoint point = NewPoint(501, 1);

            Assert.NotNull(Call("GetDevicePointValueUploadStruct", device, point, 5));
            // The same value 5 gives the same content, and the tick is still recent, so nothing is
            // uploaded the second time.
            Assert.Null(Call("GetDevicePointValueUploadStruct", device, point, 5));
            DevicePointValueUploadStruct changed = (DevicePointValueUploadStruct)Call("GetDevicePointValueUploadStruct", device, point, 6);
            Assert.Equal(point.Id, changed.DevicePointID);
            Assert.Equal(DevicePoint.GetDevicePointContent(point, 6), changed.DevicePointValue);

            // Each entry is keyed by point id and holds the last sent content with the
            // Environment.TickCount of that send.
            Dictionary<int, KeyValuePair<string, int>> sent = (Dictionary<int, KeyValuePair<string, int>>)Field("m_DevicePointValueList").GetValue(ServerCommunication.Single);
            lock (sent)
            {
                // Keeps the content but moves the tick back 61 minutes (3,660,000 ms), so the
                // unchanged value 6 now counts as last sent more than an hour ago.
                sent[point.Id] = new KeyValuePair<string, int>(sent[point.Id].Key, Environment.TickCount - 61 * 60 * 1000);
            }
            Assert.NotNull(Call("GetDevicePointValueUploadStruct", device, point, 6));
        }

        [Fact]
        public void NegativeReadingOfSignedPointIsUploadedWithItsSign()
        {
            UiDevicePoint point = (UiDevicePoint)UiNameObject.CreateObject(UiClassID.UD_TYPE_SLONG);
            point.Id = 5031;
            // With a signed point class, -5 must decode back to -5 and not to a large unsigned
            // number.
            DevicePointValueUploadStruct value = (DevicePointValueUploadStruct)Call("GetDevicePointValueUploadStruct", NewDevice(503), point, -5);
            int offset = 0;
            Assert.Equal(-5, DevicePoint.GetDevicePointValue(point.ObjectClassId, value.DevicePointValue, ref offset));
        }

        [Fact]
        public void ReadingsOfOneDeviceMergeIntoOnePendingBag131105()
        {
            UiNameObject device = NewDevice(502);
            // a communication that is not open: the upload thread leaves the pending bags alone
            Field("m_communication").SetValue(ServerCommunication.Single, new UiServerTcpCommunication(new UiServerInfo()));
            Dictionary<int, UiDevicePoint> points = new Dictionary<int, UiDevicePoint>();
            for (int index = 1; index <= 3; index++)
            {
                points.Add(index, NewPoint(502, index));
            }
            Dictionary<int, Dictionary<int, UiDevicePoint>> pointList = (Dictionary<int, Dictionary<int, UiDevicePoint>>)Field("m_DevicePointList").GetValue(ServerCommunication.Single);
            lock (pointList)
            {
                // Device 502's points 1 to 3 must be in the map, since the handler resolves each
                // reading's index through it.
                pointList[502] = points;
            }

            ReceivedDevicePointArgs first = new ReceivedDevicePointArgs() { DeviceNameObject = device };
            first.DevicePointValueList.Add(new KeyValuePair<int, object>(1, 10));
            first.DevicePointValueList.Add(new KeyValuePair<int, object>(2, 20));
            Call("Single_ReceivedDevicePointData", first);
            ReceivedDevicePointArgs second = new ReceivedDevicePointArgs() { DeviceNameObject = device };
            second.DevicePointValueList.Add(new KeyValuePair<int, object>(2, 21));
            second.DevicePointValueList.Add(new KeyValuePair<int, object>(3, 30));
            // The second reading repeats point 2 with 21 and adds point 3 with 30.
            Call("Single_ReceivedDevicePointData", second);

            Dictionary<int, UiMessageBag> pending = (Dictionary<int, UiMessageBag>)Field("m_Ui20016MessageBagList").GetValue(ServerCommunication.Single);
            // The pending bags are keyed by device id, so both readings land in the single bag for
            // 502.
            UiMessageBag bag = pending[502];
            Assert.Equal(131105, bag.Head.CommandID);
            Assert.Equal(502, bag.MessageData[1]);
            List<DevicePointValueUploadStruct> values = (List<DevicePointValueUploadStruct>)bag.MessageData[2];
            // The expected order 2, 3, 1 means point 2's new value 21 replaced the earlier 20
            // inside the list. The second reading's points come first, and point 1 from the first
            // reading is left at the end.
            Assert.Equal(new[] { 2, 3, 1 }, values.Select(v => v.DevicePointIndex));
            Assert.Equal(DevicePoint.GetDevicePointContent(points[2], 21), values[0].DevicePointValue);
            Assert.Equal(DevicePoint.GetDevicePointContent(points[1], 10), values[2].DevicePointValue);
        }
    }
}
