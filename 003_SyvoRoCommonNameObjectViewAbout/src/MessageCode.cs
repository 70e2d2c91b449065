namespace WelneTro
{
    /// <summary>
    /// 内容视图发送的消息命令号
    /// </summary>
    public static class MessageCode
    {
        /// <summary>
        /// 取设备点值: DevicePointMsg 列表, 应答为 DevicePointMsgReturn 列表
        /// </summary>
        public const int ID_MSG_DEVICE_BAG = 0x0002000F;
        /// <summary>
        /// 按标识取对象: 保存模式, 对象标识列表
        /// </summary>
        public const int ID_MSG_NAMEOBJECT_GET_BAG = 7;
        /// <summary>
        /// 修改对象: 对象列表
        /// </summary>
        public const int ID_MSG_NAMEOBJECT_EDIT_BAG = 13;
        /// <summary>
        /// 取对象的小区数据: 类ID, 对象ID; 应答为类ID, 对象ID, MapSimpleData 列表
        /// </summary>
        public const int ID_MSG_EDIT_GET_BD_PROPERTY_BAG = 0x000A0007;
        /// <summary>
        /// 删除对象的一条小区数据: 类ID, 对象ID, 数据(图元键与图元编号); 应答为 0x000B000A
        /// </summary>
        public const int ID_MSG_EDIT_DELETE_BD_PROPERTY_BAG = 0x000A000A;
        /// <summary>
        /// 添加对象的小区数据: 类ID, 对象ID, 两段数据
        /// </summary>
        public const int ID_MSG_EDIT_ADD_BD_PROPERTY_BAG = 0x000A0009;
    }
}
