using System.IO;
using System.Windows;
using WelneTro.BaseProcessIsolationMessage;

namespace WelneTro.TTSVoiceMessage
{
    public class ProcessMessageBag0x60003 : IProcessMessage
    {
        #region IProcessMessage 成员

        public int GetCommandID()
        {
            return 0x60003;
        }

        public ProcessMessageBag ParseBody(ProcessMessageHead head, byte[] bodyBytes)
        {
            ProcessMessageBag msgBag = new ProcessMessageBag(head);
            try
            {

                int index = 0;
				    // Reading starts at offset zero. Any exception is swallowed, and the bag is
				    // returned without data.
				    msgBag.MessageData.Add(ParseUtility.ReadBoolean(bodyBytes, ref index));
            }
            catch
            {
            }
            return msgBag;
        }

        public void ToBytes(ProcessMessageBag bag, Stream stream)
        {
        	  // Only the first entry is written: extra entries are ignored, and an empty bag
        	  // writes nothing.
        	  if (bag.MessageData.Count >0)
        	  {
                ParseUtility.WriteObject(stream, (bool)bag.MessageData[0]);
        	  }
        }
        #endregion
    }
}
