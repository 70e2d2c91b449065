// Stand-in for the device SDK's (KonNaDAPI) MQTT commands of the device protocol, as 002
// (MQTTSettingHelper) sends them: 0xFF21 carries one packet of the MQTT settings (offset, length,
// last flag, then the bytes; answered 0xFF22 with a 4-byte status, nonzero when taken), which the
// device joins and keeps once the last packet is in; 0xFF23 reads them back (answered 0xFF24 with
// the settings, the certificates as flags).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace VCom.DeviceAPI
{
    public static partial class KonNaDAPI
    {
        const int c_SetMQTTData = 0xFF21;
        const int c_GetMQTTData = 0xFF23;

        static readonly Dictionary<Device, MemoryStream> s_MQTTReceiving = new Dictionary<Device, MemoryStream>();
        static readonly Dictionary<Device, byte[]> s_MQTTSettings = new Dictionary<Device, byte[]>();

        /// <summary>False when the command is no MQTT command.</summary>
        static bool DoMQTTCommand(Device device, int sendCmd, byte[] sendData, int sendLength, int receiveCmd,
            byte[] receiveData, ref int receiveLength, out int result)
        {
            result = KND_OK;
            if (sendCmd != c_SetMQTTData && sendCmd != c_GetMQTTData)
            {
                return false;
            }
            if (receiveCmd != sendCmd + 1 || sendData == null || sendLength < 0 || sendLength > sendData.Length || receiveData == null)
            {
                result = receiveCmd != sendCmd + 1 ? KND_ERR_CMD : KND_ERR_PARAM;
                return true;
            }
            byte[] reply;
            lock (s_Lock)
            {
                reply = sendCmd == c_SetMQTTData ? TakeMQTTPacket(device, sendData, sendLength) : GetMQTTSettings(device);
            }
            if (reply.Length > receiveData.Length)
            {
                result = KND_ERR_PARAM;
                return true;
            }
            Array.Copy(reply, receiveData, reply.Length);
            receiveLength = reply.Length;
            return true;
        }

        /// <summary>Status 1 when the packet continues the settings received so far, else 0 (the packets are dropped).</summary>
        static byte[] TakeMQTTPacket(Device device, byte[] data, int length)
        {
            bool taken = false;
            if (length >= 12)
            {
                int index = BitConverter.ToInt32(data, 0);
                int count = BitConverter.ToInt32(data, 4);
                bool isLast = BitConverter.ToInt32(data, 8) != 0;
                MemoryStream received;
                if (index == 0)
                {
                    received = new MemoryStream();
                    s_MQTTReceiving[device] = received;
                }
                else if (!s_MQTTReceiving.TryGetValue(device, out received))
                {
                    received = null;
                }
                if (received != null && index == received.Length && count >= 0 && 12 + count == length)
                {
                    received.Write(data, 12, count);
                    taken = true;
                    if (isLast)
                    {
                        s_MQTTSettings[device] = received.ToArray();
                        s_MQTTReceiving.Remove(device);
                    }
                }
                else
                {
                    s_MQTTReceiving.Remove(device);
                }
            }
            return BitConverter.GetBytes(taken ? 1 : 0);
        }

        static byte[] GetMQTTSettings(Device device)
        {
            byte[] stored;
            MQTTGetStruct settings = new MQTTGetStruct();
            if (s_MQTTSettings.TryGetValue(device, out stored))
            {
                // Without SSL the certificates were not sent: they read as empty.
                byte[] full = new byte[Marshal.SizeOf(typeof(MQTTSetStruct))];
                Array.Copy(stored, full, Math.Min(stored.Length, full.Length));
                MQTTSetStruct set = FromBytes<MQTTSetStruct>(full);
                settings.URL = set.URL;
                settings.User = set.User;
                settings.Password = set.Password;
                settings.SSL = set.SSL;
                settings.CA = string.IsNullOrEmpty(set.CA) ? 0 : 1;
                settings.CERT = string.IsNullOrEmpty(set.CERT) ? 0 : 1;
                settings.KEY = string.IsNullOrEmpty(set.KEY) ? 0 : 1;
            }
            return ToBytes(settings);
        }

        static T FromBytes<T>(byte[] data)
        {
            IntPtr p = Marshal.AllocHGlobal(data.Length);
            try
            {
                Marshal.Copy(data, 0, p, data.Length);
                return Marshal.PtrToStructure<T>(p);
            }
            finally
            {
                Marshal.FreeHGlobal(p);
            }
        }

        static byte[] ToBytes<T>(T value)
        {
            byte[] data = new byte[Marshal.SizeOf(typeof(T))];
            IntPtr p = Marshal.AllocHGlobal(data.Length);
            try
            {
                Marshal.StructureToPtr(value, p, false);
                Marshal.Copy(p, data, 0, data.Length);
                return data;
            }
            finally
            {
                Marshal.FreeHGlobal(p);
            }
        }
    }
}
