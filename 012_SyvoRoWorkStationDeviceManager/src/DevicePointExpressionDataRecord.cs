namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// One row of DevicePointExpressionDataDialog's grid: the tree path of a device point the
    /// expression uses.
    /// </summary>
    public class DevicePointExpressionDataRecord
    {
        public string Path { get; set; }
    }
}
