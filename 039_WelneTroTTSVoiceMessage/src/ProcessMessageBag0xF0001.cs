using System.IO;
using System.Windows;
using WelneTro.BaseProcessIsolationMessage;

namespace WelneTro.TTSVoiceMessage
{
    public class ProcessMessageBag0xF0001 : IProcessMessage
    {
        #region IProcessMessage 成员

        public int GetCommandID()
        {
            return 0xF0001;
        }

        public ProcessMessageBag ParseBody(ProcessMessageHead head, byte[] bodyBytes)
        {
            // Any bytes passed in are ignored, and the returned bag wraps only the header.
            return new ProcessMessageBag(head);
        }

        public void ToBytes(ProcessMessageBag bag, Stream stream)
        {

        }
        #endregion
    }
}
