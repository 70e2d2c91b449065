// Stand-in for the maker's device SDK wrapper VCom.DeviceAPI (KonNaDAPI, outside code that can't be
// had; the real one drives field devices over UDP 21677/21678, TCP and serial ports). This plain
// stand-in keeps its devices in memory: handles for connections, listeners and devices; Modbus
// reads and writes against each device's registers; setting blocks, passwords and logs per device;
// searches that find the devices it was told of - those named in Config\DeviceAPI\Devices.xml
// (<Device Model MAC IP Address Com Version1 Version2 ProtocolVersion/>, cascaded devices as child
// <Device Model Address/> elements, register values it starts with as child <Register Address Value/>
// elements); a network device not named there does not answer. A device's setting block starts
// zeroed at its model's length (SettingInfoByteCount in Config\DeviceModel\DeviceModelConfig.xml,
// the sub-device models for devices without a MAC); each setting written is logged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Linq;

namespace VCom.DeviceAPI
{
    public delegate void FN_lpOnTcpOpen(IntPtr hListenConnect, IntPtr hConnect, IntPtr pParam);
    public delegate void FN_lpOnTcpClose(IntPtr hConnect, IntPtr pParam);
    public delegate void FN_lpOnAutoSendRegValue(IntPtr hDevice, int nCmd, int nResponseDataBytes, IntPtr pDataHandle, int nCount, IntPtr pParam);
    public delegate void FN_lpOnKndHandleClosing(IntPtr hKndHandle, int nHandleType, IntPtr pParam);

    public static partial class KonNaDAPI
    {
        /// <summary>Commands of the device protocol (DoC2000ProtocolFunction).</summary>
        public enum DeviceProtocolCommandType
        {
            c_SetProtocolConfigData = 0xFF07,
            c_SetProtocolConfigDataReturn = 0xFF08,
            c_PenetrateWriteParamData = 0xFF09,
            c_PenetrateWriteParamDataReturn = 0xFF0A,
        }

        /// <summary>Return codes.</summary>
        public const int KND_OK = 0;
        public const int KND_ERR_HANDLE = -1;
        public const int KND_ERR_NODEVICE = -2;
        public const int KND_ERR_PARAM = -3;
        public const int KND_ERR_PASSWORD = -4;
        public const int KND_ERR_CMD = -5;

        /// <summary>A device the stand-in knows: its identity, registers, settings, password and log.</summary>
        class Device
        {
            public int Model;
            public string MAC = "";
            public string IP = "";
            public int Address;
            public string Com = "";
            public ushort Version1;
            public ushort Version2;
            public readonly Dictionary<int, ushort> Registers = new Dictionary<int, ushort>();
            public readonly Dictionary<int, bool> Coils = new Dictionary<int, bool>();
            public ushort ProtocolVersion;
            public byte[] Setting;
            public byte[] Password = new byte[0];
            /// <summary>Each setting written: the writing host's address (4 bytes), then the setting.</summary>
            public readonly List<byte[]> Logs = new List<byte[]>();
            public readonly List<Device> Cascade = new List<Device>();
        }

        enum HandleKind { Connect = 1, Listen = 2, Device = 3 }

        class Handle
        {
            public HandleKind Kind;
            public string Address = "";
            /// <summary>The local address a UDP channel was opened on.</summary>
            public string LocalAddress = "";
            public int Port;
            public Device Device;
            public Handle Connect;
            public Dictionary<string, string> Options = new Dictionary<string, string>();
            public FN_lpOnTcpClose OnClose;
            public IntPtr OnCloseParam;
        }

        static readonly object s_Lock = new object();
        static readonly Dictionary<long, Handle> s_Handles = new Dictionary<long, Handle>();
        static readonly List<Device> s_Devices = new List<Device>();
        static long s_NextHandle = 0x1000;
        static bool s_Loaded;
        static FN_lpOnKndHandleClosing s_OnClosing;
        static IntPtr s_OnClosingParam;

