/*
 * Holds the records and codes around device actions: an action result, execute flags, the two
 * command numbers, the action IDs shared with the Modbus collection service, and uploaded point
 * values. Each DeviceActionID member takes its value from a ModbusCollectAssistantServerAction
 * member, so a cast between the two enums keeps the same action.
 */
using System;
using WelneTro.UiObject;

namespace WelneTro.UiMessageCommonStruct
{
    /// <summary>
    /// 设备动作的执行结果(0x20003发出的动作, 由远程控制记录带回)
    /// </summary>
    public class ActionResultInfo
    {
        public bool IsActionOK { get; set; }

        public int DeviceID { get; set; }

        public int ActionID { get; set; }

        public byte[] ActionResultData { get; set; }

        public DateTime ActionStartTime { get; set; }

        public DateTime ActionEndTime { get; set; }
    }

    /// <summary>
    /// 动作执行标志
    /// </summary>
    public enum ExecuteFlagEnum
    {
        /// <summary>
        /// Zero means success, as with ResponseError.
        /// </summary>
        EXECUTE_ACTION_OK = 0,
        EXECUTE_ACTION_FAILED = 1,
    }

    /// <summary>
    /// 设备动作相关的命令号
    /// </summary>
    public enum UiMsgCmd
    {
        /// <summary>
        /// 向设备发送动作命令
        /// </summary>
        UiMsgCmd_SendDeviceCommand = 0x00020003,
        /// <summary>
        /// 设备动作的执行记录(采集端执行动作后上报, 服务器转发给发起动作的客户端)
        /// </summary>
        UiMsgCmd_DeviceRemoteCtrlRecord = 0x0002F003,
    }

    /// <summary>
    /// 采集服务执行的设备动作, 与 ModbusCollectAssistantServerAction 相同
    /// </summary>
    public enum DeviceActionID
    {
        ACTION_SET_DEVICEPOINT = ModbusCollectAssistantServerAction.ModbusCollectDevicePointSet,
        ACTION_DELETE_SERIAL_PORT = ModbusCollectAssistantServerAction.ModbusCollectStopCollect,
        ACTION_SEA_NETWORK_DEVICE = ModbusCollectAssistantServerAction.ModbusCollectSearchDevice,
    }

    /// <summary>
    /// 上传的设备点值
    /// </summary>
    public struct DevicePointValueUploadStruct
    {
        /// <summary>
        /// The class ID and ID name the device point object. DevicePointIndex is a separate int,
        /// and the value stays as raw bytes.
        /// </summary>
        public UiClassID DevicePointClassID { get; set; }

        public int DevicePointID { get; set; }

        public int DevicePointIndex { get; set; }

        public byte[] DevicePointValue { get; set; }
    }
}
