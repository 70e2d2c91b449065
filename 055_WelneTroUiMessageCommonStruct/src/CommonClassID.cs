/*
 * Gives the collection service its own names for five UiClassID values. Each member equals its
 * UiClassID counterpart, so casts between the two enums keep the value.
 */
using WelneTro.UiObject;

namespace WelneTro.UiMessageCommonStruct
{
    /// <summary>
    /// 采集服务用到的类ID, 与 UiClassID 中的同一个类
    /// </summary>
    public enum CommonClassID
    {
        ModbusCollectServerClassID = UiClassID.ModbusCollectServer,
        TcpDeviceClassID = UiClassID.ModbusTcpDeviceBase,
        ComDeviceClassID = UiClassID.ComDeviceBase,
        BaseDevicePointClassID = UiClassID.DevicePoint,
        RealDevicePointClass = UiClassID.RealDevicePointClass,
    }
}
