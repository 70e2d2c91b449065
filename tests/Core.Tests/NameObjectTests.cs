/*
 * Round-trips UiNameObject subclasses through their byte form to show that writing and reading
 * agree. Most tests build an object from a class id with CreateObject, set fields, call ToBytes,
 * rebuild a copy with CreateObject(bytes), check each field and then check that the copy writes
 * the very same bytes. That last check holds only while the reader takes the same fields in the
 * same order as the writer. Other tests cover the SaveData size query, cut buffers, alarm records
 * and alarm condition parameters set by reflection. The static constructor runs the three
 * InitDllAllClass calls once, before any test here runs.
 */
using System;
using WelneTro.UiObject;
using Xunit;

namespace Core.Tests
{
    public class NameObjectTests
    {
        /// <summary>
        /// A static constructor runs once, before the first test in this class uses the type, so
        /// every test sees these three calls already made.
        /// </summary>
        static NameObjectTests()
        {
            UiAccessInitClass.InitDllAllClass();
            UiDeviceInitClass.InitDllAllClass();
            UiWorkStationInitClass.InitDllAllClass();
        }

        [Fact]
        public void OperatorFromBytesReadsBackFieldsAndWritesSameBytes()
        {
            UiOperator op = (UiOperator)UiNameObject.CreateObject(UiClassID.Operator);
            op.Id = 42;
            op.ServerNO = new UiServerNO(3);
            op.FullName = "admin";
            op.InvalidLoginTimes = 2;
            op.IdType = 5;
            op.ExpirationDay = 90;
            op.UsePolling = true;
            // The attribute is keyed by class id and a number, and it must be read back with the
            // same pair through TestAttribute.
            op.ObjectAttribute.AddAttribute(UiClassID.Operator, 7);
            op.AreaIDs = new System.Collections.Generic.HashSet<int> { 11, 12 };
            byte[] bytes = op.ToBytes();

            UiOperator copy = Assert.IsType<UiOperator>(UiNameObject.CreateObject(bytes));
            Assert.Equal(42, copy.Id);
            Assert.Equal(3, copy.ServerNO.Value);
            Assert.Equal("admin", copy.FullName);
            Assert.Equal(2, copy.InvalidLoginTimes);
            Assert.Equal(5, copy.IdType);
            Assert.Equal(90, copy.ExpirationDay);
            Assert.True(copy.UsePolling);
            Assert.True(copy.ObjectAttribute.TestAttribute(UiClassID.Operator, 7));
            // The copy gives the set back as an array, and the test expects the order 11, 12.
            Assert.Equal(new[] { 11, 12 }, copy.ArrayAreaIDs);
            Assert.Equal(bytes, copy.ToBytes());
        }

        [Fact]
        public void DeviceFromBytesReadsBackFieldsAndWritesSameBytes()
        {
            UiModbusTcpDeviceBase device = (UiModbusTcpDeviceBase)UiNameObject.CreateObject(UiClassID.UiModbusTcpDevice);
            device.FullName = "meter";
            device.MACAddress = 0x0000A1B2C3D4E5F6;
            device.NetAddress = "127.0.0.1";
            device.Port = 502;
            device.InitiativeUpload = true;
            device.ResponseTime = 1000;
            // Extra data is stored under a name, and ExtData_Get returns true only when it finds
            // that name.
            device.ObjectExtData.ExtData_Set("SamplingFrequency", 30);
            byte[] bytes = device.ToBytes();

            UiModbusTcpDeviceBase copy = Assert.IsType<UiModbusTcpDeviceBase>(UiNameObject.CreateObject(bytes));
            Assert.Equal("meter", copy.FullName);
            Assert.Equal(0x0000A1B2C3D4E5F6, copy.MACAddress);
            Assert.Equal("127.0.0.1", copy.NetAddress);
            Assert.Equal(502, copy.Port);
            Assert.True(copy.InitiativeUpload);
            Assert.Equal(1000, copy.ResponseTime);
            int sampling;
            Assert.True(copy.ObjectExtData.ExtData_Get("SamplingFrequency", out sampling));
            Assert.Equal(30, sampling);
            Assert.Equal(bytes, copy.ToBytes());
        }

        [Fact]
        public void ServerFromBytesReadsBackFieldsAndWritesSameBytes()
        {
            UiModbusCollectServer server = (UiModbusCollectServer)UiNameObject.CreateObject(UiClassID.ModbusCollectServer);
            server.Id = 7;
            server.PortList = new System.Collections.Generic.HashSet<int> { 502, 503 };
            server.MachineCode = new byte[] { 0x0A, 0xFF };
            byte[] bytes = server.ToBytes();

            UiModbusCollectServer copy = Assert.IsType<UiModbusCollectServer>(UiNameObject.CreateObject(bytes));
            Assert.Equal(7, copy.Id);
            Assert.Equal(new[] { 502, 503 }, copy.PortList);
            // The two bytes 0x0A and 0xFF come back as upper-case hex with two characters per
            // byte, "0A" then "FF", which gives "0AFF".
            Assert.Equal("0AFF", copy.StringMachineCode);
            // The copy keeps its class id, and that id is still known to sit under Server.
            Assert.True(UiNameObject.IsDerivedFrom(copy.ObjectClassId, UiClassID.Server));
            Assert.Equal(bytes, copy.ToBytes());
        }

