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
        WorkMode_Client
    }

    /// <summary>
    /// Container
    /// </summary>
    public enum Containers
    {
        Comprise,
        Detach,
        MoreDetach
    }
}
