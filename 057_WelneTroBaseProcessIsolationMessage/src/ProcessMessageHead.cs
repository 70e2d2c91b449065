/*
 * Builds and parses the 20-byte head: fixed marker, transaction number, command ID, error code and
 * body length, 4 bytes each in BitConverter order. Every new head takes the next number from one
 * shared counter.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace WelneTro.BaseProcessIsolationMessage
{
    /// <summary>
    /// 进程消息头, 20字节: 固定头, 序列号, 命令号, 错误码, 消息体长度
    /// </summary>
    public class ProcessMessageHead
    {
        public static readonly uint FixHeader = 0x11CCDD33;
        public static readonly int HeaderLength = 4 * 5;
        public static readonly int FixHeaderLenth = 4;

        private static int s_TransactionNo = 0;

        public ProcessMessageHead()
        {
            // Interlocked keeps numbers distinct across threads. The first head gets 1, and after
            // int.MaxValue the counter wraps to int.MinValue.
            this.TransactionNo = Interlocked.Increment(ref s_TransactionNo);
        }

        public int CmdID { get; set; }

        public int TransactionNo { get; set; }

        public int ErrorCode { get; set; }

        public int DataLenght { get; set; }

        public byte[] ToBytes()
        {
            List<byte> bytesList = new List<byte>();
            bytesList.AddRange(BitConverter.GetBytes(ProcessMessageHead.FixHeader));
            bytesList.AddRange(BitConverter.GetBytes(this.TransactionNo));
            bytesList.AddRange(BitConverter.GetBytes(this.CmdID));
            bytesList.AddRange(BitConverter.GetBytes(this.ErrorCode));
            // The length goes last, at offset 16, which is where the manager's ToBytes rewrites
            // it.
            bytesList.AddRange(BitConverter.GetBytes(this.DataLenght));
            return bytesList.ToArray();
        }

        public static ProcessMessageHead ParseHeader(byte[] bytes)
        {
            // This new head draws a transaction number, which the parsed value then overwrites.
            ProcessMessageHead head = new ProcessMessageHead();
            // Starts after the marker without checking it; AnalyseData has already aligned on the
            // marker.
            int offset = ProcessMessageHead.FixHeaderLenth;
            head.TransactionNo = ParseUtility.ReadInt32(bytes, ref offset);
            head.CmdID = ParseUtility.ReadInt32(bytes, ref offset);
            head.ErrorCode = ParseUtility.ReadInt32(bytes, ref offset);
            head.DataLenght = ParseUtility.ReadInt32(bytes, ref offset);
            return head;
        }
    }
}
