/*
 * Message IDs for tree-node selection and previous/next message navigation.
 */
namespace WelneTro.Communication
{
    /// <summary>
    /// 进程狗旧管道的界面联动消息
    /// </summary>
    public enum PWMessageIDDefine
    {
        SelectTreeNode = 0x00010002,
        SendPreMessage = 0x00010003,
        SendNextMessage = 0x00010004,
    }
}
