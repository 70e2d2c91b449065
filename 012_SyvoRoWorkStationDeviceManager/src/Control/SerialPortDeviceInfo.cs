/*
 * Carries a found device's name, COM port number, 485 address, baud rate, parity, data bits and
 * stop bits as plain settable properties with no checks.
 */
using SyvoRo.Common.NameObjectViewAbout;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// 搜索到的串口设备(拖到设备组上添加为串口设备)
    /// </summary>
    public class SerialPortDeviceInfo : BaseSearchDeviceInfo
    {
        public string Name { get; set; }

        public int Com { get; set; }

        public uint Address485 { get; set; }

        public int Baudrate { get; set; }

        public int Parity { get; set; }

        public int DataBit { get; set; }

        public int StopBit { get; set; }
    }
}