        static void LoadDevices()
        {
            if (s_Loaded)
            {
                return;
            }
            s_Loaded = true;
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "DeviceAPI", "Devices.xml");
            if (!File.Exists(file))
            {
                return;
            }
            foreach (XElement node in XDocument.Load(file).Root.Elements("Device"))
            {
                Device device = ReadDevice(node);
                foreach (XElement child in node.Elements("Device"))
                {
                    device.Cascade.Add(ReadDevice(child));
                }
                foreach (XElement register in node.Elements("Register"))
                {
                    device.Registers[(int)register.Attribute("Address")] = (ushort)(int)register.Attribute("Value");
                }
                s_Devices.Add(device);
            }
        }

        static Device ReadDevice(XElement node)
        {
            int i;
            ushort u;
            return new Device
            {
                Model = int.TryParse((string)node.Attribute("Model"), out i) ? i : 0,
                MAC = NormalizeMac((string)node.Attribute("MAC")),
                IP = (string)node.Attribute("IP") ?? "",
                Address = int.TryParse((string)node.Attribute("Address"), out i) ? i : 0,
                Com = (string)node.Attribute("Com") ?? "",
                Version1 = ushort.TryParse((string)node.Attribute("Version1"), out u) ? u : (ushort)0,
                Version2 = ushort.TryParse((string)node.Attribute("Version2"), out u) ? u : (ushort)0,
                ProtocolVersion = ushort.TryParse((string)node.Attribute("ProtocolVersion"), out u) ? u : (ushort)0,
            };
        }

        static string NormalizeMac(string mac)
        {
            return (mac ?? "").Replace(":", "-").ToUpperInvariant();
        }

        static IntPtr NewHandle(Handle handle)
        {
            lock (s_Lock)
            {
                long id = s_NextHandle++;
                s_Handles[id] = handle;
                return new IntPtr(id);
            }
        }

        static Handle GetHandle(IntPtr handle)
        {
            lock (s_Lock)
            {
                Handle h;
                return s_Handles.TryGetValue(handle.ToInt64(), out h) ? h : null;
            }
        }

        static Device DeviceOf(IntPtr hDevice)
        {
            Handle h = GetHandle(hDevice);
            return h != null && h.Kind == HandleKind.Device ? h.Device : null;
        }

        /// <summary>Whether the handle is an open one of this SDK.</summary>
        public static bool KanNaDHandleIsTrue(IntPtr handle)
        {
            return GetHandle(handle) != null;
        }

        /// <summary>Same as KanNaDHandleIsTrue.</summary>
        public static bool DravaZoHandleIsTrue(IntPtr handle)
        {
            return KanNaDHandleIsTrue(handle);
        }

