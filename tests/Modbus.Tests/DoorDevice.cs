using System;
using System.IO;
using System.Linq;
using VCom.DeviceAPI;
using VCom.Windows.Common;
using WelneTro.UiObject;

namespace Modbus.Tests
{
    /// <summary>
    /// A door controller the device stand-in knows (its shipped Config\DeviceAPI\Devices.xml), on 127.0.0.1 by
    /// its MAC, whose model has one writable point (index 1, a 32-bit value at registers 10 and 11) and its
    /// version at point 2 in the point config the collection server reads; beside it a coil device model whose
    /// points 1 to 9 are coils 0 to 8, read in one block.
    /// </summary>
    static class DoorDevice
    {
        public const int Model = 5001;
        public const int Register = 10;
        public const int CoilModel = 5002;

        static DoorDevice()
        {
            UiAccessInitClass.InitDllAllClass();
            UiDeviceInitClass.InitDllAllClass();
            UiWorkStationInitClass.InitDllAllClass();
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(DevicePointConfigManager.Single.ConfigFolder);
            File.WriteAllText(Path.Combine(DevicePointConfigManager.Single.ConfigFolder, "Door.xml"),
                "<DevicePoints><DevicePoint Index=\"1\" Name=\"Lock\" Address=\"10\" Count=\"2\" ReadCommand=\"3\" WriteSingleCommand=\"6\" WriteMultipleCommand=\"16\" Type=\"FourSignedChar\" /></DevicePoints>");
            File.WriteAllText(Path.Combine(DevicePointConfigManager.Single.ConfigFolder, "Coils.xml"), "<DevicePoints>" + string.Concat(Enumerable.Range(0, 9).Select(i =>
                "<DevicePoint Index=\"" + (i + 1) + "\" Address=\"" + i + "\" Count=\"1\" ReadCommand=\"1\" WriteMultipleCommand=\"15\" />")) + "</DevicePoints>");
            File.WriteAllText(Path.GetDirectoryName(baseDir) + "\\Config\\DevicePoint\\DevicePointConfig.xml",
                "<Devices><Device Model=\"5001\" Name=\"Door\" RelationFile=\"Door.xml\" VersionPoint=\"2\" /><Device Model=\"5002\" Name=\"Coils\" RelationFile=\"Coils.xml\" /></Devices>");
        }

        /// <summary>
        /// The device object (client mode, found by MAC 00-11-22-33-44-&lt;number&gt;) as the
        /// workstation's device manager fills it.
        /// </summary>
        public static UiModbusTcpDeviceBase NewDevice(byte number)
        {
            UiModbusTcpDeviceBase device = (UiModbusTcpDeviceBase)UiNameObject.CreateObject(UiClassID.UiModbusTcpDevice);
            device.FullName = "door " + number;
            device.DeviceType = Model;
            device.MACAddress = BitConverter.ToInt64(new byte[] { 0x00, 0x11, 0x22, 0x33, 0x44, number, 0, 0 }, 0);
            device.NetAddress = "127.0.0.1";
            device.Port = 502;
            device.Address = 1;
            device.WorkMode = 0;
            device.CommunicateType = 0;
            return device;
        }

        /// <summary>The door point's value as the device holds it.</summary>
        public static int ReadValue(byte number)
        {
            byte[] data = new byte[4];
            Xunit.Assert.Equal(0, Command(number, 3, data));
            return (data[0] << 24) | (data[1] << 16) | (data[2] << 8) | data[3];
        }

        /// <summary>Sets the door point's value on the device itself.</summary>
        public static void WriteValue(byte number, int value)
        {
            byte[] data = new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
            Xunit.Assert.Equal(0, Command(number, 16, data));
        }

        private static int Command(byte number, int command, byte[] data)
        {
            IntPtr handle = KonNaDAPI.CreateNetworkDeviceW(Model, IntPtr.Zero, "00-11-22-33-44-0" + number);
            try
            {
                int length = 0;
                return KonNaDAPI.SyncModbusCmd(handle, command, Register, 2, data, data.Length, ref length, 1000);
            }
            finally
            {
                KonNaDAPI.CloseKndHandle(handle);
            }
        }
    }
}
