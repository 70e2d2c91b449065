using System.IO;
using System.Windows;
using WelneTro.BaseProcessIsolationMessage;

namespace WelneTro.TTSVoiceMessage
{
    public class ProcessMessageBag0x50003 : IProcessMessage
    {
        #region IProcessMessage 成员

        public int GetCommandID()
        {
            return 0x50003;
        }

        public ProcessMessageBag ParseBody(ProcessMessageHead head, byte[] bodyBytes)
        {
            ProcessMessageBag msgBag = new ProcessMessageBag(head);
            try
            {

                int index = 0;
				    // The second read starts where the first one left index. If either read
				    // throws, the catch returns the bag holding zero or one value.
				    msgBag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref index));
				    msgBag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref index));
            }
            catch
            {
            }
            return msgBag;
        }

        public void ToBytes(ProcessMessageBag bag, Stream stream)
        {
        	  // Count > 1 means both values are present; otherwise nothing is written.
        	  if (bag.MessageData.Count >1)
        	  {
                ParseUtility.WriteObject(stream, (int)bag.MessageData[0]);
                ParseUtility.WriteObject(stream, (int)bag.MessageData[1]);
        	  }
        }
        #endregion
    }
}
