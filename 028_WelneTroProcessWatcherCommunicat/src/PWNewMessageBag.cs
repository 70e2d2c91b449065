/*
 * StateObject holds a receive buffer, by default 1,232,896 bytes (1 MiB plus 180 KiB), and a list
 * for collected bytes. PwNewProcessMessageBag pairs a PwNewProcessMessageHead with a list of body
 * values. PwNewMessageBag converts that body, a single string, to and from bytes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using WelneTro.Communication;

namespace WelneTro.ProcessWatcher.Communication
{
    public class StateObject
    {
        // Size of receive buffer.    
        int m_Buffer_Size= 1*1024*1024+180*1024;
        // Receive buffer.    
        internal byte[] Buffer = new byte[1 * 1024 * 1024 + 180 * 1024];
        // Received data.    
        public List<byte> ReceiveDataList = new List<byte>();

        /// <summary>
        /// A positive bufferSize replaces the default buffer; zero or a negative value keeps the
        /// default.
        /// </summary>
        public StateObject(int bufferSize)
        {
            if (bufferSize > 0)
            {
                m_Buffer_Size = bufferSize;
                Buffer = new byte[bufferSize];
            }
        }

        public StateObject()
        {
        }
    }

    public class PwNewProcessMessageBag: object
    {
        PwNewProcessMessageHead m_SnapShotMessageHead;
        DateTime m_bagBuildTime;

       

        public PwNewProcessMessageBag(int cmdID)
        {
            MessageData = new List<object>();
            PwNewProcessMessageHead msgHead = new PwNewProcessMessageHead();
            msgHead.CmdID = cmdID;
            m_SnapShotMessageHead = msgHead;
            // Only this constructor stamps BuildBagTime. The head-taking constructor leaves it at
            // DateTime's default value.
            m_bagBuildTime = DateTime.Now;
        }

        public PwNewProcessMessageBag(PwNewProcessMessageHead head)
        {
            MessageData = new List<object>();
            m_SnapShotMessageHead = head;
        }

        public PwNewProcessMessageHead Head
        {
            get
            {
                return m_SnapShotMessageHead;
            }
        }

        public int CmdID
        {
            get
            {
                return Head.CmdID;
            }
        }

        public int CheckCode { get; set; }

        public List<object> MessageData { get; set; }

        public DateTime BuildBagTime
        {
            get
            {
                return m_bagBuildTime;
            }
        }

        /// <summary>
        /// Returns a new bag for head with empty MessageData; bodyBytes is not read.
        /// </summary>
        public PwNewProcessMessageBag ParseBody(PwNewProcessMessageHead head, Byte[] bodyBytes)
        {
            return new PwNewProcessMessageBag(head);
        }

        public void ToBytes(PwNewProcessMessageBag bag, Stream stream)
        {
         
        }
    }


    public class PwNewMessageBag
    {
        public PwNewProcessMessageBag ParseBody(PwNewProcessMessageHead head, Byte[] bodyBytes)
        {
            PwNewProcessMessageBag newBag = new PwNewProcessMessageBag(head);
            try {
                // A non-empty body is read as one string from offset 0. Any exception, including
                // one from a null bodyBytes, is swallowed, and the bag comes back with empty
                // MessageData.
                if (bodyBytes.Length > 0)
                {
                    int offSet = 0;
                    newBag.MessageData.Add(BaseParseUtility.ReadString(bodyBytes, ref offSet));
                }
            }
            catch {
            }
            return newBag;

        }

        public void ToBytes(PwNewProcessMessageBag bag, Stream stream)
        {
            // Writes nothing for an empty list. Otherwise it writes only the first entry, which
            // must be a String or the cast throws.
            if (bag.MessageData.Count > 0)
            {
                stream.WriteObject((String)bag.MessageData[0]);

            }
        }
    }
}
