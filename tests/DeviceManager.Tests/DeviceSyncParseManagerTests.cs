/*
 * Checks that DeviceSyncParseManager.Single turns a device's settings into a Modbus TCP device
 * plus its serial sub-devices, and that the old server layout can be written back. The static
 * constructor registers the UI object classes before any test builds objects through UiNameObject.
 * Each test fills a layout struct and passes it, usually after a byte round trip, with a fresh
 * device from NewDevice. The tests then assert on the returned pair: Key is the updated device and
 * Value is the list of sub-devices.
 */
using System.Collections.Generic;
using SyvoRo.WorkStation.DeviceManager.Control;
using VCom.DeviceAPI;
using VCom.Windows.Common;
using WelneTro.UiObject;
using Xunit;

namespace DeviceManager.Tests
{
    /// <summary>
    /// Parameter sync with the hardware: the settings read from a device, parsed by their layout,
    /// become the platform's device object and its cascaded serial devices.
    /// </summary>
    public class DeviceSyncParseManagerTests
    {
        /// <summary>
        /// A static constructor runs once, before the class is first used, so these registrations
        /// are in place before NewDevice calls UiNameObject.CreateObject.
        /// </summary>
        static DeviceSyncParseManagerTests()
        {
            UiAccessInitClass.InitDllAllClass();
            UiDeviceInitClass.InitDllAllClass();
            UiWorkStationInitClass.InitDllAllClass();
        }

        /// <summary>
        /// Serializes the settings with StructToBytes and reads them back with BytesToStruct as
        /// typeof(T), so the parser gets a struct rebuilt from bytes, as a device answer would give
        /// it; the cast to T holds because the same type is passed in.
        /// </summary>
        static T FromDevice<T>(T settings)
        {
            // As the sync dialog does with the bytes the device answers.
            return (T)DeviceDataParse.BytesToStruct(DeviceDataParse.StructToBytes(settings), typeof(T));
        }

        static UiModbusTcpDeviceBase NewDevice()
        {
            // The cast relies on CreateObject returning a UiModbusTcpDeviceBase for this class ID.
            UiModbusTcpDeviceBase device = (UiModbusTcpDeviceBase)UiNameObject.CreateObject(UiClassID.UiModbusTcpDevice);
            // A preset name lets a test see whether an empty name read from the device overwrites
            // it or leaves it.
            device.FullName = "旧名称";
            return device;
        }

        [Fact]
        public void NewLayoutGivesDeviceAndTheCountedSerialDevices()
        {
            // The byte arrays are sized to the fixed lengths the struct's byte form holds;
            // SubDeviceCount is 2 although three slots get filled below.
            NewDeviceSettingStruct settings = new NewDeviceSettingStruct
            {
                Name = "控制器1",
                IPAddr = new byte[] { 127, 0, 0, 1 },
                Mask = new byte[4],
                GateWay = new byte[4],
                DnsServer = new byte[4],
                WorkType = 1,
                ServerName = "127.0.0.1",
                ServerPort = 22110,
                Reserved = new byte[20],
                SubDeviceCount = 2,
                SubDevices = new NewSubDeviceSettingStruct[16],
            };
            // The first sub-device sets every serial field, so each mapping can be checked one by
            // one below.
            settings.SubDevices[0] = new NewSubDeviceSettingStruct { SubDeviceModel = 5, SubDeviceAddress = 3, Name = "温湿度", Baudrate = 9600, Databit = 8, Stopbit = 1, Parity = 2, HeaderTimeout = 500, SpanTimeout = 20 };
            settings.SubDevices[1] = new NewSubDeviceSettingStruct { SubDeviceModel = 6, SubDeviceAddress = 4, Name = "电表", Baudrate = 19200, Databit = 7 };
            // This slot lies past SubDeviceCount and must not come back as a sub-device.
            settings.SubDevices[2] = new NewSubDeviceSettingStruct { SubDeviceModel = 7, SubDeviceAddress = 5, Name = "不计" };

            KeyValuePair<UiModbusTcpDeviceBase, List<UiComDeviceBase>> result =
                DeviceSyncParseManager.Single.DeviceStructToWorkStationDevice(FromDevice(settings), NewDevice());

            Assert.Equal("控制器1", result.Key.FullName);
            Assert.Equal("127.0.0.1", result.Key.NetAddress);
            Assert.Equal(1, result.Key.WorkMode);
            // Address is expected to be the numeric form of the same IP, as IPStringToInt gives it
            // with the flag set.
            Assert.Equal(DeviceDataParse.IPStringToInt("127.0.0.1", true), result.Key.Address);
            Assert.Equal(22110, result.Key.Port);
            // Two, matching SubDeviceCount and not the three filled slots: the count decides how
            // many slots are read.
            Assert.Equal(2, result.Value.Count);
            UiComDeviceBase com = result.Value[0];
            Assert.Equal(5, com.ComDeviceType);
            Assert.Equal(3, com.Address);
            Assert.Equal("温湿度", com.FullName);
            Assert.Equal(9600, com.Rate);
            Assert.Equal(8, com.DataBits);
            Assert.Equal(1, com.StopBit);
            Assert.Equal(2, com.Parity);
            // The layout's HeaderTimeout lands in HeadTimeOut and its SpanTimeout in
            // IntervalTimeOut.
            Assert.Equal(500, com.HeadTimeOut);
            Assert.Equal(20, com.IntervalTimeOut);
            Assert.Equal("电表", result.Value[1].FullName);
            Assert.Equal(19200, result.Value[1].Rate);
        }

