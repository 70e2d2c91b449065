/*
 * Holds one message: its head, the decoded body values and the check code. A bag built from a
 * command ID gets a fresh head with a new transaction number. A bag built from a received head
 * reuses that head.
 */
using System;
using System.Collections.Generic;

namespace WelneTro.BaseProcessIsolationMessage
{
    /// <summary>
    /// 进程消息包: 消息头 + 消息数据(由该命令的 IProcessMessage 编解码)
    /// </summary>
    public class ProcessMessageBag
    {
        ProcessMessageHead m_Head;
        DateTime m_BagBuildTime;

        public ProcessMessageBag(int cmdID)
        {
            MessageData = new List<object>();
            m_Head = new ProcessMessageHead();
            m_Head.CmdID = cmdID;
            // Only this constructor sets the build time; a bag made from a head keeps
            // DateTime.MinValue.
            m_BagBuildTime = DateTime.Now;
        }

        public ProcessMessageBag(ProcessMessageHead head)
        {
            MessageData = new List<object>();
            m_Head = head;
        }

        public ProcessMessageHead Head
        {
            get { return m_Head; }
        }

        public int CmdID
        {
            get { return Head.CmdID; }
        }

        /// <summary>
        /// ProcessMessageParserManager.ToBytes sets this to the sum it appends after the frame.
        /// </summary>
        public int CheckCode { get; set; }

        public List<object> MessageData { get; set; }

        public DateTime BuildBagTime
        {
            get { return m_BagBuildTime; }
        }
    }
}
