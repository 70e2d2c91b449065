using System;
using System.IO;
using System.Collections.Generic;
using WelneTro.Communication;

namespace WelneTro.ProcessWatcher.Communication.PWMessageBags
{
    /// <summary>
    /// 通知窗口状态的改变消息
    /// </summary>
    public class PWMessageBagParser0x00000001 : IPWMessageBagParser
    {
        #region 消息解析器
        /// <summary>
        /// <para> 格式:</para>
        /// <para> 值 名称 字节数 </para>
        /// <para> 0x00000001 Hwnd 4 </para>
        /// <para> String Caption 可变 </para>
        /// </summary>
        public int[] PWMessageIDs
        {
            // Body is an Int32 window handle followed by the caption string, both written with
            // WriteObject.
            get
            {
                return new int[] { PWMessageID.PWM_0x00000001 };
            }
        }

        /// <summary>
        /// 对象转字节数组
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="pwMessageBagData"></param>
        public void BodyToBytes(Stream stream, List<object> pwMessageBagData)
        {
            // MessageData must hold the Int32 handle at index 0 and the caption at index 1. A
            // missing item or a non-Int32 first item throws, and a non-string caption becomes
            // null.
            int hwnd = (Int32)pwMessageBagData[0];
            string caption = pwMessageBagData[1] as String;

            stream.WriteObject(hwnd);
            stream.WriteObject(caption);
        }

        /// <summary>
        /// 字节数组转对像
        /// </summary>
        /// <param name="pwMessageBagData"></param>
        /// <param name="bodyByteArray"></param>
        /// <param name="offSet"></param>
        public void ParseBody(List<object> pwMessageBagData, Byte[] bodyByteArray, ref int offSet)
        {
            // Reads in the same order BodyToBytes writes, and offSet ends past both fields.
            int hwnd = BaseParseUtility.ReadInt32(bodyByteArray, ref offSet);
            string caption = BaseParseUtility.ReadString(bodyByteArray, ref offSet);

            pwMessageBagData.Add(hwnd);
            pwMessageBagData.Add(caption);
        }
        #endregion
    }

}
