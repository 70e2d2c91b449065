/*
 * ProcessMessageParserManager keys each codec by GetCommandID, then calls ParseBody and ToBytes
 * for that command.
 */
using System.IO;

namespace WelneTro.BaseProcessIsolationMessage
{
    /// <summary>
    /// 一个命令的消息体编解码器
    /// </summary>
    public interface IProcessMessage
    {
        int GetCommandID();

        ProcessMessageBag ParseBody(ProcessMessageHead head, byte[] bodyBytes);

        void ToBytes(ProcessMessageBag bag, Stream stream);
    }
}
