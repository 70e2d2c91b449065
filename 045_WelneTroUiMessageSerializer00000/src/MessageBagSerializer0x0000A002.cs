namespace WelneTro.UiMessageSerializer0000_0001
{
    /// <summary>
    /// 0xA002 asks for all alarm classes (the objects of a class) as 12 does: save mode, class ID,
    /// sort flag and a server number (-1 for all).
    /// </summary>
    class MessageBagSerializer0x0000A002 : MessageBagSerializer0x0000000C
    {
        public override int[] SerializeCommandIDs { get { return new int[] { 0x0000A002 }; } }
    }

    /// <summary>
    /// Answer of 0xA002, laid out as the answer of 12: MessageData [6] holds the List&lt;UiNameObject&gt;.
    /// </summary>
    public class MessageBagSerializer0x0001A002 : MessageBagSerializer0x0001000C
    {
        public override int[] SerializeCommandIDs { get { return new int[] { 0x0001A002 }; } }
    }
}
