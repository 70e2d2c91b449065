using WelneTro.UiMessageID;

// The names the map views give to command numbers of UiMsgID (one command under several names).
namespace SyvoRo.MapControl
{
    public static class UiMessageCommonStructID
    {
        /// <summary>
        /// 读对象及其指定类的子对象（保存模式、对象标识、子类列表）
        /// </summary>
        public const int OBJECT_READ = UiMsgID.MSG_0x00000009;
    }

    public static class UiMessageTypeDef
    {
        /// <summary>
        /// 按对象标识列表取对象（保存模式、标识列表）
        /// </summary>
        public const int UiGetListNameObjectRequest = UiMsgID.MSG_0x00000007;
    }

    public static class UiMessageProperty
    {
        /// <summary>
        /// 服务器推送的对象属性修改
        /// </summary>
        public const int SET_OBJECT_PROPERTY = 0x0001F007;
    }

    public static class UiMessageCmdIdForAlarm
    {
        /// <summary>
        /// 服务器推送的地图单元修改（来源类型、来源编号、单元键、单元编号、修改时间、状态）
        /// </summary>
        public const int ADD_RSP_GENERAL_ALARM_RECORD = UiMsgID.MSG_0x000AF001;
    }

    public static class UiMessageDeviceStructID
    {
        /// <summary>
        /// 服务器推送的设备点实时值（类型、设备编号、设备点列表）
        /// </summary>
        public const int DEVICE_READ_ALL_RT_PT_RESPONSE = UiMsgID.MSG_0x0002F005;

        /// <summary>
        /// 设备动作（设备编号、动作、点数、点数据、值数据）
        /// </summary>
        public const int DEVICE_WRITE = UiMsgID.MSG_0x00020003;
    }
}
