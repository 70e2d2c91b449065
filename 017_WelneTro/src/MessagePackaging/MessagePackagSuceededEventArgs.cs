using System;

namespace WelneTro.MessagePackaging
{
    /// <summary>
    /// 消息打包成功事件参数
    /// </summary>
    /// <typeparam name="TMessageHead"></typeparam>
    public class MessagePackagSuceededEventArgs<TMessageHead> : EventArgs
    {
        public TMessageHead MessageHead;
        public byte[] MessageBody;
        public byte[] CheckCode;
        public byte[] MessageWhole;

        /// <summary>
        /// MessageBody is the body without the check code; MessageWhole is head and body as
        /// received, check code in its place.
        /// </summary>
        public MessagePackagSuceededEventArgs(TMessageHead head, byte[] body, byte[] checkCode, byte[] wholeMessageArray)
        {
            MessageHead = head;
            MessageBody = body;
            CheckCode = checkCode;
            MessageWhole = wholeMessageArray;
        }
    }
}
