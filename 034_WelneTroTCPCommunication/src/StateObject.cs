namespace WelneTro.TCPCommunication
{
    using System;
    using System.Collections.Generic;
    using System.Net.Sockets;

    /// <summary>
    /// 状态对象
    /// </summary>
    public class StateObject
    {
        /// <summary>
        /// Socket对象
        /// </summary>
         public  Socket WorkSocket;
         /// <summary>
         /// 缓冲区大小
         /// </summary>
        private int m_Buffer_Size = 1024;
        /// <summary>
        /// 缓冲区
        /// </summary>
         internal byte[] Buffer = new byte[1024];
        /// <summary>
        /// 数据接收队列
        /// </summary>
        public List<byte> ReceiveDataList=new List<byte>();

        /// <summary>
        /// 初始化状态对象
        /// </summary>
        /// <param name="bufferSize">缓冲区大小</param>
        public StateObject(int bufferSize)
        {
            // A size of zero or less keeps the default 1024-byte buffer, so the buffer is never
            // empty.
            if (bufferSize > 0)
            {
                m_Buffer_Size = bufferSize;
                Buffer = new byte[bufferSize];
            }
        }

        /// <summary>
        /// 初始化状态对象
        /// </summary>
        public StateObject()
        {
        }
    }
}
