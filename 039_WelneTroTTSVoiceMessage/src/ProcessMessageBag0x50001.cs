/*
 * Carries command 0x50001, whose body holds four fields in fixed order: string, Int32, string,
 * Int32. ParseBody reads them into the bag's MessageData and ToBytes writes the same slots back in
 * the same order, so both ends must agree on that layout.
 */
using System.IO;
using System.Windows;
using WelneTro.BaseProcessIsolationMessage;

namespace WelneTro.TTSVoiceMessage
{
    public class ProcessMessageBag0x50001 : IProcessMessage
    {
        #region IProcessMessage 成员

        public int GetCommandID()
        {
            return 0x50001;
        }

        public ProcessMessageBag ParseBody(ProcessMessageHead head, byte[] bodyBytes)
        {
            ProcessMessageBag msgBag = new ProcessMessageBag(head);
            try
            {

                int index = 0;
				    // Each read moves index past its field. If a read throws, the empty catch
				    // returns the bag with only the fields read so far.
				    msgBag.MessageData.Add(ParseUtility.ReadString(bodyBytes, ref index));
				    msgBag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref index));
				    msgBag.MessageData.Add(ParseUtility.ReadString(bodyBytes, ref index));
				    msgBag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref index));
            }
            catch
            {
            }
            return msgBag;
        }

        public void ToBytes(ProcessMessageBag bag, Stream stream)
        {
        	  // Count > 3 means all four slots exist. A bag with fewer entries writes nothing, and
        	  // a slot of the wrong type throws at its cast.
        	  if (bag.MessageData.Count >3)
        	  {
                ParseUtility.WriteObject(stream, (string)bag.MessageData[0]);
                ParseUtility.WriteObject(stream, (int)bag.MessageData[1]);
                ParseUtility.WriteObject(stream, (string)bag.MessageData[2]);
                ParseUtility.WriteObject(stream, (int)bag.MessageData[3]);
        	  }
        }
        #endregion
    }
}
