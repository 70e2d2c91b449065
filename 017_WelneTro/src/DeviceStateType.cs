using System;

namespace WelneTro
{
    /// <summary>
    /// 设备工作状态类型
    /// </summary>
    public class DeviceStateType
    {
        /// <summary>
        /// 设备脱机状态
        /// </summary>
        public const UInt32 DeviceStateOffline = 0;
        /// <summary>
        /// 设备已联接状态
        /// </summary>
        public const UInt32 DeviceStateConnected = 0x00000001;
        /// <summary>
        /// 设备清理权限完成状态
        /// </summary>
        public const UInt32 DeviceStateCleanUpOk = 0x00000004;
        /// <summary>
        /// 设备已经注册
        /// </summary>
        public const UInt32 DeviceStateRegistered = 0x00000008;
        /// <summary>
        /// 设备参数下载标志
        /// </summary>
        public const UInt32 DeviceStateParameterDownload = 0x00000010;
        /// <summary>
        /// 设备已经清空目标卡标志
        /// </summary>
        public const UInt32 DeviceStateCleared = 0x00000020;
        /// <summary>
        /// 门磁开关已接入
        /// </summary>
        public const UInt32 DeviceStateDoorOpened = 0x00000040;
        /// <summary>
        /// 允许人员下载状态标志
        /// </summary>
        public const UInt32 DeviceStatePersonDownload = 0x00000080;
        /// <summary>
        /// 正在下载人员数据标志
        /// </summary>
        public const UInt32 DeviceStatePersonDownloading = 0x00000100;
        /// <summary>
        /// 门口机与室内分机双向通话标志
        /// </summary>
        public const UInt32 DeviceStateTwoWay = 0x00000200;
        /// <summary>
        /// 需要上传刷卡记录标志
        /// </summary>
        public const UInt32 DeviceStatePouintValueUpload = 0x00000400;
        /// <summary>
        /// 自动干预状态标志
        /// </summary>
        public const UInt32 DeviceStateAuto = 0x00000800;

        //常开
        public const UInt32 DeviceStateAlwaysOpen = 0x00001000; 
        /// <summary>
        /// 门口机处于布防状态
        /// </summary>
        public const UInt32 DeviceStateDisarming = 0x00002000;
        /// <summary>
        /// 门口机允许布防
        /// </summary>
        public const UInt32 DeviceStateCanDisarming = 0x00004000;
        /// <summary>
        /// 门口机允许常开对应门口开关状态
        /// </summary>
        public const UInt32 DeviceStateCanAlwaysOpen = 0x00008000;
        /// <summary>
        /// 非法设备
        /// </summary>
        public const UInt32 DeviceStateTypeError = 0x01000000;
        /// <summary>
        /// DeviceStateDisabled
        /// </summary>
        public const UInt32 DeviceStateDisabled = 0x02000000;
        /// <summary>
        /// DeviceStateLockdownning
        /// </summary>
        public const UInt32 DeviceStateLockdownning = 0x04000000;
        /// <summary>
        /// DeviceStateLockdownEnable
        /// </summary>
        public const UInt32 DeviceStateLockdownEnable = 0x08000000;
        /// <summary>
        /// DeviceStateCheckLocked
        /// </summary>
        public const UInt32 DeviceStateCheckLocked = 0x10000000;
        /// <summary>
        /// DeviceStateLockedPoin
        /// </summary>
        public const UInt32 DeviceStateLockedPoin = 0x20000000;
        /// <summary>
        /// DeviceStateRun
        /// </summary>
        public const UInt32 DeviceStateRun = 0x80000000;
    }

}
