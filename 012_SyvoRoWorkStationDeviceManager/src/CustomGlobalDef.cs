namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// Returns whether the given value is acceptable.
    /// </summary>
    internal delegate bool CheckValueHandler(int value);

    /// <summary>
    /// modbus连接方式
    /// </summary>
    public enum ModbusWorkMode : int
    {
        /// <summary>
        /// Whether the Modbus link acts as server or client.
        /// </summary>
        WorkMode_Server,
        WorkMode_Client,
        /// <summary>
        /// 03/04 holding-register read and write; the highest mode that needs a port (serial links use it).
        /// </summary>
        HoldingRegistReadAndWrite_03_04
    }

    /// <summary>
    /// Work modes offered only for some models (ModbusDeviceManagerPage adds them to the list).
    /// </summary>
    public enum DeviceWorkMode : int
    {
        /// <summary>
        /// RTU做主站: above HoldingRegistReadAndWrite_03_04, so no port is asked for.
        /// </summary>
        RTUMainStation = 3
    }

    /// <summary>
    /// How a Modbus device is reached.
    /// </summary>
    public enum ModbusCommunicateType : int
    {
        TCP,
        SerialPort
    }

    /// <summary>
    /// Container
    /// </summary>
    public enum Containers
    {
        Comprise,
        Detach,
        MoreDetach,
        CascadeServer
    }
}
