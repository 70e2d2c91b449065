/*
 * Base for per-command message converters: subclasses list their command IDs and override parsing,
 * writing and merging; each default only logs, in hex, the command ID lacking that conversion.
 */
using System.IO;
using WelneTro;

namespace WelneTro.UiMessage
{
    public abstract class Serializer
    {
        public abstract int[] SerializeCommandIDs
        {
            get;
        }

        public virtual UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            TestHelper.OutputMsg(string.Format("未实现0x{0:X}号消息由字节数组转为消息包功能", head.CommandID), true);
            // Returns a head-only bag, so callers still get a non-null result.
            UiMessageBag msg = new UiMessageBag(head);

            return msg;
        }
              
        public virtual void ToBytes(UiMessageBag bag, System.IO.Stream stream)
        {
            if (bag != null)
                TestHelper.OutputMsg(string.Format("未实现0x{0:X}号消息由消息包转为字节数组功能", bag.Head.CommandID), true);
        }

        public virtual UiMessageBag GroupMessageBag(UiMessageBag bagFront, UiMessageBag bagBack)
        {
            if(bagFront != null)
                TestHelper.OutputMsg(string.Format("命令没有实现组包方法， 命令号: 0x{0:X}", bagFront.Head.CommandID), true);
            // Null signals that no merged bag was produced.
            return null;

        }     
    }
}
