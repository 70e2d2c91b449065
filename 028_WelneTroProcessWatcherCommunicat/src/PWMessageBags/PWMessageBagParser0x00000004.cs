using System;
using System.Collections.Generic;
using System.IO;

namespace WelneTro.ProcessWatcher.Communication.PWMessageBags
{
    /// <summary>
    /// 通知重新安装Hook消息
    /// </summary>
    public class PWMessageBagParser0x00000004 : IPWMessageBagParser
    {
        #region 消息解析器
        /// <summary>
        /// <para> 格式:</para>
        /// <para> 无数据</para>
        /// </summary>
        public int[] PWMessageIDs
        {
            // Hook reinstall message has no body. Both methods write and read nothing, so the
            // offset never moves and ToBytes skips the body length write-back.
            get
            {
                return new int[] { PWMessageID.PWM_0x00000004 };
            }
        }

        /// <summary>
        /// 对象转字节数组
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="pwMessageBagData"></param>
        public void BodyToBytes(Stream stream, List<object> pwMessageBagData)
        {
         
        }

        /// <summary>
        /// 字节数组转对像
        /// </summary>
        /// <param name="pwMessageBagData"></param>
        /// <param name="bodyByteArray"></param>
        /// <param name="offSet"></param>
        public void ParseBody(List<object> pwMessageBagData, Byte[] bodyByteArray, ref int offSet)
        {
          
        }
        #endregion
    }
}
