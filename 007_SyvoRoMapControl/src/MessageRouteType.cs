namespace SyvoRo.MapControl
{
    /// <summary>
    /// 名称对象的消息命令号（与 UiMsgID 中的请求号相同）
    /// </summary>
    public enum MessageRouteType
    {
        /// <summary>
        /// 添加或修改对象：对象标识（-1 为添加）和对象
        /// </summary>
        ADD_OR_UPDATE_NAME_OBJECT = 0x00000001,
        /// <summary>
        /// 删除对象：对象标识
        /// </summary>
        DELETE_NAME_OBJECTSMT = 0x00000002,
        /// <summary>
        /// 取某类对象的状态树：保存模式、类型、是否排序、服务器号
        /// </summary>
        GET_NAME_OBJECT_STATE_TREE = 0x0000000C,
        /// <summary>
        /// 修改多个对象：对象列表
        /// </summary>
        UPDATE_NAME_OBJECTS = 0x0000000D,
    }
}
