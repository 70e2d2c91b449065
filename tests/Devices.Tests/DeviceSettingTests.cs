using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using SyvoRo.Common.DeviceSettingAbout;
using VCom.DeviceAPI;
using VCom.Windows.Common;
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

            MQTTSettingHelper.Single.SetMQTTSetting("127.0.0.1", "00-11-22-33-44-03", (int)ConstValue.DeviceModelID.N7821, mqtt, result => setResult = result);

            Assert.True(setResult);
            MQTTGetStruct read = new MQTTGetStruct();
            MQTTSettingHelper.Single.GetMQTTSetting("127.0.0.1", "00-11-22-33-44-03", (int)ConstValue.DeviceModelID.N7821, result => read = result);
            Assert.Equal("127.0.0.1:1883", read.URL);
            Assert.Equal("device", read.User);
            Assert.Equal(1, read.SSL);
            Assert.Equal(1, read.CA);
            Assert.Equal(0, read.CERT);
        }

        /// <summary>
        /// A mistyped MAC reaches no device: no settings are read (012 then says it can't get them).
        /// </summary>
        [Fact]
        public void AMistypedMACGetsNoSettings()
        {
            Assert.Null(DeviceSettingManager.Single.GetNetWorkDeviceSettingData(5001, "00-11-22-33-44-09", "127.0.0.1"));
        }

        /// <summary>
        /// A MAC typed in 012's device page as it is written gives, through the page's MAC editor, the
        /// number the device is saved with; the menus turn it back (BitConverter.GetBytes) into that
        /// MAC, which reaches the shipped N5001. A MAC missing a byte is refused.
        /// </summary>
        [Fact]
        public void AMACTypedAsWrittenReachesTheShippedDevice()
        {
            long macAddress;
            Assert.False(DeviceDataParse.MACStringToInt64("00-11-22-33-44", out macAddress));
            Assert.True(DeviceDataParse.MACStringToInt64("00-11-22-33-44-01", out macAddress));
            string mac = DeviceDataParse.BytesToMACString(System.BitConverter.GetBytes(macAddress));
            Assert.Equal("00-11-22-33-44-01", mac);
            Assert.NotNull(DeviceSettingManager.Single.GetNetWorkDeviceSettingData(5001, mac, "127.0.0.1"));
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
        /// The page's fields read from the search record and the settings in the order of the read
        /// field file, as DeviceFieldValueParse.SetDeviceData does.
        /// </summary>
        private static Dictionary<string, object> ReadFields(string readFieldConfigFile, SearchNetworkDeviceInfo found, byte[] settingData)
        {
            byte[] pageData = DeviceDataParse.StructToBytes(found).Concat(settingData).ToArray();
            Dictionary<string, object> values = new Dictionary<string, object>();
            int offset = 0;
            foreach (DeviceFieldInfo field in Fields(readFieldConfigFile))
            {
                values[field.FieldKey] = DeviceDataParse.BytesToObject(pageData, field.FieldByteLength, ref offset, field.DeviceFieldType, field.IsReverse, 1, true);
            }
            return values;
        }

        /// <summary>
        /// Writes to the device the write field file's fields with these values, each fitted to its
        /// length (DeviceFieldValueParse.GetDeviceData), then the cascaded-device block from 124 as
        /// it was read (Finished).
        /// </summary>
        private static void WriteBack(SearchNetworkDeviceInfo found, string mac, string writeFieldConfigFile, Dictionary<string, object> values, byte[] settingData)
        {
            List<byte> written = new List<byte>();
            foreach (DeviceFieldInfo field in Fields(writeFieldConfigFile))
            {
                byte[] fieldData = new byte[field.FieldByteLength];
                byte[] value = DeviceDataParse.ObjectToBytes(values[field.FieldKey], field.DeviceFieldType, field.IsReverse);
                Array.Copy(value, fieldData, Math.Min(value.Length, fieldData.Length));
                written.AddRange(fieldData);
            }
            written.AddRange(settingData.Skip(124));
            Assert.Equal(settingData.Length, written.Count);
            Assert.True(DeviceSettingManager.Single.SetNetWorkDeviceData(found.dwModel, mac, DeviceDataParse.UIntToIPString(found.dwIP), written.ToArray()));
        }

        /// <summary>The device of this MAC as a search finds it.</summary>
        private static SearchNetworkDeviceInfo Found(string mac)
        {
            SearchNetworkDeviceInfo found = new SearchNetworkDeviceInfo();
            Assert.True(DeviceSettingManager.Single.GetNetWorkDeviceData(mac, ref found));
            return found;
        }

        /// <summary>The settings the found device holds, in its layout.</summary>
        private static T Settings<T>(SearchNetworkDeviceInfo found, string mac)
        {
            return (T)DeviceDataParse.BytesToStruct(DeviceSettingManager.Single.GetNetWorkDeviceSettingData(found.dwModel, mac, DeviceDataParse.UIntToIPString(found.dwIP)), typeof(T));
        }

        /// <summary>Changes the settings the found device holds and returns them as it then holds them.</summary>
        private static byte[] Changed<T>(SearchNetworkDeviceInfo found, string mac, Func<T, T> change)
        {
            string ip = DeviceDataParse.UIntToIPString(found.dwIP);
            Assert.True(DeviceSettingManager.Single.SetNetWorkDeviceData(found.dwModel, mac, ip, DeviceDataParse.StructToBytes(change(Settings<T>(found, mac)))));
            return DeviceSettingManager.Single.GetNetWorkDeviceSettingData(found.dwModel, mac, ip);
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
            SearchNetworkDeviceInfo found = Found(mac);
            byte[] settingData = Changed<NewDeviceSettingStruct>(found, mac, setting =>
            {
                setting.Name = "N5001";
                setting.ServerName = "127.0.0.1";
                setting.DeviceId = 7;
                setting.AutoUploadData = 1;
                return setting;
            });
            DeviceSettingConfigInfo configInfo = DeviceSettingConfigManager.Single.GetDeviceSettingConfigInfo(found.dwModel, settingData.Length);
            Dictionary<string, object> values = ReadFields(configInfo.NetWorkConfigInfo.ReadFieldConfigFile, found, settingData);
            Assert.Equal(("N5001", "127.0.0.1", "7", true), (values["Name"], values["ServerName"], values["DeviceId"].ToString(), values["AutoUploadData"]));

            values["ServerPort"] = "22111";
            WriteBack(found, mac, configInfo.NetWorkConfigInfo.WriteFieldConfigFile, values, settingData);

            NewDeviceSettingStruct setting = Settings<NewDeviceSettingStruct>(found, mac);
            Assert.Equal((22111u, "N5001", "127.0.0.1", (ushort)7, (ushort)1), (setting.ServerPort, setting.Name, setting.ServerName, setting.DeviceId, setting.AutoUploadData));
        }

        /// <summary>
        /// The settings dialog of the shipped converter N8101 (ConverterDeviceSettingDialog, 192 bytes)
        /// without its WPF controls: every control its field files name, and the page's local-IP button
        /// and server address, stand in its style; its page reads the fields before the cascaded-device
        /// block, and a changed one goes back before that block (bytes 124 to 191, as Finished joins them).
        /// </summary>
        [Fact]
        public void AFoundConvertersSettingsAreReadIntoTheDialogsFieldsAndAChangedOneWrittenBack()
        {
            const string mac = "00-11-22-33-44-30";
            SearchNetworkDeviceInfo found = Found(mac);
            byte[] settingData = Changed<ConverterSettingStruct>(found, mac, setting =>
            {
                setting.Name = "N8101";
                setting.Baudrate = 9600;
                setting.SerialPortWorkType = 2;
                setting.SubDeviceData[0] = 1;
                return setting;
            });
            DeviceSettingConfigInfo configInfo = DeviceSettingConfigManager.Single.GetDeviceSettingConfigInfo(found.dwModel, settingData.Length);
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            HashSet<string> controls = XDocument.Load(configInfo.NetWorkConfigInfo.StyleFile.Replace('\\', Path.DirectorySeparatorChar)).Descendants().Select(e => (string)e.Attribute(x + "Name")).ToHashSet();
            IEnumerable<string> named = Fields(configInfo.NetWorkConfigInfo.ReadFieldConfigFile).Concat(Fields(configInfo.NetWorkConfigInfo.WriteFieldConfigFile)).Select(f => f.ControlName).Where(n => !string.IsNullOrEmpty(n));
            Assert.All(named.Concat(new[] { "btnLocalIP", "txtServerAddress" }), n => Assert.Contains(n, controls));

            Dictionary<string, object> values = ReadFields(configInfo.NetWorkConfigInfo.ReadFieldConfigFile, found, settingData);
            Assert.Equal(("N8101", 9600u), (values["Name"], values["Baudrate"]));

            values["ServerName"] = "127.0.0.1";
            WriteBack(found, mac, configInfo.NetWorkConfigInfo.WriteFieldConfigFile, values, settingData);

            ConverterSettingStruct setting = Settings<ConverterSettingStruct>(found, mac);
            Assert.Equal(("127.0.0.1", "N8101", 9600u, 2, (byte)1), (setting.ServerName, setting.Name, setting.Baudrate, setting.SerialPortWorkType, setting.SubDeviceData[0]));
        }
    }
}
