/*
 * Defines request and reply items for reading device point values. A request item names a device,
 * a point index and a mask; a reply item carries an error code, the point object and object keys.
 */
using System.Collections.Generic;
using WelneTro.MessageCommonStruct;
using WelneTro.UiObject;

namespace WelneTro.UiMessageCommonStruct
{
    /// <summary>
    /// 请求设备点值时的一个点: 设备ID, 点索引, 要取的变量掩码
    /// </summary>
    public class DevicePointMsg
    {
        public uint DeviceID { get; set; }

        public uint PointIndex { get; set; }

        public uint Mask { get; set; }
    }

    /// <summary>
    /// 设备点值请求的变量掩码 (DevicePointMsg.Mask)
    /// </summary>
    public enum UiDevicePointVariableMask : uint
    {
        /// <summary>
        /// Mask holds an OR of these bits.
        /// </summary>
        VALUE = 0x01,
    }

    /// <summary>
    /// 设备点值请求的一个结果: 错误码, 点对象, 最新报警的对象键
    /// </summary>
    public class DevicePointMsgReturn
    {
        public ResponseError ErrorCode { get; set; }

        public UiNameObject NameObject { get; set; }

        public List<UiMJobjectKey> MjObjectKey { get; set; }
    }

    /// <summary>
    /// 门禁对象键与子类ID
    /// </summary>
    public class MjObjectKeyAndSubClassID
    {
        public UiMJobjectKey MjClass { get; set; }

        public int SubClassID { get; set; }
    }
}
