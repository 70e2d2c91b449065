/*
 * Reuses the alarm-condition layout of 0x00020001 unchanged and differs only in the two command
 * ids it handles.
 */
namespace WelneTro.UiMessageSerializer0002_0003
{
    /// <summary>
    /// 修改报警条件(0x20002)及其应答(0x30002)的序列化器, 消息体与创建报警条件(0x20001)相同。
    /// </summary>
    public class MessageBagSerializer0x00020002 : MessageBagSerializer0x00020001
    {
        /// <summary>
        /// 适配的消息类型ID。
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 0x00020002, 0x00030002 }; }
        }
    }
}
