namespace SyvoRo.Common.NameObjectViewAbout
{
    /// <summary>
    /// 内容视图收发的对象命令号
    /// </summary>
    public enum UiLinkNameObjectCommandId
    {
        /// <summary>
        /// 按标识取对象: 保存模式, 对象标识列表
        /// </summary>
        GetNameObjectReqCmdId = 7,
        /// <summary>
        /// 取指定类的子对象: 保存模式, 父对象标识, 类列表
        /// </summary>
        GetSpecialSubObjectsReqCmdId = 9,
        /// <summary>
        /// 添加对象的通知: 父对象标识, 新对象
        /// </summary>
        AddNameObjectRspCmdId = 0xF001,
        /// <summary>
        /// 删除对象的通知: 对象标识
        /// </summary>
        DelNameObjectRspCmdId = 0xF003,
        /// <summary>
        /// 修改对象的通知: 两个保存模式, 对象
        /// </summary>
        UpdateNameObjectRspCmdId = 0xF004,
    }

    /// <summary>
    /// 设备相关的推送命令号
    /// </summary>
    public enum UiLinkDeviceRelatedCommandId
    {
        /// <summary>
        /// 设备点值上报: 类ID, 设备ID, 点列表(UiMessageCmd.SubObjectsValueReport)
        /// </summary>
        RefreshDevicePointValueRspCmdId = 0x0002F005,
    }
}
