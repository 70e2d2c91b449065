// Stand-in for the maker's device SDK wrapper VCom.DeviceAPI (KonNaDAPI, outside code that can't be
// had): the marshalled structs the callers exchange with devices - search results, connection
// info, config data and the devices' setting blocks. Layouts follow the callers' use: each setting
// block has its own size, which is how the callers tell them apart (the lengths 002's model table
// DeviceSettingConfigManager keys on; fields not used are reserved bytes); the new layout is a 124-byte
// network block and a 580-byte cascaded-device block, the old one 40 + 640 bytes.
using System;
using System.Runtime.InteropServices;

namespace VCom.DeviceAPI
{
    /// <summary>A device found by a network search.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SearchNetworkDeviceInfo
    {
        public int dwModel;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] byMac;
        /// <summary>The address, its first part in the lowest byte.</summary>
        public uint dwIP;
        public ushort wVersion1;
        public ushort wVersion2;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CascadeDeviceInfo
    {
        public uint dwModel;
        public int nAddress485;
    }

    /// <summary>The devices found on a device's cascade (RS-485) port.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SearchCascadeDeviceInfo
    {
        public int nSearchCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
        public CascadeDeviceInfo[] CascadeDevice;
    }

    /// <summary>The remote end of a TCP connection (GetHandleInfoW).</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct TcpConnectW
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string m_szIp;
        public int m_nPort;
    }

    /// <summary>Converter configuration made from an XML file (MakeCovtConfigDataFromXml_Version).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CovtConfigData
    {
        public int m_dwError;
        public IntPtr m_pConfigData;
        public uint m_nConfigDataSize;
        public uint m_nConfigDataBufferSize;
        public IntPtr m_pPointTable;
        public uint m_nPointTableSize;
        public uint m_nPointTableBufferSize;
        public IntPtr m_pMuxBaseTable;
        public uint m_nMuxBaseTableBufferSize;
    }

    /// <summary>The 124-byte network block of a device's settings.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct BaseSettingStruct
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string Name;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] IPAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Mask;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] GateWay;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] DnsServer;
        public int AutoIPAddress;
        public int WorkType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string ServerName;
        public uint ServerPort;
        public uint ListenPort;
        public ushort DeviceId;
        public ushort AutoUploadData;
        public uint Password;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] Reserved;
    }

    /// <summary>One cascaded device of the new layout (36 bytes): model, address, name, serial settings.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct NewSubDeviceSettingStruct
    {
        public ushort SubDeviceModel;
        public ushort SubDeviceAddress;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string Name;
        public uint Baudrate;
        public byte Databit;
        public byte Stopbit;
        public byte Parity;
        public byte Reserved;
        public ushort HeaderTimeout;
        public ushort SpanTimeout;
    }

    /// <summary>New layout: the network block, then a count and 16 cascaded devices (124 + 580 bytes).</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct NewDeviceSettingStruct
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string Name;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] IPAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Mask;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] GateWay;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] DnsServer;
        public int AutoIPAddress;
        public int WorkType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string ServerName;
        public uint ServerPort;
        public uint ListenPort;
        public ushort DeviceId;
        public ushort AutoUploadData;
        public uint Password;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public byte[] Reserved;
        public uint SubDeviceCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public NewSubDeviceSettingStruct[] SubDevices;
    }

    /// <summary>One cascaded device of the old layout (40 bytes).</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct OldSubDeviceSettingStruct
    {
        public ushort Model;
        public ushort Address;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 36)]
        public string Name;
    }

    /// <summary>Old layout: a 40-byte network block and 16 cascaded devices (40 + 640 bytes).</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct OldDeviceSettingStruct
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string Name;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] IPAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Mask;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] GateWay;
        public int AutoIPAddress;
        public ushort ModuleInputType;
        public ushort ModuleVersion;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public OldSubDeviceSettingStruct[] SubDevices;
    }

    /// <summary>Old layout with a server connection.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct OldServerDeviceSettingStruct
    {
        public OldDeviceSettingStruct DeviceSetting;
        public int WorkType;
        public ushort AutoUploadData;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] DnsServer;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string ServerName;
        public uint ServerPort;
        /// <summary>Up to the block's length (764 bytes).</summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 38)]
        public byte[] ReservedData;
    }

    /// <summary>A ZigBee gateway: the network block only.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct ZGBDeviceSettingStruct
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string Name;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] IPAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Mask;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] GateWay;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] DnsServer;
        public int AutoIPAddress;
        public int WorkType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string ServerName;
        public uint ServerPort;
        public uint ListenPort;
        public ushort DeviceId;
        public ushort AutoUploadData;
        public uint Password;
        /// <summary>Up to the block's length (768 bytes).</summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 664)]
        public byte[] ReservedData;
    }

    /// <summary>A serial port's settings.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ComSettingStruct
    {
        public int WorkType;
        public uint Baudrate;
        public byte Databit;
        public byte Stopbit;
        public byte Parity;
        public byte FlowControl;
        public ushort BytesIntervalTimeOut;
        public ushort MaxFrameLength;
    }

    /// <summary>A serial-to-socket channel's settings.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct SocketSettingStruct
    {
        public int WorkType;
        public int IsUseVCom;
        public uint Port;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string ServerName;
        public uint ServerPort;
    }

    /// <summary>A device with one serial channel.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct DeviceComSettingStruct
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string Name;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] IPAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Mask;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] GateWay;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] DnsServer;
        public int AutoIPAddress;
        public int WorkType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string ServerName;
        public uint ServerPort;
        public uint ListenPort;
        public ushort DeviceId;
        public ushort AutoUploadData;
        public uint Password;
        public ComSettingStruct ComSetting;
        public SocketSettingStruct SocketSetting;
        /// <summary>Up to the block's length (252 bytes).</summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 84)]
        public byte[] ReservedData;
    }

    /// <summary>A device with one serial channel, an encrypted password and a clock.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct CustomASettingStruct
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string Name;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] IPAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Mask;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] GateWay;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] DnsServer;
        public int AutoIPAddress;
        public int WorkType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string ServerName;
        public uint ServerPort;
        public uint ListenPort;
        public ushort DeviceId;
        public ushort AutoUploadData;
        /// <summary>The password, AES-encrypted.</summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] Password;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] MAC;
        /// <summary>Seconds since 1970-01-01.</summary>
        public uint Time;
        public ComSettingStruct ComSetting;
        public SocketSettingStruct SocketSetting;
        /// <summary>Up to the block's length (276 bytes).</summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 86)]
        public byte[] ReservedData;
    }

    /// <summary>A protocol converter.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct ConverterSettingStruct
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string Name;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] IPAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Mask;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] GateWay;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] DnsServer;
        public int AutoIPAddress;
        public int WorkType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string ServerName;
        public uint ServerPort;
        public uint ListenPort;
        public ushort DeviceId;
        public ushort AutoUploadData;
        public uint Password;
        public uint Baudrate;
        public byte Databit;
        public byte Stopbit;
        public byte Parity;
        public byte FlowControl;
        public int IntervalTimeOut;
        public int SerialPortWorkType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] ReservedData;
        /// <summary>The cascaded-device block at 124 (ConverterDeviceSettingDialog), up to the block's length (192 bytes).</summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 68)]
        public byte[] SubDeviceData;
    }

    /// <summary>A Modbus gateway.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct ModbusGatewaySettingStruct
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string Name;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] IPAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Mask;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] GateWay;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] DnsServer;
        public int AutoIPAddress;
        public int WorkType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string ServerName;
        public uint ServerPort;
        public uint ListenPort;
        public ushort DeviceId;
        public ushort AutoUploadData;
        public uint Password;
        public uint Baudrate;
        public byte Databit;
        public byte Stopbit;
        public byte Parity;
        public byte Reserved;
        public int ComMasterSlaveType;
        public int ComModbusType;
        public ushort HeaderTimeout;
        public ushort SpanTimeout;
        /// <summary>Up to the block's length (528 bytes).</summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 404)]
        public byte[] ReservedData;
    }

    /// <summary>A LoRa gateway.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct LoraSettingStruct
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string Name;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] IPAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Mask;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] GateWay;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] DnsServer;
        public int AutoIPAddress;
        public int WorkType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string ServerName;
        public uint ServerPort;
        public uint ListenPort;
        public ushort DeviceId;
        public ushort AutoUploadData;
        public uint Password;
        public uint Baudrate;
        public byte Parity;
        public byte Reserved;
        public int ComWorkType;
        /// <summary>Up to the block's length (127 bytes).</summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
        public byte[] ReservedData;
    }

    /// <summary>A device with a 140-series serial channel.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct DeviceCom140SettingStruct
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string Name;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] IPAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Mask;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] GateWay;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] DnsServer;
        public int AutoIPAddress;
        public int WorkType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string ServerName;
        public uint ServerPort;
        public uint ListenPort;
        public ushort DeviceId;
        public ushort AutoUploadData;
        public uint Password;
        public uint Baudrate;
        public byte Databit;
        public byte Stopbit;
        public byte Parity;
        /// <summary>Up to the block's length (140 bytes).</summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 29)]
        public byte[] ReservedData;
    }

    /// <summary>A device with several serial channels.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct DeviceMultiComSettingStruct
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string Name;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] IPAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Mask;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] GateWay;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] DnsServer;
        public int AutoIPAddress;
        public int WorkType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string ServerName;
        public uint ServerPort;
        public uint ListenPort;
        public ushort DeviceId;
        public ushort AutoUploadData;
        public uint Password;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public ComSettingStruct[] ComSettings;
        /// <summary>Up to the block's length (1404 bytes).</summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1140)]
        public byte[] ReservedData;
    }

    /// <summary>A 4G I/O device.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Device4GIOSettingStruct
    {
        public BaseSettingStruct BaseSettingStruct;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] IOSetting;
        /// <summary>0: MQTT, else socket.</summary>
        public int ProtocolType;
        /// <summary>The custom (register) data sent on connecting.</summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string RegisterData;
        /// <summary>Up to the block's length (476 bytes).</summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 220)]
        public byte[] ReservedData;
    }

    /// <summary>A WIFI device.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DeviceWIFISettingStruct
    {
        public BaseSettingStruct BaseSettingStruct;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 96)]
        public byte[] WIFISetting;
        /// <summary>Up to the block's length (452 bytes).</summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 232)]
        public byte[] ReservedData;
    }

    /// <summary>The MQTT settings read from a device.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct MQTTGetStruct
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string URL;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string User;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string Password;
        public int SSL;
        /// <summary>1 when the certificate is on the device.</summary>
        public int CA;
        /// <summary>1 when the certificate is on the device.</summary>
        public int CERT;
        /// <summary>1 when the certificate is on the device.</summary>
        public int KEY;
    }

    /// <summary>The MQTT settings written to a device; without SSL only the first 196 bytes (up to SSL) are sent.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct MQTTSetStruct
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string URL;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string User;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string Password;
        public int SSL;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2048)]
        public string CA;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2048)]
        public string CERT;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2048)]
        public string KEY;
    }
}
