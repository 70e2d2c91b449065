using System.IO;
using System.Windows;
using WelneTro.BaseProcessIsolationMessage;

namespace WelneTro.TTSVoiceMessage
{
    /// <summary>
    /// Command 0xE0001 has no payload; the body is ignored on read and nothing is written.
    /// </summary>
    public class ProcessMessageBag0xE0001 : IProcessMessage
    {
        #region IProcessMessage 成员

        public int GetCommandID()
        {
            return 0xE0001;
        }

        public ProcessMessageBag ParseBody(ProcessMessageHead head, byte[] bodyBytes)
        {
            return new ProcessMessageBag(head);
        }

        public void ToBytes(ProcessMessageBag bag, Stream stream)
        {

        }
        #endregion
    }
}