        [Fact]
        public void PointFromBytesKeepsValueTextAndStrings()
        {
            UiNumericPoint point = (UiNumericPoint)UiNameObject.CreateObject(UiClassID.NumericPoint);
            point.ParentDeviceID = 8;
            point.Index = 4;
            point.Format = "2";
            // SetValue takes the raw bytes of the value, which here are the four bytes of the int
            // 1234, and returns true when it accepts them.
            Assert.True(point.SetValue(BitConverter.GetBytes(1234)));
            byte[] bytes = point.ToBytes();

            UiNumericPoint copy = Assert.IsType<UiNumericPoint>(UiNameObject.CreateObject(bytes));
            Assert.Equal(1234, copy.Value);
            // Even with Format "2", the value text here is the plain "1234".
            Assert.Equal("1234", copy.ValueString);
            Assert.Equal("2", copy.Format);
            Assert.Equal(8, copy.ParentDeviceID);
            Assert.Equal(bytes, copy.ToBytes());
            // a display type sends the text through 006's converter, which without 005's
            // assembly next to it gives the plain number
            copy.DataType = (int)SyvoRo.DevicePointConverterLib.DevicePointDisplayFormat.Version;
            string text = null;
            Assert.True(copy.GetValueDesc(ref text));
            Assert.Equal("1234", text);
        }

        [Fact]
        public void CreateObjectGivesRegisteredSubclassOrBase()
        {
            UiNameObject point = UiNameObject.CreateObject(UiClassID.AnalogPoint);
            Assert.IsType<UiAnalogPoint>(point);
            // not saved yet
            Assert.Equal(-1, point.Id);
            // a class with no wrapper of its own gets its nearest registered parent's
            Assert.IsType<UiAnalogPoint>(UiNameObject.CreateObject(UiClassID.UiAnalogLimitPoint));
            // A class id with no registered class at all gives a bare UiNameObject, not null.
            Assert.IsType<UiNameObject>(UiNameObject.CreateObject((UiClassID)987654));
        }

        [Fact]
        public unsafe void SaveDataReportsLengthFirstAndCutBytesGiveNoObject()
        {
            UiNameObject obj = UiNameObject.CreateObject(UiClassID.AreaGroup);
            obj.Id = 5;
            int size = 0;
            // A zero pointer asks only for the size: it writes nothing, returns 0 and puts the
            // needed length into size.
            Assert.Equal(0, obj.SaveData(IntPtr.Zero, ref size));
            Assert.True(size > 0);
            byte[] buffer = new byte[size];
            // The fixed statement pins the buffer, so the pointer stays valid across the SaveData
            // and CreateObject calls.
            fixed (byte* p = buffer)
            {
                Assert.Equal(size, obj.SaveData(new IntPtr(p), ref size));
                Assert.Equal(5, UiNameObject.CreateObject(new IntPtr(p), size, UiObjectSaveMode.All).Id);
                // A buffer one byte short gives null rather than a partly filled object.
                Assert.Null(UiNameObject.CreateObject(new IntPtr(p), size - 1, UiObjectSaveMode.All));
            }
        }

        [Fact]
        public void AlarmRecordLoadsBackAndCutRecordIsRefused()
        {
            UiAlarm alarm = new UiAlarm { ID = 99, AlarmClass = 6, Level = 2, Status = UiAlarm.StatusConfirmed, Desc = "door" };
            alarm.Param[4] = 3;
            byte[] bytes = alarm.ToBytes();

            UiAlarm copy = new UiAlarm();
            Assert.True(copy.LoadData(bytes));
            Assert.Equal(99UL, copy.ID);
            Assert.Equal("door", copy.Desc);
            // Setting Status to StatusConfirmed makes IsConfirmed true but leaves IsCleared false,
            // so the two states are tested apart.
            Assert.True(copy.IsConfirmed());
            Assert.False(copy.IsCleared());
            Assert.Equal(3, copy.GetAlarmInfo().Param[4]);
            // bytes[..^1] drops the last byte, and LoadData must then return false.
            Assert.False(new UiAlarm().LoadData(bytes[..^1]));
        }

        /// <summary>
        /// A .dcac import (012 DeviceCustomerAlarmConditionDialog) sets every writable property it
        /// finds in the file by reflection, then sends the condition to the server as bytes.
        /// </summary>
        [Fact]
        public void AlarmConditionParametersSetByReflectionTravelInTheBytes()
        {
            UiAlarmCondition condition = (UiAlarmCondition)UiNameObject.CreateObject(UiClassID.UiDevicePointAlarmCondition);
            UiParamInfo[] parameters = { new UiParamInfo { Param = "905,1001,0,3", Dec = "point" }, new UiParamInfo { Param = ">", Dec = "30" } };
            // The property is set by its name through reflection, as the import does, so renaming
            // ConditionParamCollection or removing its public setter would break that path.
            typeof(UiAlarmCondition).GetProperty("ConditionParamCollection").SetValue(condition, parameters, null);

            // Because the copy was made from the UiDevicePointAlarmCondition class id, it comes
            // back as that subclass.
            UiAlarmCondition copy = Assert.IsType<UiDevicePointAlarmCondition>(UiNameObject.CreateObject(condition.ToBytes()));
            // Assert.Equal compares the two arrays element by element, in order.
            Assert.Equal(parameters, copy.ConditionParamCollection);
        }
    }
}
