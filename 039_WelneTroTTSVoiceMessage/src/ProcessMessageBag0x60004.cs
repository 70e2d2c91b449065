using System;
using System.IO;
using System.Windows;
using WelneTro.BaseProcessIsolationMessage;

namespace WelneTro.TTSVoiceMessage
{
    public class ProcessMessageBag0x60004 : IProcessMessage
    {
        #region IProcessMessage 成员

        public int GetCommandID()
        {
            return 0x60004;
        }

        public ProcessMessageBag ParseBody(ProcessMessageHead head, byte[] bodyBytes)
        {
            ProcessMessageBag msgBag = new ProcessMessageBag(head);
            try
            {
                int index = 0;
                // A count of zero or below reads no strings. If a string read throws, the catch
                // keeps the strings already read.
                int count = ParseUtility.ReadInt32(bodyBytes, ref index);
                if (count > 0)
                {
                	  for (int i = 0; i < count; i++)
                	  {
                	  	  msgBag.MessageData.Add(ParseUtility.ReadString(bodyBytes, ref index));
                	  }
                }
            }
            catch
            {
            }
            return msgBag;
        }

        public void ToBytes(ProcessMessageBag bag, Stream stream)
        {
            // Every entry must be a string. A bad entry throws at its cast after the count and the
            // earlier strings are already on the stream.
            ParseUtility.WriteObject(stream, bag.MessageData.Count);
        	  for (int i = 0; i < bag.MessageData.Count; i++)
        	  {
        	  	ParseUtility.WriteObject(stream, (string)bag.MessageData[i]);
        	  }
            
        }
        #endregion
    }
}
