/*
 * Serializes and parses the body of message 0x00010001 as a single Int32, so a message of this
 * type carries exactly one int value.
 */
using System.Collections.Generic;
using System.IO;
using WelneTro.Communication;

namespace WelneTro.ProcessWatcher.Communication.PWMessageBags
{
    /// <summary>
    /// 解析器：0x00010001(生命报告)
    /// </summary>
    public class PWMessageBagParser0x00010001 : IPWMessageBagParser
    {
        #region IPWMessageBagParser 成员

        public int[] PWMessageIDs
        {
            get { return new int[] { PWMessageID.PWM_0x00010001 }; }
        }

        public void BodyToBytes(System.IO.Stream stream, List<object> pwMessageBagData)
        {
            // Element 0 must be a boxed int. Another type throws InvalidCastException, and an
            // empty list throws ArgumentOutOfRangeException.
            int value = (int)pwMessageBagData[0];
            BaseParseUtility.WriteObject(stream, value);
        }

        public void ParseBody(List<object> pwMessageBagData, byte[] bodyByteArray, ref int offSet)
        {
            // offSet is passed by ref, so the read position carries back to the caller after this
            // field.
            int value = BaseParseUtility.ReadInt32(bodyByteArray, ref offSet);

            pwMessageBagData.Add(value);
        }

        #endregion
    }
}
