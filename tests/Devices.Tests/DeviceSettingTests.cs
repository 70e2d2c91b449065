using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Runtime.InteropServices;
using System.Text;
using SyvoRo.Common.DeviceSettingAbout;
using VCom.DeviceAPI;
using VCom.Windows.Common;
using WelneTro.UiMessage;
using Xunit;

namespace Devices.Tests
{
    public class DeviceSettingTests
    {
        /// <summary>
        /// The dialog is created by reflection from the name the table gives; the dialogs are WPF
        /// windows, so the name is looked up in the assembly's metadata: a type of that name that
        /// derives from BaseSettingDialog.
        /// </summary>
        private static bool IsSettingDialog(string fullName)
        {
            using (FileStream stream = File.OpenRead(typeof(DeviceSettingConfigManager).Assembly.Location))
            using (PEReader peReader = new PEReader(stream))
            {
                MetadataReader reader = peReader.GetMetadataReader();
                Dictionary<string, TypeDefinition> types = new Dictionary<string, TypeDefinition>();
                foreach (TypeDefinitionHandle handle in reader.TypeDefinitions)
                {
                    TypeDefinition type = reader.GetTypeDefinition(handle);
                    types[reader.GetString(type.Namespace) + "." + reader.GetString(type.Name)] = type;
                }
                TypeDefinition current;
                if (!types.TryGetValue(fullName, out current))
                {
                    return false;
                }
                while (current.BaseType.Kind == HandleKind.TypeDefinition)
                {
                    current = reader.GetTypeDefinition((TypeDefinitionHandle)current.BaseType);
                    if (reader.GetString(current.Name) == "BaseSettingDialog")
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        [Fact]
        public void ModelTableNamesASettingDialogForEachSettingLength()
        {
            List<string> missing = new List<string>();
            foreach (int settingDataLength in new int[] { 680, 764, 704, 768, 252, 276, 192, 528, 1404, 452, 476, 127, 140 })
            {
                DeviceSettingConfigInfo configInfo = DeviceSettingConfigManager.Single.GetDeviceSettingConfigInfo(7, settingDataLength);
                Assert.Equal(7, configInfo.ModelId);
                if (!IsSettingDialog(configInfo.SettingDialog))
                {
                    missing.Add(settingDataLength + ": " + configInfo.SettingDialog);
                }
            }

            Assert.Empty(missing);
            Assert.Null(DeviceSettingConfigManager.Single.GetDeviceSettingConfigInfo(7, 100));
        }

        [Fact]
        public void MQTTSettingsWithCertificateGoInPacketsTheDeviceJoins()
        {
            MQTTSetStruct mqtt = new MQTTSetStruct();
            mqtt.URL = "127.0.0.1:1883";
            mqtt.User = "device";
            mqtt.Password = "secret";
            mqtt.SSL = 1;
            mqtt.CA = new string('C', 2000);
            mqtt.CERT = "";
            mqtt.KEY = "";
            bool? setResult = null;

            MQTTSettingHelper.Single.SetMQTTSetting("127.0.0.1", "02-00-00-00-21-01", (int)ConstValue.DeviceModelID.N7821, mqtt, result => setResult = result);

            Assert.True(setResult);
            MQTTGetStruct read = new MQTTGetStruct();
            MQTTSettingHelper.Single.GetMQTTSetting("127.0.0.1", "02-00-00-00-21-01", (int)ConstValue.DeviceModelID.N7821, result => read = result);
            Assert.Equal("127.0.0.1:1883", read.URL);
            Assert.Equal("device", read.User);
            Assert.Equal(1, read.SSL);
            Assert.Equal(1, read.CA);
            Assert.Equal(0, read.CERT);
        }

        /// <summary>
        /// 012's sync reads a stand-in device's settings (model N5001 in the shipped data files) and
        /// picks the layout by their length, then writes the platform's values back.
        /// </summary>
        [Fact]
        public void DeviceSettingsAreReadInTheirModelsLayoutAndWrittenBack()
        {
            byte[] data = DeviceSettingManager.Single.GetNetWorkDeviceSettingData(5001, "00-11-22-33-44-01", "127.0.0.1");
            Assert.Equal(Marshal.SizeOf(typeof(NewDeviceSettingStruct)), data.Length);
            NewDeviceSettingStruct setting = (NewDeviceSettingStruct)DeviceDataParse.BytesToStruct(data, typeof(NewDeviceSettingStruct));
            setting.ServerName = "127.0.0.1";
            setting.ServerPort = 22110;

            Assert.True(DeviceSettingManager.Single.SetNetWorkDeviceData(5001, "00-11-22-33-44-01", "127.0.0.1", DeviceDataParse.StructToBytes(setting)));

            data = DeviceSettingManager.Single.GetNetWorkDeviceSettingData(5001, "00-11-22-33-44-01", "127.0.0.1");
            setting = (NewDeviceSettingStruct)DeviceDataParse.BytesToStruct(data, typeof(NewDeviceSettingStruct));
            Assert.Equal("127.0.0.1", setting.ServerName);
            Assert.Equal(22110u, setting.ServerPort);
        }

        /// <summary>The fields of a field file, in its order, as DeviceFieldValueParse reads them.</summary>
        private static IEnumerable<DeviceFieldInfo> Fields(string fieldConfigFile)
        {
            MethodInfo parse = typeof(DeviceFieldValueParse).GetMethod("GetDeviceFieldInfoList", BindingFlags.Instance | BindingFlags.NonPublic);
            return ((Dictionary<string, DeviceFieldInfo>)parse.Invoke(DeviceFieldValueParse.Single, new object[] { fieldConfigFile.Replace('\\', Path.DirectorySeparatorChar) })).Values;
        }

        /// <summary>
        /// The settings dialog of a found N5001 (DeviceSettingDialog, 704 bytes) without its WPF
        /// controls: its page reads the search record and the settings in the order of the read
        /// field file, as DeviceFieldValueParse.SetDeviceData does; the write field file's fields,
        /// one changed, go back before the cascaded-device block (Finished).
        /// </summary>
        [Fact]
        public void AFoundDevicesSettingsAreReadIntoTheDialogsFieldsAndAChangedOneWrittenBack()
        {
            const string mac = "00-11-22-33-44-01";
            SearchNetworkDeviceInfo found = new SearchNetworkDeviceInfo();
            Assert.True(DeviceSettingManager.Single.GetNetWorkDeviceData(mac, ref found));
            string ip = DeviceDataParse.UIntToIPString(found.dwIP);
            NewDeviceSettingStruct setting = (NewDeviceSettingStruct)DeviceDataParse.BytesToStruct(DeviceSettingManager.Single.GetNetWorkDeviceSettingData(found.dwModel, mac, ip), typeof(NewDeviceSettingStruct));
            setting.Name = "N5001";
            setting.ServerName = "127.0.0.1";
            setting.DeviceId = 7;
            setting.AutoUploadData = 1;
            Assert.True(DeviceSettingManager.Single.SetNetWorkDeviceData(found.dwModel, mac, ip, DeviceDataParse.StructToBytes(setting)));

            byte[] settingData = DeviceSettingManager.Single.GetNetWorkDeviceSettingData(found.dwModel, mac, ip);
            DeviceSettingConfigInfo configInfo = DeviceSettingConfigManager.Single.GetDeviceSettingConfigInfo(found.dwModel, settingData.Length);
            byte[] pageData = DeviceDataParse.StructToBytes(found).Concat(settingData).ToArray();
            Dictionary<string, object> values = new Dictionary<string, object>();
            int offset = 0;
            foreach (DeviceFieldInfo field in Fields(configInfo.NetWorkConfigInfo.ReadFieldConfigFile))
            {
                values[field.FieldKey] = DeviceDataParse.BytesToObject(pageData, field.FieldByteLength, ref offset, field.DeviceFieldType, field.IsReverse, 1, true);
            }
            Assert.Equal(("N5001", "127.0.0.1", "7", true), (values["Name"], values["ServerName"], values["DeviceId"].ToString(), values["AutoUploadData"]));

            values["ServerPort"] = "22111";
            List<byte> written = new List<byte>();
            foreach (DeviceFieldInfo field in Fields(configInfo.NetWorkConfigInfo.WriteFieldConfigFile))
            {
                byte[] fieldData = new byte[field.FieldByteLength];
                byte[] value = DeviceDataParse.ObjectToBytes(values[field.FieldKey], field.DeviceFieldType, field.IsReverse);
                Array.Copy(value, fieldData, Math.Min(value.Length, fieldData.Length));
                written.AddRange(fieldData);
            }
            written.AddRange(settingData.Skip(124));
            Assert.Equal(settingData.Length, written.Count);
            Assert.True(DeviceSettingManager.Single.SetNetWorkDeviceData(found.dwModel, mac, ip, written.ToArray()));

            setting = (NewDeviceSettingStruct)DeviceDataParse.BytesToStruct(DeviceSettingManager.Single.GetNetWorkDeviceSettingData(found.dwModel, mac, ip), typeof(NewDeviceSettingStruct));
            Assert.Equal((22111u, "N5001", "127.0.0.1", (ushort)7, (ushort)1), (setting.ServerPort, setting.Name, setting.ServerName, setting.DeviceId, setting.AutoUploadData));
        }

        /// <summary>
        /// LogViewDialog reads a device's log record by record (C2000_ReadLog: status, count, index,
        /// the writing host's address, then the setting it shows as a CustomASettingStruct): a setting
        /// written through DeviceSettingManager is the last record.
        /// </summary>
        [Fact]
        public void ASettingWrittenIsTheLastRecordOfTheDevicesLog()
        {
            NewDeviceSettingStruct setting = (NewDeviceSettingStruct)DeviceDataParse.BytesToStruct(DeviceSettingManager.Single.GetNetWorkDeviceSettingData(5001, "00-11-22-33-44-01", "127.0.0.1"), typeof(NewDeviceSettingStruct));
            setting.ServerName = "logged";
            setting.ServerPort = 22112;
            Assert.True(DeviceSettingManager.Single.SetNetWorkDeviceData(5001, "00-11-22-33-44-01", "127.0.0.1", DeviceDataParse.StructToBytes(setting)));

            IntPtr udp = KonNaDAPI.CreateUdpConnectW(21677, 21678, null, "127.0.0.1", 0);
            IntPtr device = KonNaDAPI.CreateNetworkDeviceW(5001, IntPtr.Zero, "00-11-22-33-44-01");
            byte[] record = new byte[512];
            int length = 286;
            Assert.Equal(0, KonNaDAPI.C2000_ReadLog(udp, device, 0, record, ref length));
            int position = 2;
            short count = ParseUtility.ReadInt16(record, ref position);
            length = 286;
            Assert.Equal(0, KonNaDAPI.C2000_ReadLog(udp, device, count - 1, record, ref length));
            position = 10;
            CustomASettingStruct logged = (CustomASettingStruct)DeviceDataParse.BytesToStruct(ParseUtility.ReadByteArray(record, ref position, 276), typeof(CustomASettingStruct));
            Assert.Equal(("logged", 22112u), (logged.ServerName, logged.ServerPort));
            KonNaDAPI.CloseKndHandle(device);
            KonNaDAPI.CloseKndHandle(udp);
        }

        private static int SendConverterCommand(IntPtr udp, IntPtr device, int command, MemoryStream data)
        {
            byte[] reply = new byte[100];
            int length = reply.Length;
            Assert.Equal(0, KonNaDAPI.DoC2000ProtocolFunction(udp, device, command, data.ToArray(), (int)data.Length, command + 1, reply, ref length, 2000));
            return BitConverter.ToInt32(reply, 0);
        }

        /// <summary>
        /// The shipped converter (N8101: a model of 192 setting bytes, for which the device list opens
        /// ConverterDeviceDownloadDialog) takes a config as DownloadParamDialog sends it: 0xFF09
        /// packets of version, total length, offset, length and data, then 0xFF07 with version,
        /// length and GetCrcCCITT's CRC of the data; the device keeps it only when the CRC matches.
        /// </summary>
        [Fact]
        public void AConverterTakesADownloadedConfigOnlyWithItsCrc()
        {
            SearchNetworkDeviceInfo found = new SearchNetworkDeviceInfo();
            Assert.True(DeviceSettingManager.Single.GetNetWorkDeviceData("00-11-22-33-44-30", ref found));
            Assert.Equal(192, DeviceModelManager.Single.GetDeviceModelInfo(found.dwModel).SetttingInfoByteCount);

            IntPtr udp = KonNaDAPI.CreateUdpConnectW(21677, 21678, null, "127.0.0.1", 0);
            IntPtr device = KonNaDAPI.CreateNetworkDeviceW(found.dwModel, IntPtr.Zero, "00-11-22-33-44-30");
            byte[] data = Encoding.ASCII.GetBytes("123456789");
            // 0x31C3: GetCrcCCITT of these bytes (the CRC-16/XMODEM check value)
            foreach (int crc in new int[] { 0x31C2, 0x31C3 })
            {
                MemoryStream packet = new MemoryStream();
                packet.WriteObject(8);
                packet.WriteObject(data.Length);
                packet.WriteObject(0);
                packet.WriteObject(data.Length);
                packet.WriteObject(data);
                Assert.Equal(1, SendConverterCommand(udp, device, 0xFF09, packet));
                MemoryStream check = new MemoryStream();
                check.WriteObject(8);
                check.WriteObject(data.Length);
                check.WriteObject(crc);
                Assert.Equal(crc == 0x31C3 ? 0 : 1, SendConverterCommand(udp, device, 0xFF07, check));
            }
            KonNaDAPI.CloseKndHandle(device);
            KonNaDAPI.CloseKndHandle(udp);
        }
    }
}
