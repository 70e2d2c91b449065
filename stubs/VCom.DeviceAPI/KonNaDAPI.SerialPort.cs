// Stand-in for the device SDK's (KonNaDAPI) serial-port connection opened by port number, the form
// 008 (SerialPortConnectManager) and 002 (DeviceSettingManager) call: port 1 is "COM1".
using System;

namespace VCom.DeviceAPI
{
    public static partial class KonNaDAPI
    {
        public static IntPtr CreateSerialPortConnect(int com, int timeout)
        {
            return CreateSerialPortConnect("COM" + com, timeout);
        }
    }
}
