/*
 * Converts device point values between typed .NET objects and the byte layout used in messages,
 * choosing the encoding from a UiClassID. GetDevicePointValue decodes one value at a caller-owned
 * offset passed by reference, so several points can be read from one buffer in sequence.
 * GetDevicePointContent encodes one value, and the DevicePointHelper extension feeds a point's own
 * PointValue through it. The date layout written here is the same one read back: a two-byte year,
 * then month, day, hour, minute and second in single bytes, eight bytes in total.
 */
using System;
using WelneTro.UiMessage;

namespace WelneTro.UiMessageDeviceStruct {
    /// <summary>
    /// 设备点
    /// </summary>
    public struct DevicePoint {

        /// <summary>
        /// 设备点在设备（客户端）的索引
        /// </summary>
        public int DeviceIndex {
            get;
            set;
        }
        /// <summary>
        /// 设备类型
        /// </summary>
        public WelneTro.UiObject.UiClassID DeviceType {
            get;
            set;
        }
        /// <summary>
        /// 设备点在DDF中的索引
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 设备点的数据值
        /// </summary>
        public object DeviceData {
            get;
            set;
        }
        /// <summary>
        /// 设备点的数据字节
        /// </summary>
        public byte[] DataBytes {
            get;
            set;
        }

        /// <summary>
        /// Each case hands offSet by reference to a reader, so the position after this value
        /// reaches the caller. An unlisted type returns the text "未知数据" and leaves offSet
        /// untouched. A date with fewer than eight bytes left returns null, also without moving
        /// offSet.
        /// </summary>
        public static object GetDevicePointValue(
            WelneTro.UiObject.UiClassID devicePointType,
            byte[] dataBytes,
            ref int offSet) {
            object ret = null;
            int nLength = 0;
            byte[] buffTemp;
            switch (devicePointType)
            {
                // ANALOG and FLOAT are both read as a single-precision float, matching the writer,
                // which encodes both with BitConverter.GetBytes(float).
                case WelneTro.UiObject.UiClassID.UD_TYPE_ANALOG:
                    ret = WelneTro.UiMessage.ParseUtility.ReadSingle(dataBytes, ref offSet);
                    break;
                case WelneTro.UiObject.UiClassID.UD_TYPE_BLOB:
                    nLength = 0;
                    // A blob is an Int32 length prefix followed by that many raw bytes, which are
                    // returned as a byte array.
                    nLength = WelneTro.UiMessage.ParseUtility.ReadInt32(dataBytes, ref offSet);
                    int allLength = dataBytes.Length;
                    int readLength = offSet + nLength;
                    buffTemp = WelneTro.UiMessage.ParseUtility.ReadByteArray(dataBytes, ref offSet, nLength);
                    ret = buffTemp;
                    break;
                case WelneTro.UiObject.UiClassID.UD_TYPE_DATETIME:
                    // The check counts all eight bytes even though only seven are read; the eighth
                    // byte is skipped. For example, with offSet 0 the year comes from bytes 0 and
                    // 1, the month from byte 2 and the second from byte 6, and offSet then becomes
                    // 8.
                    if (offSet+8 <= dataBytes.Length)
                    {
                        ret = new DateTime(
                        (int)BitConverter.ToInt16(dataBytes, offSet),
                        (int)dataBytes[offSet + 2],
                        (int)dataBytes[offSet + 3],
                        (int)dataBytes[offSet + 4],
                        (int)dataBytes[offSet + 5],
                        (int)dataBytes[offSet + 6]);
                        offSet += 8;
                    }
                    break;
                case WelneTro.UiObject.UiClassID.UD_TYPE_DISCRETE:
                    ret = WelneTro.UiMessage.ParseUtility.ReadByte(dataBytes, ref offSet);
                    break;
                case WelneTro.UiObject.UiClassID.UD_TYPE_FLOAT:
                    ret = WelneTro.UiMessage.ParseUtility.ReadSingle(dataBytes, ref offSet);
                    break;
                case WelneTro.UiObject.UiClassID.UD_TYPE_LONG:
                    ret = WelneTro.UiMessage.ParseUtility.ReadInt32(dataBytes, ref offSet);
                    break;
                // LONG and SLONG decode identically as Int32; the two types differ only in how
                // GetDevicePointContent accepts the value.
                case WelneTro.UiObject.UiClassID.UD_TYPE_SLONG:
                    ret = WelneTro.UiMessage.ParseUtility.ReadInt32(dataBytes, ref offSet);
                    break;
                case WelneTro.UiObject.UiClassID.UD_TYPE_STRING:
                    ret = WelneTro.UiMessage.ParseUtility.ReadStringV2(dataBytes, ref offSet);
                    break;
               
                    case WelneTro.UiObject.UiClassID.UD_TYPE_INT64:
                    ret = WelneTro.UiMessage.ParseUtility.ReadInt64(dataBytes, ref offSet);
                    break;
                default:
                    ret = "未知数据";
                    break;
            }
            return ret;
        }

