/*
 * Holds the 20-byte head that PwNewClient frames messages with: FixHeader, TransactionNo, CmdID,
 * ErrorCode and DataLenght as five 32-bit values in that order. Every new instance takes the next
 * number from a shared static counter. ToBytes and ParseHeader convert to and from this layout,
 * and ParseHeader leaves checking the marker to its caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using WelneTro.Communication;

namespace WelneTro.ProcessWatcher.Communication
{
    /// <summary>
    /// 客户端请求报文头
    /// This class is a holder of <see cref="PwNewProcessMessageBag"/> head.
    /// </summary>
    public class PwNewProcessMessageHead
    {
        #region Constructors

        /// <summary>
        /// 初始化请求报文头
        /// </summary>
        public PwNewProcessMessageHead()
        {
            // The first head gets 1. ParseHeader also runs this constructor, so parsing advances
            // the counter before the parsed number overwrites it.
            s_TransactionNo++;
            this.TransactionNo = s_TransactionNo;
        }

        #endregion

        #region Properties

        /// <summary>
        /// 请求接口编号
        /// </summary>
        public int CmdID { get; set; }
        /// <summary>
        /// 请求包长度
        /// </summary>
        public int DataLenght { get; set; }
        /// <summary>
        /// 请求序列号
        /// </summary>
        public int TransactionNo { get; set; }
        /// <summary>
        /// 错误代码
        /// </summary>
        public int ErrorCode { get; set; }
        /// <summary>
        /// 报头固定字符
        /// </summary>
        public static readonly uint FixHeader = 0x11CCDD22;
        /// <summary>
        /// 结构体头部长度
        /// </summary>
        public static readonly int HeaderLength = 4 * 5;
        /// <summary>
        /// 头部固定长度
        /// </summary>
        public static readonly int FixHeaderLenth = 4;

        #endregion

        #region Public Methods

        /// <summary>
        /// 转换为<see cref="Byte"/>数组
        /// </summary>
        /// <returns>返回<see cref="Byte"/>数组</returns>
        public byte[] ToBytes()
        {
            // BitConverter writes in the machine's byte order. DataLenght lands at bytes 16–19,
            // the span that SendMessage later overwrites with the real body length.
            List<Byte> bytesList = new List<byte>();
            bytesList.AddRange(BitConverter.GetBytes(PwNewProcessMessageHead.FixHeader));
            bytesList.AddRange(BitConverter.GetBytes(this.TransactionNo));
            bytesList.AddRange(BitConverter.GetBytes(this.CmdID));
            bytesList.AddRange(BitConverter.GetBytes(this.ErrorCode));
            bytesList.AddRange(BitConverter.GetBytes(this.DataLenght));
            return bytesList.ToArray();
        }

        /// <summary>
        /// 解析报文头部
        /// </summary>
        /// <param name="bytes">报文头部字节数组</param>
        /// <returns>返回一个<see cref="PwNewProcessMessageHead"/></returns>
        public static PwNewProcessMessageHead ParseHeader(byte[] bytes)
        {
            // Reading starts at offset 4, skipping the marker, and takes the four fields in the
            // order ToBytes wrote them.
            PwNewProcessMessageHead pmh = new PwNewProcessMessageHead();
            int offset = PwNewProcessMessageHead.FixHeaderLenth;
            pmh.TransactionNo = BaseParseUtility.ReadInt32(bytes, ref offset);
            pmh.CmdID = BaseParseUtility.ReadInt32(bytes, ref offset);
            pmh.ErrorCode = BaseParseUtility.ReadInt32(bytes, ref offset);
            pmh.DataLenght = BaseParseUtility.ReadInt32(bytes, ref offset);
            return pmh;
        }
        #endregion

        #region Not Public Members
        /// <summary>
        /// Shared by all instances, it holds the last TransactionNo handed out.
        /// </summary>
        private static int s_TransactionNo = 0;
        #endregion
    }
}
