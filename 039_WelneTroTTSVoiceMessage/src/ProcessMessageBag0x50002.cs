using System.IO;
using System.Windows;
using WelneTro.BaseProcessIsolationMessage;

namespace WelneTro.TTSVoiceMessage
{
    public class ProcessMessageBag0x50002 : IProcessMessage
    {
        #region IProcessMessage 成员

        public int GetCommandID()
        {
            return 0x50002;
        }

        public ProcessMessageBag ParseBody(ProcessMessageHead head, byte[] bodyBytes)
        {
            ProcessMessageBag msgBag = new ProcessMessageBag(head);
            try
            {

                int index = 0;
				    // A failed read is swallowed by the catch, which leaves MessageData empty.
				    msgBag.MessageData.Add(ParseUtility.ReadString(bodyBytes, ref index));
            }
            catch
            {
            }
            return msgBag;
        }

        public void ToBytes(ProcessMessageBag bag, Stream stream)
        {
        	  // An empty bag writes no bytes, and an entry that is not a string throws at the
        	  // cast.
        	  if (bag.MessageData.Count >0)
        	  {
                ParseUtility.WriteObject(stream, (string)bag.MessageData[0]);
        	  }
        }
        #endregion
    }
}