        [Fact]
        public void OldLayoutSkipsEmptySlotsAndKeepsTheNameWhenTheDeviceHasNone()
        {
            // The old layout has no sub-device count, so which slots are used must come from the
            // slots themselves; the device name is empty.
            OldDeviceSettingStruct settings = new OldDeviceSettingStruct
            {
                Name = "",
                IPAddr = new byte[] { 127, 0, 0, 2 },
                Mask = new byte[4],
                GateWay = new byte[4],
                SubDevices = new OldSubDeviceSettingStruct[16],
            };
            // Every one of the 16 slots starts marked with model 0xFFFF and an empty name, so only
            // slots filled afterwards should give sub-devices.
            for (int i = 0; i < settings.SubDevices.Length; i++)
            {
                settings.SubDevices[i] = new OldSubDeviceSettingStruct { Model = 0xFFFF, Name = "" };
            }
            // Slot 0 stays marked empty ahead of this one, which shows that reading goes on past
            // an empty slot instead of stopping there.
            settings.SubDevices[1] = new OldSubDeviceSettingStruct { Model = 9, Address = 12, Name = "门禁" };

            KeyValuePair<UiModbusTcpDeviceBase, List<UiComDeviceBase>> result =
                DeviceSyncParseManager.Single.DeviceStructToWorkStationDevice(FromDevice(settings), NewDevice());

            // The device sent an empty name, so the name NewDevice set is kept.
            Assert.Equal("旧名称", result.Key.FullName);
            Assert.Equal("127.0.0.2", result.Key.NetAddress);
            UiComDeviceBase com = Assert.Single(result.Value);
            Assert.Equal(9, com.ComDeviceType);
            Assert.Equal(12, com.Address);
            Assert.Equal("门禁", com.FullName);
        }

        [Fact]
        public void OldServerLayoutWrittenBackKeepsItsWorkMode()
        {
            // The server layout wraps the old device layout, here with no sub-device slots, and
            // adds the work type and server fields.
            OldServerDeviceSettingStruct settings = new OldServerDeviceSettingStruct
            {
                DeviceSetting = new OldDeviceSettingStruct { Name = "控制器2", IPAddr = new byte[] { 127, 0, 0, 3 }, SubDevices = new OldSubDeviceSettingStruct[0] },
                WorkType = 2,
                AutoUploadData = 1,
                ServerName = "127.0.0.1",
                ServerPort = 22110,
            };
            // The struct goes in as built, without the byte round trip.
            UiModbusTcpDeviceBase device = DeviceSyncParseManager.Single.DeviceStructToWorkStationDevice(settings, NewDevice()).Key;

            // Without a connection the sub-device list is not read, and the settings go back at once.
            OldServerDeviceSettingStruct written = default(OldServerDeviceSettingStruct);
            // The callback receives the struct meant for the device, and the test captures it in
            // written.
            DeviceSyncParseManager.Single.WorkStationDeviceToOldServerDeviceStruct(device, null, settings, s => written = s);

            // The work type read from the device survives the parse into the platform device and
            // the way back.
            Assert.Equal(2, written.WorkType);
        }
    }
}
