// Stand-in for the device SDK's (KonNaDAPI) config download of a protocol converter, as 002
// (DownloadParamDialog, ConverterDeviceDownloadDialog) sends it: 0xFF09 carries one packet of the
// config data (protocol version, total length, offset, length, then the bytes; answered 0xFF0A with
// a 4-byte code: 0 go on, 1 all received, 3 start again), which the device joins; 0xFF07 with the
// version, total length and CRC-16 (CCITT polynomial 0x1021, start 0) of the joined data keeps it
// when they match (answered 0xFF08 with 0, else 1); 0xFF07 without data asks the converter's info
// (answered 0xFF08: supported protocol version, whether it holds config data, the config's 16-byte
// id, its protocol version, 4-byte business version and length; the stand-in's config data carries
// no id or business version, so they read as zeros).
using System;
using System.Collections.Generic;
using System.IO;

namespace VCom.DeviceAPI
{
    public static partial class KonNaDAPI
    {
        class ConverterConfig
        {
            public int Version;
            public int TotalLength;
            public MemoryStream Received = new MemoryStream();
        }

        static readonly Dictionary<Device, ConverterConfig> s_ConverterReceiving = new Dictionary<Device, ConverterConfig>();
        static readonly Dictionary<Device, ConverterConfig> s_ConverterConfigs = new Dictionary<Device, ConverterConfig>();

        static byte[] DoConverterCommand(Device device, int sendCmd, byte[] data, int length)
        {
            if (sendCmd == (int)DeviceProtocolCommandType.c_PenetrateWriteParamData)
            {
                return BitConverter.GetBytes(TakeConverterPacket(device, data, length));
            }
            if (length == 0)
            {
                return ConverterInfo(device);
            }
            ConverterConfig received;
            bool kept = length >= 12 && s_ConverterReceiving.TryGetValue(device, out received)
                && BitConverter.ToInt32(data, 0) == received.Version && BitConverter.ToInt32(data, 4) == received.TotalLength
                && received.Received.Length == received.TotalLength && BitConverter.ToInt32(data, 8) == Crc16(received.Received.ToArray());
            if (kept)
            {
                s_ConverterConfigs[device] = s_ConverterReceiving[device];
            }
            s_ConverterReceiving.Remove(device);
            return BitConverter.GetBytes(kept ? 0 : 1);
        }

        /// <summary>0 when the packet continues the data received so far, 1 when it completes it, 3 when it does not fit (the data is dropped).</summary>
        static int TakeConverterPacket(Device device, byte[] data, int length)
        {
            ConverterConfig received = null;
            if (length >= 16)
            {
                int version = BitConverter.ToInt32(data, 0);
                int total = BitConverter.ToInt32(data, 4);
                int offset = BitConverter.ToInt32(data, 8);
                int count = BitConverter.ToInt32(data, 12);
                if (offset == 0)
                {
                    s_ConverterReceiving[device] = new ConverterConfig { Version = version, TotalLength = total };
                }
                if (s_ConverterReceiving.TryGetValue(device, out received) && received.Version == version && received.TotalLength == total
                    && offset == received.Received.Length && count >= 0 && 16 + count == length && offset + count <= total)
                {
                    received.Received.Write(data, 16, count);
                    return received.Received.Length == total ? 1 : 0;
                }
            }
            s_ConverterReceiving.Remove(device);
            return 3;
        }

        static byte[] ConverterInfo(Device device)
        {
            ConverterConfig config;
            bool hasConfig = s_ConverterConfigs.TryGetValue(device, out config);
            MemoryStream info = new MemoryStream();
            info.Write(BitConverter.GetBytes((int)device.ProtocolVersion), 0, 4);
            info.Write(BitConverter.GetBytes(hasConfig ? 1 : 0), 0, 4);
            info.Write(new byte[16], 0, 16);
            info.Write(BitConverter.GetBytes(hasConfig ? config.Version : 0), 0, 4);
            info.Write(new byte[4], 0, 4);
            info.Write(BitConverter.GetBytes(hasConfig ? config.TotalLength : 0), 0, 4);
            return info.ToArray();
        }

        /// <summary>CRC-16 with the CCITT polynomial, most significant bit first, starting at 0.</summary>
        static int Crc16(byte[] data)
        {
            int crc = 0;
            foreach (byte b in data)
            {
                crc ^= b << 8;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000) != 0 ? ((crc << 1) ^ 0x1021) & 0xFFFF : (crc << 1) & 0xFFFF;
                }
            }
            return crc;
        }
    }
}