        /// <summary>
        /// 获得设备点的内容
        /// </summary>
        /// <param name="device"></param>
        /// <param name="objectValue"></param>
        /// <returns></returns>
        public static byte[] GetDevicePointContent(WelneTro.UiObject.UiDevicePoint device, object objectValue) {
            // A null value or an unlisted type yields an empty array. For FLOAT, text that does
            // not parse as a float leaves byteRet null rather than empty.
            byte[] byteRet = null;
            if (objectValue != null) {
                switch (device.ObjectClassId) {
                    case WelneTro.UiObject.UiClassID.UD_TYPE_ANALOG:
                        float fTemp = 0f;
                        // Parsing goes through ToString and the current culture, so a decimal
                        // separator that does not match the culture makes ANALOG write an empty
                        // array.
                        if (float.TryParse(objectValue.ToString(), out fTemp)) {
                            byteRet = BitConverter.GetBytes(fTemp);
                        } else {
                            byteRet = new byte[0];
                        }
                        break;
                    case WelneTro.UiObject.UiClassID.UD_TYPE_DATETIME:
                        // A value that is neither double nor DateTime stays at MinValue and is
                        // encoded as year 1, January 1, 00:00:00. A double is treated as an OLE
                        // Automation date: 0.5 becomes 1899-12-30 12:00, which is written as year
                        // 1899, month 12, day 30 and hour 12.
                        DateTime dtTemp = DateTime.MinValue;
                        if (objectValue is double)
                        {
                            dtTemp = DateTime.FromOADate((double)objectValue);
                        }
                        else if(objectValue is DateTime)
                        {
                            dtTemp = (DateTime)objectValue;
                        }
                        // The eighth byte is left zero so the length matches the eight bytes the
                        // reader consumes.
                        byte[] buff = new byte[8];

                        {
                            Buffer.BlockCopy(BitConverter.GetBytes((Int16)dtTemp.Year), 0, buff, 0, 2);
                            buff[2] = (byte)(dtTemp.Month);
                            buff[3] = (byte)(dtTemp.Day);
                            buff[4] = (byte)(dtTemp.Hour);
                            buff[5] = (byte)(dtTemp.Minute);
                            buff[6] = (byte)(dtTemp.Second);
                        }
                        byteRet = buff;
                        break;
                    case WelneTro.UiObject.UiClassID.UD_TYPE_DISCRETE:
                        // Convert.ToByte throws OverflowException for values outside 0 to 255,
                        // such as 300.
                        byteRet = new byte[] { Convert.ToByte(objectValue) };
                        break;
                    case WelneTro.UiObject.UiClassID.UD_TYPE_FLOAT:
                        float temp =0f;
                        if (!float.TryParse(objectValue.ToString(), out temp))
                            break;
                        byteRet = BitConverter.GetBytes(temp);
                        break;
                    case WelneTro.UiObject.UiClassID.UD_TYPE_LONG:
                        // This is an unboxing cast, so only a boxed int works; a boxed long or a
                        // string throws InvalidCastException.
                        byteRet = ParseUtility.GetBytes((int)objectValue);
                        break;
                    case WelneTro.UiObject.UiClassID.UD_TYPE_SLONG:
                        // Goes through double, so text such as "3.7" is accepted and the fraction
                        // is dropped before the value is written as signed.
                        int nTemp = (int)Convert.ToDouble(objectValue.ToString());
                        byteRet = ParseUtility.GetBytes(nTemp);
                        break;
                    case WelneTro.UiObject.UiClassID.UD_TYPE_STRING:
                        byteRet = ParseUtility.GetStringDevicePointBytes(objectValue.ToString());
                        break;
                   
                    case WelneTro.UiObject.UiClassID.UD_TYPE_INT64:
                        // Convert.ToInt64 on text rejects a fraction such as "3.7" with a
                        // FormatException, unlike the SLONG path above.
                        byteRet = BitConverter.GetBytes(Convert.ToInt64(objectValue.ToString()));
                        break;
                    default:
                        byteRet = new byte[0];
                        break;
                }
            } else {
                byteRet = new byte[0];
            }
            return byteRet;
        }

    }

    /// <summary>
    /// 设备点
    /// </summary>
    public static class DevicePointHelper {
        /// <summary>
        /// 点数据的值转为data
        /// </summary>
        /// <param name="devicePoint"></param>
        /// <returns></returns>
        public static Byte[] PointValueToByteArray(this WelneTro.UiObject.UiDevicePoint devicePoint) {
            // A null point returns an empty array instead of reaching the encoder.
            byte[] byteRet = new byte[0];
            if(devicePoint != null)
                byteRet = WelneTro.UiMessageDeviceStruct.DevicePoint.GetDevicePointContent(devicePoint, devicePoint.PointValue);
            return byteRet;
        }
    }
}
