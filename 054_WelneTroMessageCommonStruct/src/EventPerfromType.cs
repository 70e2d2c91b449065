namespace WelneTro.MessageCommonStruct
{
    /// <summary>
    /// 界面事件动作(0x20003)中动作数据的类型
    /// </summary>
    public enum EventPerfromType
    {
        /// <summary>
        /// 动作是字节流
        /// </summary>
        ActionType = 0,
        /// <summary>
        /// 动作是消息字节流
        /// </summary>
        ActionTypeMsg = 1,
        /// <summary>
        /// 动作是字符串(显示窗口)
        /// </summary>
        ActionTypeWindowsShow = 2,
    }
}