        public static int KND_GetCurrentThread(int reserved)
        {
            return Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>A TCP connection to a known device's address (opened shortly after); zero when no device is there.</summary>
        public static IntPtr CreateTcpConnectW(string ip, int port, int timeout, FN_lpOnTcpOpen onOpen, IntPtr openParam, int openThreadId,
            FN_lpOnTcpClose onClose, IntPtr closeParam, int closeThreadId)
        {
            lock (s_Lock)
            {
                LoadDevices();
                if (!s_Devices.Any(d => d.IP == ip))
                {
                    return IntPtr.Zero;
                }
            }
            IntPtr handle = NewHandle(new Handle { Kind = HandleKind.Connect, Address = ip ?? "", Port = port, OnClose = onClose, OnCloseParam = closeParam });
            if (onOpen != null)
            {
                // the connection opens after the call has returned its handle, as a TCP connect does
                ThreadPool.QueueUserWorkItem(o =>
                {
                    Thread.Sleep(50);
                    onOpen(IntPtr.Zero, handle, openParam);
                });
            }
            return handle;
        }

        /// <summary>Listens on the port; devices of the stand-in do not dial in, so no connection opens.</summary>
        public static IntPtr CreateTcpListenW(int port, FN_lpOnTcpOpen onListenOpen, IntPtr listenOpenParam, FN_lpOnTcpClose onListenClose, IntPtr listenCloseParam,
            FN_lpOnTcpOpen onTcpOpen, IntPtr tcpOpenParam, FN_lpOnTcpClose onTcpClose, IntPtr tcpCloseParam, string option,
            int listenOpenThreadId, int listenCloseThreadId, int tcpOpenThreadId, int tcpCloseThreadId)
        {
            if (port <= 0 || port > 65535)
            {
                return IntPtr.Zero;
            }
            IntPtr handle = NewHandle(new Handle { Kind = HandleKind.Listen, Port = port, OnClose = onListenClose, OnCloseParam = listenCloseParam });
            if (onListenOpen != null)
            {
                onListenOpen(IntPtr.Zero, handle, listenOpenParam);
            }
            return handle;
        }

        public static int StopTcpListen(IntPtr handle)
        {
            return CloseKndHandle(handle);
        }

        /// <summary>A UDP channel (to <paramref name="remoteIp"/>, or broadcast when it is empty).</summary>
        public static IntPtr CreateUdpConnectW(int localPort, int remotePort, string localIp, string remoteIp, int option)
        {
            return NewHandle(new Handle { Kind = HandleKind.Connect, Address = remoteIp ?? "", LocalAddress = localIp ?? "", Port = remotePort });
        }

        /// <summary>A serial port ("COM1"...).</summary>
        public static IntPtr CreateSerialPortConnect(string com, int timeout)
        {
            if (string.IsNullOrEmpty(com))
            {
                return IntPtr.Zero;
            }
            return NewHandle(new Handle { Kind = HandleKind.Connect, Address = com });
        }

        /// <summary>
        /// A network device of that model and MAC, bound to the connection when one is given; zero
        /// for a MAC the stand-in does not know, as for a device that does not answer.
        /// </summary>
        public static IntPtr CreateNetworkDeviceW(int model, IntPtr hConnect, string mac)
        {
            Device device;
            lock (s_Lock)
            {
                LoadDevices();
                string key = NormalizeMac(mac);
                device = key.Length == 0 ? new Device { Model = model } : s_Devices.FirstOrDefault(d => d.MAC == key);
            }
            if (device == null)
            {
                return IntPtr.Zero;
            }
            return NewHandle(new Handle { Kind = HandleKind.Device, Device = device, Connect = GetHandle(hConnect) });
        }

        /// <summary>
        /// A serial (RS-485) device of that model at that address on the port's connection (without
        /// one, also a cascaded device of a known device).
        /// </summary>
        public static IntPtr CreateSerialPortDevice(int model, int address, IntPtr hConnect)
        {
            Handle connect = GetHandle(hConnect);
            string com = connect != null ? connect.Address : "";
            Device device;
            lock (s_Lock)
            {
                LoadDevices();
                device = s_Devices.Concat(s_Devices.SelectMany(d => d.Cascade)).FirstOrDefault(d => d.Address == address && d.Com == com && d.Model == model);
                if (device == null)
                {
                    device = new Device { Model = model, Address = address, Com = com };
                    s_Devices.Add(device);
                }
            }
            return NewHandle(new Handle { Kind = HandleKind.Device, Device = device, Connect = connect });
        }

        public static int BindDeviceAndConnect(IntPtr hDevice, IntPtr hConnect, int option)
        {
            Handle device = GetHandle(hDevice);
            Handle connect = GetHandle(hConnect);
            if (device == null || device.Kind != HandleKind.Device || connect == null)
            {
                return KND_ERR_HANDLE;
            }
            device.Connect = connect;
            return KND_OK;
        }

        /// <summary>Makes the device a cascaded device of the main device (<paramref name="com"/> -1: unbinds it).</summary>
        public static int BindCascadeDevice(IntPtr hMainDevice, IntPtr hDevice, int com)
        {
            Device main = DeviceOf(hMainDevice);
            Device device = DeviceOf(hDevice);
            if (main == null || device == null)
            {
                return KND_ERR_HANDLE;
            }
            lock (s_Lock)
            {
                main.Cascade.Remove(device);
                if (com >= 0)
                {
                    main.Cascade.Add(device);
                }
            }
            return KND_OK;
        }

        /// <summary>Options "Key:Value" (e.g. "T:1000", "S:9600,8,N,1"); IntPtr.Zero sets them for all.</summary>
        public static int SetConnectOptW(IntPtr handle, string option)
        {
            if (string.IsNullOrEmpty(option))
            {
                return KND_ERR_PARAM;
            }
            Handle h = GetHandle(handle);
            if (handle != IntPtr.Zero && h == null)
            {
                return KND_ERR_HANDLE;
            }
            if (h != null)
            {
                int colon = option.IndexOf(':');
                h.Options[colon < 0 ? option : option.Substring(0, colon)] = colon < 0 ? "" : option.Substring(colon + 1);
            }
            return KND_OK;
        }

        /// <summary>
        /// One Modbus command on the device's registers: reads (1, 2, 3, 4) fill the buffer with
        /// <paramref name="regCount"/> registers (bits for 1 and 2), big-endian; writes (5, 6, 15, 16)
        /// take it from the buffer. Returns 0, or an error code.
        /// </summary>
        public static int SyncModbusCmd(IntPtr hDevice, int cmd, int regStart, int regCount, byte[] buffer, int bufferCount, ref int getDataBytes, uint timeout)
        {
            Device device = DeviceOf(hDevice);
            getDataBytes = 0;
            if (device == null)
            {
                return KND_ERR_HANDLE;
            }
            if (buffer == null || regCount <= 0)
            {
                return KND_ERR_PARAM;
            }
            lock (s_Lock)
            {
                switch (cmd)
                {
                    case 1:
                    case 2:
                        {
                            int bytes = (regCount + 7) / 8;
                            if (bufferCount < bytes || buffer.Length < bytes)
                            {
                                return KND_ERR_PARAM;
                            }
                            Array.Clear(buffer, 0, bytes);
                            for (int i = 0; i < regCount; i++)
                            {
                                bool on;
                                if (device.Coils.TryGetValue(regStart + i, out on) && on)
                                {
                                    buffer[i / 8] |= (byte)(1 << (i % 8));
                                }
                            }
                            getDataBytes = bytes;
                            return KND_OK;
                        }
                    case 3:
                    case 4:
                        {
                            if (bufferCount < regCount * 2 || buffer.Length < regCount * 2)
                            {
                                return KND_ERR_PARAM;
                            }
                            for (int i = 0; i < regCount; i++)
                            {
                                ushort value;
                                device.Registers.TryGetValue(regStart + i, out value);
                                buffer[i * 2] = (byte)(value >> 8);
                                buffer[i * 2 + 1] = (byte)value;
                            }
                            getDataBytes = regCount * 2;
                            return KND_OK;
                        }
                    case 5:
                    case 15:
                        for (int i = 0; i < regCount; i++)
                        {
                            bool on = cmd == 5 ? (buffer.Length > 0 && buffer[0] != 0) : (buffer.Length > i / 8 && (buffer[i / 8] & (1 << (i % 8))) != 0);
                            device.Coils[regStart + i] = on;
                        }
                        return KND_OK;
                    case 6:
                    case 16:
                        if (bufferCount < regCount * 2 || buffer.Length < regCount * 2)
                        {
                            return KND_ERR_PARAM;
                        }
                        for (int i = 0; i < regCount; i++)
                        {
                            device.Registers[regStart + i] = (ushort)((buffer[i * 2] << 8) | buffer[i * 2 + 1]);
                        }
                        return KND_OK;
                }
            }
            return KND_ERR_CMD;
        }

        /// <summary>
        /// Fills the array with the known network devices the channel reaches (all of them over a
        /// broadcast channel, else those at its address); returns how many were found.
        /// </summary>
        public static int C2000_SearchNetworkDevice(IntPtr hConnect, SearchNetworkDeviceInfo[] infos, int count, int timeout)
        {
            Handle connect = GetHandle(hConnect);
            if (connect == null || infos == null)
            {
                return 0;
            }
            List<Device> found;
            lock (s_Lock)
            {
                LoadDevices();
                found = s_Devices.Where(d => d.MAC.Length > 0 && (connect.Address.Length == 0 || d.IP == connect.Address)).ToList();
            }
            int n = Math.Min(Math.Min(count, infos.Length), found.Count);
            for (int i = 0; i < n; i++)
            {
                Device d = found[i];
                IPAddress ip;
                infos[i] = new SearchNetworkDeviceInfo
                {
                    dwModel = d.Model,
                    byMac = MacBytes(d.MAC),
                    dwIP = IPAddress.TryParse(d.IP, out ip) ? BitConverter.ToUInt32(ip.GetAddressBytes(), 0) : 0,
                    wVersion1 = d.Version1,
                    wVersion2 = d.Version2,
                };
            }
            return n;
        }

        static byte[] MacBytes(string mac)
        {
            byte[] bytes = new byte[6];
            string[] parts = mac.Split('-');
            for (int i = 0; i < 6 && i < parts.Length; i++)
            {
                byte.TryParse(parts[i], System.Globalization.NumberStyles.HexNumber, null, out bytes[i]);
            }
            return bytes;
        }

        /// <summary>The devices cascaded on the network device; returns how many.</summary>
        public static int C2000_SearchCascadeDevice(IntPtr hConnect, IntPtr hDevice, ref SearchCascadeDeviceInfo info, int maxCount, uint timeout)
        {
            Device device = DeviceOf(hDevice);
            info.CascadeDevice = new CascadeDeviceInfo[255];
            info.nSearchCount = 0;
            if (device == null)
            {
                return 0;
            }
            lock (s_Lock)
            {
                int n = Math.Min(Math.Min(maxCount, 255), device.Cascade.Count);
                for (int i = 0; i < n; i++)
                {
                    info.CascadeDevice[i] = new CascadeDeviceInfo { dwModel = (uint)device.Cascade[i].Model, nAddress485 = device.Cascade[i].Address };
                }
                info.nSearchCount = n;
                return n;
            }
        }

        /// <summary>Reads the device's setting block; <paramref name="length"/> gets its size.</summary>
        public static int C2000_GetSetting(IntPtr hConnect, IntPtr hDevice, byte[] data, ref int length)
        {
            Device device = DeviceOf(hDevice);
            if (device == null)
            {
                return KND_ERR_NODEVICE;
            }
            lock (s_Lock)
            {
                if (device.Setting == null)
                {
                    device.Setting = new byte[ModelSettingLength(device)];
                }
                if (data == null || data.Length < device.Setting.Length)
                {
                    length = device.Setting.Length;
                    return KND_ERR_PARAM;
                }
                Array.Copy(device.Setting, data, device.Setting.Length);
                length = device.Setting.Length;
                return KND_OK;
            }
        }

        public static int C2000_SetSetting(IntPtr hConnect, IntPtr hDevice, byte[] data, int length)
        {
            Device device = DeviceOf(hDevice);
            if (device == null)
            {
                return KND_ERR_NODEVICE;
            }
            if (data == null || length < 0 || length > data.Length)
            {
                return KND_ERR_PARAM;
            }
            Handle connect = GetHandle(hConnect);
            IPAddress host;
            byte[] log = new byte[4 + length];
            if (connect != null && IPAddress.TryParse(connect.LocalAddress, out host) && host.GetAddressBytes().Length == 4)
            {
                Array.Copy(host.GetAddressBytes(), log, 4);
            }
            Array.Copy(data, 0, log, 4, length);
            lock (s_Lock)
            {
                device.Setting = data.Take(length).ToArray();
                device.Logs.Add(log);
            }
            return KND_OK;
        }

        /// <summary>The setting length of the device's model in the model config; 0 when it is not there.</summary>
        static int ModelSettingLength(Device device)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "DeviceModel", "DeviceModelConfig.xml");
            if (!File.Exists(file))
            {
                return 0;
            }
            bool isSubDevice = device.MAC.Length == 0;
            int length;
            XElement model = XDocument.Load(file).Descendants("Model").FirstOrDefault(m => (string)m.Attribute("Id") == device.Model.ToString()
                && ((string)m.Attribute("IsSubDevice") ?? "false").Equals(isSubDevice.ToString(), StringComparison.OrdinalIgnoreCase));
            return model != null && int.TryParse((string)model.Attribute("SettingInfoByteCount"), out length) ? length : 0;
        }

        public static int C2000_SetDevicePassword(IntPtr hConnect, IntPtr hDevice, uint oldPassword, uint newPassword)
        {
            return SetPassword(hDevice, BitConverter.GetBytes(oldPassword), BitConverter.GetBytes(newPassword));
        }

        /// <summary>Sets a 16-byte (encrypted) password.</summary>
        public static int C2000_SetDevicePassword16(IntPtr hConnect, IntPtr hDevice, byte[] oldKey, byte[] newKey)
        {
            return SetPassword(hDevice, oldKey, newKey);
        }

        static int SetPassword(IntPtr hDevice, byte[] oldPassword, byte[] newPassword)
        {
            Device device = DeviceOf(hDevice);
            if (device == null)
            {
                return KND_ERR_NODEVICE;
            }
            lock (s_Lock)
            {
                if (!IsPassword(device, oldPassword))
                {
                    return KND_ERR_PASSWORD;
                }
                device.Password = (byte[])(newPassword ?? new byte[0]).Clone();
            }
            return KND_OK;
        }

        /// <summary>A device without a password takes any, and also the one it had last.</summary>
        static bool IsPassword(Device device, byte[] password)
        {
            return device.Password.All(b => b == 0) || (password != null && device.Password.SequenceEqual(password));
        }

        /// <summary>Clears the device's password when the given one is its password.</summary>
        public static int C2000_ClearDevicePassword(IntPtr hConnect, IntPtr hDevice, uint password)
        {
            Device device = DeviceOf(hDevice);
            if (device == null)
            {
                return KND_ERR_NODEVICE;
            }
            lock (s_Lock)
            {
                if (!IsPassword(device, BitConverter.GetBytes(password)))
                {
                    return KND_ERR_PASSWORD;
                }
                device.Password = new byte[0];
            }
            return KND_OK;
        }

        /// <summary>Bytes of the setting field in a log record.</summary>
        const int LogSettingLength = 276;

        /// <summary>
        /// The device's log record at <paramref name="index"/>: status 0, the count of records, the
        /// record's index (2 bytes each), the writing host's address (4 bytes) and the setting in a
        /// 276-byte field; 1 when there are no more.
        /// </summary>
        public static int C2000_ReadLog(IntPtr hConnect, IntPtr hDevice, int index, byte[] data, ref int length)
        {
            Device device = DeviceOf(hDevice);
            if (device == null)
            {
                return KND_ERR_NODEVICE;
            }
            lock (s_Lock)
            {
                if (index < 0 || index >= device.Logs.Count)
                {
                    length = 0;
                    return 1;
                }
                byte[] log = device.Logs[index];
                byte[] record = new byte[6 + 4 + LogSettingLength];
                BitConverter.GetBytes((short)device.Logs.Count).CopyTo(record, 2);
                BitConverter.GetBytes((short)index).CopyTo(record, 4);
                Array.Copy(log, 0, record, 6, Math.Min(log.Length, record.Length - 6));
                int n = Math.Min(record.Length, data == null ? 0 : Math.Min(data.Length, length));
                Array.Copy(record, data, n);
                length = n;
                return KND_OK;
            }
        }

        /// <summary>
        /// One request of the device protocol: the MQTT commands (0xFF21/0xFF23) and the
        /// converter's config download (0xFF07/0xFF09), each answered with its reply command.
        /// </summary>
        public static int DoC2000ProtocolFunction(IntPtr hConnect, IntPtr hDevice, int sendCmd, byte[] sendData, int sendLength, int receiveCmd,
            byte[] receiveData, ref int receiveLength, int timeout)
        {
            Device device = DeviceOf(hDevice);
            if (device == null)
            {
                return KND_ERR_NODEVICE;
            }
            int mqttResult;
            if (DoMQTTCommand(device, sendCmd, sendData, sendLength, receiveCmd, receiveData, ref receiveLength, out mqttResult))
            {
                return mqttResult;
            }
            if ((sendCmd != (int)DeviceProtocolCommandType.c_SetProtocolConfigData && sendCmd != (int)DeviceProtocolCommandType.c_PenetrateWriteParamData)
                || receiveCmd != sendCmd + 1)
            {
                return KND_ERR_CMD;
            }
            if (sendLength < 0 || sendLength > (sendData == null ? 0 : sendData.Length) || receiveData == null)
            {
                return KND_ERR_PARAM;
            }
            byte[] reply;
            lock (s_Lock)
            {
                reply = DoConverterCommand(device, sendCmd, sendData, sendLength);
            }
            if (reply.Length > receiveData.Length)
            {
                return KND_ERR_PARAM;
            }
            Array.Copy(reply, receiveData, reply.Length);
            receiveLength = reply.Length;
            return KND_OK;
        }

        /// <summary>
        /// Packs the converter config file's bytes for protocol <paramref name="version"/>: the
        /// version (4 bytes) then the file, into the caller's config-data buffer; the point table
        /// stays empty. False (and m_dwError set) when the file is no XML or the buffer is too small.
        /// </summary>
        public static bool MakeCovtConfigDataFromXml_Version(byte[] configFile, int length, int version, ref CovtConfigData covtData)
        {
            covtData.m_dwError = KND_OK;
            covtData.m_nConfigDataSize = 0;
            covtData.m_nPointTableSize = 0;
            if (configFile == null || length <= 0 || length > configFile.Length)
            {
                covtData.m_dwError = KND_ERR_PARAM;
                return false;
            }
            try
            {
                XDocument.Parse(System.Text.Encoding.UTF8.GetString(configFile, 0, length));
            }
            catch (System.Xml.XmlException)
            {
                covtData.m_dwError = KND_ERR_PARAM;
                return false;
            }
            byte[] data = new byte[4 + length];
            Array.Copy(BitConverter.GetBytes(version), data, 4);
            Array.Copy(configFile, 0, data, 4, length);
            if (covtData.m_pConfigData == IntPtr.Zero || covtData.m_nConfigDataBufferSize < data.Length)
            {
                covtData.m_dwError = KND_ERR_PARAM;
                return false;
            }
            Marshal.Copy(data, 0, covtData.m_pConfigData, data.Length);
            covtData.m_nConfigDataSize = (uint)data.Length;
            return true;
        }

        /// <summary>Writes the connection's remote end (a TcpConnectW) into the buffer; returns its size, 0 when unknown.</summary>
        public static int GetHandleInfoW(IntPtr handle, byte[] info, int length, int type)
        {
            Handle h = GetHandle(handle);
            if (h == null || info == null)
            {
                return 0;
            }
            TcpConnectW tcp = new TcpConnectW { m_szIp = h.Address, m_nPort = h.Port };
            int size = Marshal.SizeOf(typeof(TcpConnectW));
            if (length < size || info.Length < size)
            {
                return 0;
            }
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(tcp, ptr, false);
                Marshal.Copy(ptr, info, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return size;
        }

        /// <summary>Registers the callback for registers a device sends on its own; the stand-in's devices send none.</summary>
        public static int SetOnAutoSendRegisterValue(IntPtr hDevice, FN_lpOnAutoSendRegValue callback, IntPtr param, int threadId, IntPtr reserved)
        {
            return DeviceOf(hDevice) == null ? KND_ERR_HANDLE : KND_OK;
        }

        public static int SetOnKndHandleClosing(FN_lpOnKndHandleClosing callback, IntPtr param, int threadId)
        {
            s_OnClosing = callback;
            s_OnClosingParam = param;
            return KND_OK;
        }

        public static int SetOnTcpSocketClose(IntPtr hConnect, FN_lpOnTcpClose callback, IntPtr param, int threadId)
        {
            Handle h = GetHandle(hConnect);
            if (h == null)
            {
                return KND_ERR_HANDLE;
            }
            h.OnClose = callback;
            h.OnCloseParam = param;
            return KND_OK;
        }

        /// <summary>Closes a handle: its close callback and the closing callback are called.</summary>
        public static int CloseKndHandle(IntPtr handle)
        {
            Handle h;
            lock (s_Lock)
            {
                if (!s_Handles.TryGetValue(handle.ToInt64(), out h))
                {
                    return KND_ERR_HANDLE;
                }
                s_Handles.Remove(handle.ToInt64());
            }
            FN_lpOnKndHandleClosing closing = s_OnClosing;
            if (closing != null)
            {
                closing(handle, (int)h.Kind, s_OnClosingParam);
            }
            if (h.OnClose != null)
            {
                h.OnClose(handle, h.OnCloseParam);
            }
            return KND_OK;
        }

        /// <summary>Same as CloseKndHandle.</summary>
        public static int CloseFenretecHandle(IntPtr handle)
        {
            return CloseKndHandle(handle);
        }
    }
}
