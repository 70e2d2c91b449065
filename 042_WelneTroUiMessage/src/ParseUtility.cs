/*
 * Converts message fields to and from a binary form. Extension methods on Stream append
 * primitives, strings, dates, decimals and domain records, in BitConverter's byte order. Extension
 * methods on byte[] read the same forms back through a ref position cursor, and each call advances
 * the cursor past what it consumed, so the composite readers must pull fields in exactly the order
 * the matching writers emit them. Strings are UTF-16 with a character count that includes a
 * two-byte terminator, dates are OLE Automation doubles, and booleans take four bytes. The
 * remaining static helpers convert integers and dates, find string terminators, sum checksums and
 * format bytes as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

using WelneTro.MessageCommonStruct;
using WelneTro.UiObject;
using WelneTro.UiMessageCommonStruct;

namespace WelneTro.UiMessage
{
    public static class ParseUtility
    {
        /// <summary>
        /// Fixed at true, so every `if (!LowOrder)` branch below never runs and values keep the
        /// byte order BitConverter gives them; setting it to false would reverse only the GetBytes
        /// and ToXxx helpers, not the stream writers or byte[] readers.
        /// </summary>
        private static readonly bool LowOrder = true;
        /// <summary>
        /// Encoding.Unicode is UTF-16 little-endian, two bytes per code unit, which is why the
        /// string helpers step and size in pairs of bytes and treat an aligned 00 00 pair as the
        /// terminator.
        /// </summary>
        private static readonly System.Text.Encoding s_encoding = System.Text.Encoding.Unicode;

        #region Stream Extensions

        public static void WriteObject(this System.IO.Stream memoryStream, byte[] bytes)
        {
            memoryStream.Write(bytes);
        }

        /// <summary>
        /// Wraps the byte in a one-element array so it goes through the same byte[] overload as
        /// every other writer.
        /// </summary>
        public static void WriteObject(this System.IO.Stream memoryStream, byte aByte)
        {
            memoryStream.Write(new byte[] { aByte });
        }

        public static void WriteObject(this System.IO.Stream memoryStream, float num)
        {
            memoryStream.WriteObject(System.BitConverter.GetBytes(num));
        }

        public static void WriteObject(this System.IO.Stream memoryStream, int num)
        {
            memoryStream.WriteObject(BitConverter.GetBytes(num));
        }

        public static void WriteObject(this System.IO.Stream memoryStream, short num)
        {
            memoryStream.WriteObject(BitConverter.GetBytes(num));
        }

        public static void WriteObject(this System.IO.Stream memoryStream, ushort num)
        {
            memoryStream.WriteObject(BitConverter.GetBytes(num));
        }

        public static void WriteObject(this System.IO.Stream memoryStream, uint num)
        {
            memoryStream.WriteObject(BitConverter.GetBytes(num));
        }

        /// <summary>
        /// Writes the elements back to back as four-byte ints with no count prefix, so the reader
        /// must learn the element count some other way.
        /// </summary>
        public static void WriteObject(this System.IO.Stream memoryStream, int[] num)
        {
            foreach (int id in num)
            {
                memoryStream.WriteObject(id);
            }
        }

        public static void WriteObject(this System.IO.Stream memoryStream, long num)
        {
            memoryStream.WriteObject(BitConverter.GetBytes(num));
        }

        public static void WriteObject(this System.IO.Stream memoryStream, ulong num)
        {
            memoryStream.WriteObject(BitConverter.GetBytes(num));
        }
        public static void WriteObject(this System.IO.Stream memoryStream, double num)
        {
            memoryStream.WriteObject(BitConverter.GetBytes(num));
        }

        /// <summary>
        /// With writingObjectLength true, a four-byte length precedes the object's bytes, which
        /// matches WriteObjectWithLength; ReadUiNameObject does not read that prefix itself, so a
        /// caller reads it with ReadInt32 and passes it as readLength.
        /// </summary>
        public unsafe static void WriteObject(this System.IO.Stream memoryStream, UiNameObject nameObject, bool writingObjectLength = false)
        {
            int size = 0;
            // The first SaveData call gets a zero pointer and sets `size`, which sizes the buffer;
            // the second call fills it through a pinned pointer.
            nameObject.SaveData(System.IntPtr.Zero, ref size);
            byte[] buffer = new byte[size];
            // Pinning keeps the managed array from moving while SaveData writes through the raw
            // pointer; the pointer is used only inside this block.
            fixed (byte* point = buffer)
            {
                nameObject.SaveData(new IntPtr(point), ref size);
            }

            if (writingObjectLength)
            {
                memoryStream.WriteObject(buffer.Length);
            }
            memoryStream.WriteObject(buffer);
        }

        /// <summary>
        /// Does the same as WriteObject(nameObject, true): a four-byte byte count, then the saved
        /// bytes.
        /// </summary>
        public unsafe static void WriteObjectWithLength(this System.IO.Stream memoryStream, UiNameObject nameObject)
        {
            int size = 0;
            nameObject.SaveData(System.IntPtr.Zero, ref size);
            byte[] buffer = new byte[size];
            fixed (byte* point = buffer)
            {
                nameObject.SaveData(new IntPtr(point), ref size);
            }

            memoryStream.WriteObject(buffer.Length);
            memoryStream.WriteObject(buffer);
        }

        public static void WriteObject(this System.IO.Stream memoryStream, UiServerNO serverNO)
        {
            memoryStream.WriteObject(serverNO.Value);
        }

        /// <summary>
        /// Field order here must match ReadCarAuthorize: CarID, UserType, the fixed-port flag as
        /// four bytes, start and end as OLE Automation doubles, AuthorizeType, SchemeTable. On the
        /// read side that is 4+4+4+8+8+4+4 = 36 bytes.
        /// </summary>
        public static void WriteObject(this System.IO.Stream memoryStream, CarAuthorize carAuthorize)
        {
            memoryStream.WriteObject(carAuthorize.CarID);
            memoryStream.WriteObject(carAuthorize.UserType);
            memoryStream.WriteObject(carAuthorize.bHasFixCarPort);
            memoryStream.WriteObject(carAuthorize.StartTime.ToOADate());
            memoryStream.WriteObject(carAuthorize.EndTime.ToOADate());
            memoryStream.WriteObject(carAuthorize.AuthorizeType);
            memoryStream.WriteObject(carAuthorize.SchemeTable);
        }

        public static void WriteObject(this System.IO.Stream memoryStream, CarGroupAuthorize carAuthorize)
        {
            memoryStream.WriteObject(carAuthorize.CarGroupId);
            memoryStream.WriteObject(carAuthorize.SchemeTable);
        }

        /// <summary>
        /// Writes three identifying fields, then a length-prefixed value.
        /// </summary>
        public static void WriteObject(this Stream memoryStream, DevicePointValueUploadStruct devicePointValueUploadStruct)
        {
            memoryStream.WriteObject(devicePointValueUploadStruct.DevicePointClassID);
            memoryStream.WriteObject(devicePointValueUploadStruct.DevicePointID);
            memoryStream.WriteObject(devicePointValueUploadStruct.DevicePointIndex);
            // A null or empty value is sent as a lone length of 0 with nothing after it, so a
            // reader can treat a zero length as "no value" without reading further.
            if (devicePointValueUploadStruct.DevicePointValue != null && devicePointValueUploadStruct.DevicePointValue.Length > 0)
            {
                memoryStream.WriteObject(devicePointValueUploadStruct.DevicePointValue.Length);
                memoryStream.WriteObject(devicePointValueUploadStruct.DevicePointValue);
            }
            else
            {
                memoryStream.WriteObject(0);
            }
        }

        /// <summary>
        /// Same layout as the CarAuthorize writer with PersonID in the first slot;
        /// ReadPersonInParkAuthorize reads it back in this order.
        /// </summary>
        public static void WriteObject(this System.IO.Stream memoryStream, PersonInParkAuthorize carAuthorize)
        {
            memoryStream.WriteObject(carAuthorize.PersonID);
            memoryStream.WriteObject(carAuthorize.UserType);
            memoryStream.WriteObject(carAuthorize.bHasFixCarPort);
            memoryStream.WriteObject(carAuthorize.StartTime.ToOADate());
            memoryStream.WriteObject(carAuthorize.EndTime.ToOADate());
            memoryStream.WriteObject(carAuthorize.AuthorizeType);
            memoryStream.WriteObject(carAuthorize.SchemeTable);
        }

        public static void WriteObject(this System.IO.Stream memoryStream, CardHolderGroupInParkAuthorize carAuthorize)
        {
            memoryStream.WriteObject(carAuthorize.CardHolderGroupID);
            memoryStream.WriteObject(carAuthorize.SchemeTable);
        }

        /// <summary>
        /// Each field goes through whichever overload matches its type; a string field is written
        /// in the length-prefixed, terminated form of GetBytesV3.
        /// </summary>
        public static void WriteObject(this System.IO.Stream memoryStream, WriteLogStruct writelog)
        {
            memoryStream.WriteObject(writelog.LogStr);
            memoryStream.WriteObject(writelog.LogType);
            memoryStream.WriteObject(writelog.ObjectClassID);
            memoryStream.WriteObject(writelog.ObjectID);
            memoryStream.WriteObject(writelog.ObjectServerNO);
        }

        /// <summary>
        /// BitConverter gives one byte for a bool (1 or 0); it is copied into a zeroed four-byte
        /// array so the value takes four bytes, which ReadBoolean skips over after reading the
        /// first.
        /// </summary>
        public static void WriteObject(this System.IO.Stream memoryStream, bool boolValue)
        {
            byte[] value = new byte[4];
            Buffer.BlockCopy(BitConverter.GetBytes(boolValue), 0, value, 0, 1);
            memoryStream.WriteObject(value);
        }

        /// <summary>
        /// Stored as an eight-byte OLE Automation date; ReadDateTime reverses it with
        /// DateTime.FromOADate.
        /// </summary>
        public static void WriteObject(this System.IO.Stream memoryStream, DateTime dateTime)
        {
            memoryStream.WriteObject(dateTime.ToOADate());
        }

        /// <summary>
        /// Unspecified or Local values are converted with ToUniversalTime, which treats Unspecified
        /// as local time; ReadUtcDateTime reverses this by converting back to local time.
        /// </summary>
        public static void WriteUtcDateTime(this System.IO.Stream memoryStream, DateTime dateTime)
        {
            DateTime dateTimeToWriteUtcDateTime = dateTime;
            if (dateTime.Kind != DateTimeKind.Utc)
            {
                dateTimeToWriteUtcDateTime = dateTime.ToUniversalTime();
            }
            memoryStream.WriteObject(dateTimeToWriteUtcDateTime);
        }

        /// <summary>
        /// Emits 16 bytes: two zero bytes, scale, sign, then the high, low and middle 32-bit words
        /// of the mantissa. ReadDecimal reads this same order. For example, 1.25m has mantissa 125
        /// and scale 2, so it goes out as 00 00 | 02 | 00 | hi 0 | lo 125 | mid 0.
        /// </summary>
        public static void WriteObject(this System.IO.Stream memoryStream, decimal decimalValue)
        {
            byte[] tempBootLen = new byte[16];
            int[] bits_arr = decimal.GetBits(decimalValue);
            // decimal.GetBits puts the scale in bits 16–23 of element 3; the low byte of the
            // shifted value is copied into a zeroed buffer, so the Int16 read gives just that
            // byte.
            Buffer.BlockCopy(BitConverter.GetBytes(bits_arr[3] >> 16), 0, tempBootLen, 0, 1);
            byte scale = (byte)BitConverter.ToInt16(tempBootLen, 0);
            // Bit 31 of element 3 is the sign; it becomes 1 for negative values and 0 otherwise.
            byte sign = (byte)((bits_arr[3] & 0x80000000L) == 0L ? 0 : 1);
            memoryStream.WriteObject(new byte[2]);
            memoryStream.WriteObject(scale);
            memoryStream.WriteObject(sign);
            // The mantissa words are written hi, lo, mid rather than in GetBits order (lo, mid,
            // hi).
            memoryStream.WriteObject(bits_arr[2]);
            memoryStream.WriteObject(bits_arr[0]);
            memoryStream.WriteObject(bits_arr[1]);
        }

        /// <summary>
        /// See GetBytesV3 for the layout: a four-byte count of characters plus one, the UTF-16
        /// bytes, then two zero bytes.
        /// </summary>
        public static void WriteObject(this System.IO.Stream memoryStream, string text)
        {
            memoryStream.WriteObject(GetBytesV3(text));
        }

        public static void WriteObject(this System.IO.Stream memoryStream, UiClassID classId)
        {
            memoryStream.WriteObject((int)classId);
        }

        public static void WriteObject(this System.IO.Stream memoryStream, UiObjectIdentity objectIdentity)
        {
            memoryStream.WriteObject(objectIdentity.ToBytes());
        }

        public static void WriteObject(this System.IO.Stream memoryStream, UiObjectIdentityWithServerNO objectIdentityWithServerNO)
        {
            memoryStream.WriteObject(objectIdentityWithServerNO.ToBytes());
        }

        public static void WriteObject(this System.IO.Stream memorySteam, CarMonthCardPaymentInfoObject carMonthCardPaymentInfoObject)
        {
            memorySteam.WriteObject(carMonthCardPaymentInfoObject.MonthParkChargeID);
            memorySteam.WriteObject(carMonthCardPaymentInfoObject.Amount);
            memorySteam.WriteObject(carMonthCardPaymentInfoObject.Count);
        }

        #endregion

        #region Byte Array Extensions

        /// <summary>
        /// Copies arrayLength bytes starting at position and advances the cursor; Buffer.BlockCopy
        /// throws when the range runs past the buffer, and then position is left unchanged.
        /// </summary>
        public static byte[] ReadByteArray(this byte[] buffer, ref int position, int arrayLength)
        {
            byte[] result = new byte[arrayLength];
            Buffer.BlockCopy(buffer, position, result, 0, arrayLength);
            position += arrayLength;
            return result;
        }

        public static byte ReadByte(this byte[] buffer, ref int position)
        {
            return buffer[position++];
        }

        /// <summary>
        /// Eight bytes: the class ID as an Int32, then the ID.
        /// </summary>
        public static UiObjectIdentity ReadUiObjectIdentity(this byte[] buffer, ref int position)
        {
            UiClassID classId = buffer.ReadUiClassID(ref position);
            int id = buffer.ReadInt32(ref position);
            return new UiObjectIdentity(classId, id);
        }

        /// <summary>
        /// Reads a UiObjectIdentity and then a four-byte server number, 12 bytes in all.
        /// </summary>
        public static UiObjectIdentityWithServerNO ReadUiObjectIdentityWithServerNO(this byte[] buffer, ref int position)
        {
            UiObjectIdentity objectIdentity = buffer.ReadUiObjectIdentity(ref position);
            int serverNO = buffer.ReadInt32(ref position);
            return new UiObjectIdentityWithServerNO(objectIdentity, new UiServerNO(serverNO));
        }

        /// <summary>
        /// Reads the fields in declaration order: a four-byte length, then two strings in the
        /// count-prefixed form that ReadString expects.
        /// </summary>
        public static CaptureResult ReadCaptureResult(this byte[] buffer, ref int position)
        {
            return new CaptureResult()
            {
                FileLength = buffer.ReadUInt32(ref position),
                StrMD5 = buffer.ReadString(ref position),
                StrPath = buffer.ReadString(ref position)
            };
        }

        /// <summary>
        /// Expects a four-byte entry count, then key and value pairs one after another, each
        /// decoded by getValue for its type. A count of zero or below gives an empty dictionary,
        /// and a repeated key makes Dictionary.Add throw.
        /// </summary>
        public static Dictionary<T, T1> ReadDic<T, T1>(this byte[] buffer, ref int position)
        {
            int count = buffer.ReadInt32(ref position);
            Dictionary<T, T1> dic = new Dictionary<T, T1>();
            for (int i = 0; i < count; i++)
            {
                T key = default(T);
                T1 value = default(T1);
                key = (T)getValue(buffer, typeof(T), ref position);
                value = (T1)getValue(buffer, typeof(T1), ref position);
                dic.Add(key, value);
            }
            return dic;
        }

        /// <summary>
        /// Maps a runtime type to the reader for that type, so only the listed primitive types,
        /// string and DateTime can be dictionary keys or values.
        /// </summary>
        private static object getValue(byte[] buffer, Type type, ref int index)
        {
            if (type == typeof(int))
            {
                return buffer.ReadInt32(ref index);
            }
            if (type == typeof(short))
            {
                return buffer.ReadInt16(ref index);
            }
            if (type == typeof(double))
            {
                return buffer.ReadDouble(ref index);
            }
            if (type == typeof(string))
            {
                return buffer.ReadString(ref index);
            }
            if (type == typeof(float))
            {
                return buffer.ReadSingle(ref index);
            }
            if (type == typeof(long))
            {
                return buffer.ReadInt64(ref index);
            }
            if (type == typeof(uint))
            {
                return buffer.ReadUInt32(ref index);
            }
            if (type == typeof(ulong))
            {
                return buffer.ReadUInt64(ref index);
            }
            if (type == typeof(byte))
            {
                return buffer.ReadByte(ref index);
            }
            if (type == typeof(bool))
            {
                return buffer.ReadBoolean(ref index);
            }
            if (type == typeof(DateTime))
            {
                return buffer.ReadDateTime(ref index);
            }
            // Any other type stops decoding with a general Exception whose message ends with the
            // type name.
            throw new Exception("暂时不支持此类型转换:" + type.ToString());
        }

        /// <summary>
        /// Reads the 36-byte layout in the field order that WriteObject(CarAuthorize) writes.
        /// </summary>
        public static CarAuthorize ReadCarAuthorize(this byte[] buffer, ref int position)
        {
            return new CarAuthorize()
            {
                CarID = buffer.ReadInt32(ref position),
                UserType = buffer.ReadInt32(ref position),
                bHasFixCarPort = buffer.ReadBoolean(ref position),
                StartTime = DateTime.FromOADate(buffer.ReadDouble(ref position)),
                EndTime = DateTime.FromOADate(buffer.ReadDouble(ref position)),
                AuthorizeType = buffer.ReadInt32(ref position),
                SchemeTable = buffer.ReadInt32(ref position)
            };
        }

        public static CarGroupAuthorize ReadCarGroupAuthorize(this byte[] buffer, ref int position)
        {
            return new CarGroupAuthorize()
            {
                CarGroupId = buffer.ReadInt32(ref position),
                SchemeTable = buffer.ReadInt32(ref position)
            };
        }

        public static PersonInParkAuthorize ReadPersonInParkAuthorize(this byte[] buffer, ref int position)
        {
            return new PersonInParkAuthorize()
            {
                PersonID = buffer.ReadInt32(ref position),
                UserType = buffer.ReadInt32(ref position),
                bHasFixCarPort = buffer.ReadBoolean(ref position),
                StartTime = DateTime.FromOADate(buffer.ReadDouble(ref position)),
                EndTime = DateTime.FromOADate(buffer.ReadDouble(ref position)),
                AuthorizeType = buffer.ReadInt32(ref position),
                SchemeTable = buffer.ReadInt32(ref position)
            };
        }

        public static CardHolderGroupInParkAuthorize ReadCardHolderGroupAuthorize(this byte[] buffer, ref int position)
        {
            return new CardHolderGroupInParkAuthorize()
            {
                CardHolderGroupID = buffer.ReadInt32(ref position),
                SchemeTable = buffer.ReadInt32(ref position)
            };
        }

        /// <summary>
        /// Layout is two Int32 IDs, an OLE date, a four-byte count, then that many eight-byte owner
        /// values. A count of 0, or the -1 that ReadInt32 returns when fewer than four bytes
        /// remain, gives an empty owner list.
        /// </summary>
        public static CarInParkStruct ReadCarInParkStruct(this byte[] buffer, ref int position)
        {
            CarInParkStruct carInPark = new CarInParkStruct();
            carInPark.CarID = buffer.ReadInt32(ref position);
            carInPark.PersonID = buffer.ReadInt32(ref position);
            carInPark.DtTime = buffer.ReadDateTime(ref position);
            int ownerCount = buffer.ReadInt32(ref position);
            List<ulong> owners = new List<ulong>();
            for (int i = 0; i < ownerCount; i++)
            {
                ulong owner = buffer.ReadUInt64(ref position);
                owners.Add(owner);
            }
            carInPark.ListCarOwner = owners;
            return carInPark;
        }

        public static UiServerNO ReadUiServerNO(this byte[] buffer, ref int position)
        {
            int serverNO = -1;
            serverNO = buffer.ReadInt32(ref position);
            return new UiServerNO(serverNO);
        }

        /// <summary>
        /// Checks that position and readLength fit inside the buffer before pinning it, so the
        /// native reader gets a pointer and a length that stay within the array.
        /// </summary>
        public unsafe static UiNameObject ReadUiNameObject(this byte[] buffer, ref int position, int readLength)
        {
            UiNameObject nameObject = null;
            if (position < 0 || position > buffer.Length)
            {
                throw new ArgumentOutOfRangeException("position");
            }
            if (readLength < 0 || readLength > buffer.Length - position)
            {
                throw new ArgumentOutOfRangeException("readLength");
            }
            // The pointer is offset to the current position, and the cursor advances by readLength
            // whatever CreateObject consumed; if CreateObject throws, position stays where it was.
            fixed (byte* point = buffer)
            {
                nameObject = UiNameObject.CreateObject(new IntPtr(point + position), readLength, UiObjectSaveMode.All);
                position += readLength;
            }
            return nameObject;
        }

        /// <summary>
        /// Reads three four-byte fields in the order ClassID, ID, ServerNO.
        /// </summary>
        public static UiMJobjectKey ReadUiMJobjectKey(this byte[] buffer, ref int position)
        {
            return new UiMJobjectKey()
            {
                ClassID = buffer.ReadInt32(ref position),
                ID = buffer.ReadInt32(ref position),
                ServerNO = buffer.ReadInt32(ref position)
            };
        }

        /// <summary>
        /// Unlike ReadInt32 and ReadDateTime, this reader and the other plain numeric readers have
        /// no length check, so BitConverter throws when too few bytes remain.
        /// </summary>
        public static float ReadSingle(this byte[] buffer, ref int position)
        {
            float value = BitConverter.ToSingle(buffer, position);
            position += 4;
            return value;
        }

        public static double ReadDouble(this byte[] buffer, ref int position)
        {
            double value = BitConverter.ToDouble(buffer, position);
            position += 8;
            return value;
        }

        public static short ReadInt16(this byte[] buffer, ref int position)
        {
            short value = BitConverter.ToInt16(buffer, position);
            position += 2;
            return value;
        }

        /// <summary>
        /// Decodes one scalar whose width depends on the variant type code. Types not listed fall
        /// through with a null result and leave position unchanged.
        /// </summary>
        public static object ReadVar(this byte[] bodyBytes, VARENUM varenum, ref int position)
        {
            object value = null;
            switch (varenum)
            {
                case VARENUM.VT_I2:
                    value = bodyBytes.ReadInt16(ref position);
                    break;
                case VARENUM.VT_I4:
                    value = bodyBytes.ReadInt32(ref position);
                    break;
                case VARENUM.VT_R4:
                    value = bodyBytes.ReadSingle(ref position);
                    break;
                case VARENUM.VT_R8:
                    value = bodyBytes.ReadDouble(ref position);
                    break;
                case VARENUM.VT_DATE:
                    value = bodyBytes.ReadDateTime(ref position);
                    break;
                case VARENUM.VT_BSTR:
                    value = bodyBytes.ReadString(ref position);
                    break;
                // The boolean is two bytes here, unlike ReadBoolean's four; any non-zero value
                // reads as true.
                case VARENUM.VT_BOOL:
                    short boolValue = bodyBytes.ReadInt16(ref position);
                    value = boolValue != 0;
                    break;
                case VARENUM.VT_DECIMAL:
                    value = bodyBytes.ReadDecimal(ref position);
                    break;
                case VARENUM.VT_I8:
                    value = bodyBytes.ReadInt64(ref position);
                    break;
                case VARENUM.VT_UI8:
                    value = bodyBytes.ReadUInt64(ref position);
                    break;
                case VARENUM.VT_INT:
                    value = bodyBytes.ReadInt32(ref position);
                    break;
                case VARENUM.VT_UINT:
                    value = bodyBytes.ReadInt32(ref position);
                    break;
            }
            return value;
        }

        /// <summary>
        /// Runs the scalar read first; when the VT_ARRAY flag is set, the next dataLength bytes are
        /// taken raw and replace whatever the scalar read gave.
        /// </summary>
        public static object ReadVar(this byte[] bodyBytes, VARENUM varenum, int dataLength, ref int position)
        {
            object value = bodyBytes.ReadVar(varenum, ref position);
            if ((varenum & VARENUM.VT_ARRAY) != 0)
            {
                byte[] arrayValue = bodyBytes.ReadByteArray(ref position, dataLength);
                value = arrayValue;
            }
            return value;
        }

        /// <summary>
        /// Returns -1 and leaves position where it was when fewer than four bytes remain, so a
        /// caller at the end of a buffer sees -1 rather than an exception.
        /// </summary>
        public static int ReadInt32(this byte[] buffer, ref int position)
        {
            int value = -1;
            if (buffer.Length - position >= 4)
            {
                value = BitConverter.ToInt32(buffer, position);
                position += 4;
            }
            return value;
        }

        public static uint ReadUInt32(this byte[] buffer, ref int position)
        {
            uint value = BitConverter.ToUInt32(buffer, position);
            position += 4;
            return value;
        }

        public static ulong ReadUInt64(this byte[] buffer, ref int position)
        {
            ulong value = BitConverter.ToUInt64(buffer, position);
            position += 8;
            return value;
        }

        public static long ReadInt64(this byte[] buffer, ref int position)
        {
            long value = BitConverter.ToInt64(buffer, position);
            position += 8;
            return value;
        }

        /// <summary>
        /// Reads the 16-byte form from WriteObject(decimal): skips two bytes, then reads scale,
        /// sign, hi, lo and mid. The words are passed to the decimal constructor in its (lo, mid,
        /// hi) order.
        /// </summary>
        public static decimal ReadDecimal(this byte[] buffer, ref int position)
        {
            position += 2;
            byte scale = buffer[position];
            position += 1;
            byte sign = buffer[position];
            position += 1;
            bool isNegative = sign != 0;
            int hi = buffer.ReadInt32(ref position);
            int lo = buffer.ReadInt32(ref position);
            int mid = buffer.ReadInt32(ref position);
            return new decimal(lo, mid, hi, isNegative, scale);
        }

        /// <summary>
        /// Returns DateTime.MinValue without advancing when fewer than eight bytes remain.
        /// </summary>
        public static DateTime ReadDateTime(this byte[] buffer, ref int position)
        {
            DateTime value = DateTime.MinValue;
            if (buffer.Length - position >= 8)
            {
                value = DateTime.FromOADate(buffer.ReadDouble(ref position));
            }
            return value;
        }

        /// <summary>
        /// FromOADate gives an Unspecified kind, which ToLocalTime treats as UTC, so a value
        /// written by WriteUtcDateTime comes back in local time.
        /// </summary>
        public static DateTime ReadUtcDateTime(this byte[] buffer, ref int position)
        {
            DateTime value = buffer.ReadDateTime(ref position);
            value = value.ToLocalTime();
            return value;
        }

        /// <summary>
        /// Only the first byte is tested, but the cursor skips four bytes to match the padded form
        /// that WriteObject(bool) writes.
        /// </summary>
        public static bool ReadBoolean(this byte[] buffer, ref int position)
        {
            bool value = BitConverter.ToBoolean(buffer, position);
            position += 4;
            return value;
        }

        public static UiClassID ReadUiClassID(this byte[] buffer, ref int position)
        {
            return (UiClassID)buffer.ReadInt32(ref position);
        }

        /// <summary>
        /// The count includes the terminator, so the text takes charCount*2-2 bytes and the cursor
        /// moves charCount*2. For example, "AB" is stored as 03 00 00 00 41 00 42 00 00 00: four
        /// bytes of text are decoded and the cursor moves six. A count of zero or below gives ""
        /// and moves only past the count.
        /// </summary>
        public static string ReadString(this byte[] buffer, ref int position)
        {
            int charCount = buffer.ReadInt32(ref position);
            string value = "";
            if (charCount > 0)
            {
                value = s_encoding.GetString(buffer, position, charCount * 2 - 2);
                position += charCount * 2;
            }
            return value;
        }

        /// <summary>
        /// Has no length prefix: it scans two bytes at a time for an aligned 00 00 pair, decodes
        /// the bytes before it and moves past the terminator. If no terminator is found, it returns
        /// "" and position does not move.
        /// </summary>
        public static string ReadStringV2(this byte[] buffer, ref int position)
        {
            string value = "";
            for (int i = 0; i < buffer.Length - position; i += 2)
            {
                if (buffer[i + position] == 0 && buffer[i + position + 1] == 0)
                {
                    value = s_encoding.GetString(buffer, position, i);
                    i += 2;
                    position = i + position;
                    break;
                }
            }
            return value;
        }

        #endregion

        #region Conversion Helpers

        /// <summary>
        /// Null and empty strings both become "", so they are written as a count of 1 followed by
        /// just the terminator (01 00 00 00 00 00).
        /// </summary>
        public static byte[] GetBytesV3(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                str = "";
            }
            byte[] strBytes = s_encoding.GetBytes(str);
            // str.Length counts UTF-16 code units, which equals strBytes.Length / 2 under this
            // encoding; the +1 covers the terminator written below.
            byte[] lengthBytes = BitConverter.GetBytes(str.Length + 1);
            MemoryStream stream = new MemoryStream(strBytes.Length + 4 + 2);
            stream.Write(lengthBytes);
            stream.Write(strBytes);
            stream.WriteByte(0);
            stream.WriteByte(0);
            return stream.ToArray();
        }

        /// <summary>
        /// With LowOrder true, these GetBytes overloads return BitConverter's bytes unchanged.
        /// </summary>
        public static byte[] GetBytes(int n)
        {
            byte[] bytes = BitConverter.GetBytes(n);
            if (!LowOrder)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }

        public static byte[] GetBytes(uint n)
        {
            byte[] bytes = BitConverter.GetBytes(n);
            if (!LowOrder)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }

        public static byte[] GetBytes(short n)
        {
            byte[] bytes = BitConverter.GetBytes(n);
            if (!LowOrder)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }

        public static byte[] GetBytes(ushort n)
        {
            byte[] bytes = BitConverter.GetBytes(n);
            if (!LowOrder)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }

        /// <summary>
        /// Unlike GetBytesV3, this has no length prefix or terminator, and a null string is not
        /// replaced with "".
        /// </summary>
        public static byte[] GetBytes(string str)
        {
            return s_encoding.GetBytes(str);
        }

        /// <summary>
        /// Uses Encoding.Default rather than UTF-16, so the byte form depends on the runtime's
        /// default encoding; a four-byte zero follows the text.
        /// </summary>
        public static byte[] GetStringDevicePointBytes(string str)
        {
            MemoryStream stream = new MemoryStream();
            byte[] strBytes = Encoding.Default.GetBytes(str);
            stream.Write(strBytes);
            ((Stream)stream).WriteObject(0);
            return stream.ToArray();
        }

        public static string ToString(byte[] buffer, int index, int length)
        {
            return ToString(buffer, index, length, false);
        }

        /// <summary>
        /// With checkZero, length is cut back to the first aligned 00 00 pair inside the range;
        /// without it, all length bytes are decoded, including any zeros.
        /// </summary>
        public static string ToString(byte[] buffer, int index, int length, bool checkZero)
        {
            if (checkZero)
            {
                for (int i = index; i + 1 < index + length; i += 2)
                {
                    if (buffer[i] == 0 && buffer[i + 1] == 0)
                    {
                        length = i - index;
                        break;
                    }
                }
            }
            return s_encoding.GetString(buffer, index, length);
        }

        /// <summary>
        /// Position is passed by value here, so the caller does not see how far the read moved.
        /// </summary>
        public static string ToString(byte[] buffer, int index)
        {
            return ToString(buffer, ref index);
        }

        /// <summary>
        /// Decodes up to the next terminator and moves the cursor past it.
        /// </summary>
        public static string ToString(byte[] buffer, ref int position)
        {
            int length = GetLengthForStringEnd(buffer, position);
            try
            {
                return s_encoding.GetString(buffer, position, length);
            }
            finally
            {
                // The cursor moves past the text and two more bytes even when no terminator was
                // found; being in finally, it also moves when GetString throws.
                position += length + 2;
            }
        }

        /// <summary>
        /// Scans from position in two-byte steps for an aligned 00 00 pair and returns the number
        /// of bytes before it. When there is no pair, it returns all remaining bytes.
        /// </summary>
        public static int GetLengthForStringEnd(byte[] buffer, int position)
        {
            int length = buffer.Length - position;
            for (int i = position; i + 1 < buffer.Length; i += 2)
            {
                if (buffer[i] == 0 && buffer[i + 1] == 0)
                {
                    length = i - position;
                    break;
                }
            }
            return length;
        }

        /// <summary>
        /// With LowOrder true, these ToXxx methods are plain BitConverter reads at index.
        /// </summary>
        public static int ToInt32(byte[] buffer, int index)
        {
            if (!LowOrder)
            {
                byte[] bytes = new byte[4];
                Array.Copy(buffer, index, bytes, 0, bytes.Length);
                Array.Reverse(bytes);
                return BitConverter.ToInt32(bytes, 0);
            }
            return BitConverter.ToInt32(buffer, index);
        }

        public static uint ToUInt32(byte[] buffer, int index)
        {
            if (!LowOrder)
            {
                byte[] bytes = new byte[4];
                Array.Copy(buffer, index, bytes, 0, bytes.Length);
                Array.Reverse(bytes);
                return BitConverter.ToUInt32(bytes, 0);
            }
            return BitConverter.ToUInt32(buffer, index);
        }

        public static short ToInt16(byte[] buffer, int index)
        {
            if (!LowOrder)
            {
                byte[] bytes = new byte[2];
                Array.Copy(buffer, index, bytes, 0, bytes.Length);
                Array.Reverse(bytes);
                return BitConverter.ToInt16(bytes, 0);
            }
            return BitConverter.ToInt16(buffer, index);
        }

        public static ushort ToUInt16(byte[] buffer, int index)
        {
            if (!LowOrder)
            {
                byte[] bytes = new byte[2];
                Array.Copy(buffer, index, bytes, 0, bytes.Length);
                Array.Reverse(bytes);
                return BitConverter.ToUInt16(bytes, 0);
            }
            return BitConverter.ToUInt16(buffer, index);
        }

        public static long ToInt64(byte[] buffer, int index)
        {
            if (!LowOrder)
            {
                byte[] bytes = new byte[8];
                Array.Copy(buffer, index, bytes, 0, bytes.Length);
                Array.Reverse(bytes);
                return BitConverter.ToInt64(bytes, 0);
            }
            return BitConverter.ToInt64(buffer, index);
        }

        public static ulong ToUInt64(byte[] buffer, int index)
        {
            if (!LowOrder)
            {
                byte[] bytes = new byte[8];
                Array.Copy(buffer, index, bytes, 0, bytes.Length);
                Array.Reverse(bytes);
                return BitConverter.ToUInt64(bytes, 0);
            }
            return BitConverter.ToUInt64(buffer, index);
        }

        /// <summary>
        /// The double form is an eight-byte OLE Automation date.
        /// </summary>
        public static byte[] GetBytesFromDateTime(DateTime dt, bool useDouble)
        {
            if (useDouble)
            {
                double oaDate = dt.ToOADate();
                return BitConverter.GetBytes(oaDate);
            }
            // The compact form is also eight bytes: year as Int16 in bytes 0–1, then month, day,
            // hour, minute and second, one byte each, and byte 7 left zero. Sub-second parts are
            // dropped.
            byte[] bytes = new byte[8];
            byte[] yearBytes = BitConverter.GetBytes((short)dt.Year);
            yearBytes.CopyTo(bytes, 0);
            bytes[2] = (byte)dt.Month;
            bytes[3] = (byte)dt.Day;
            bytes[4] = (byte)dt.Hour;
            bytes[5] = (byte)dt.Minute;
            bytes[6] = (byte)dt.Second;
            return bytes;
        }

        public static DateTime ToDateTime(byte[] buffer, int index)
        {
            return ToDateTime(buffer, index, false);
        }

        /// <summary>
        /// Reads either form from GetBytesFromDateTime, with the compact form as the default.
        /// </summary>
        public static DateTime ToDateTime(byte[] buffer, int index, bool useDouble)
        {
            try
            {
                if (!useDouble)
                {
                    short year = ToInt16(buffer, index);
                    int month = buffer[index + 2];
                    int day = buffer[index + 2 + 1];
                    int hour = buffer[index + 2 + 1 + 1];
                    int minute = buffer[index + 2 + 1 + 1 + 1];
                    int second = buffer[index + 2 + 1 + 1 + 1 + 1];
                    return new DateTime(year, month, day, hour, minute, second);
                }
                double oaDate = BitConverter.ToDouble(buffer, index);
                return DateTime.FromOADate(oaDate);
            }
            catch
            {
                // Field values that DateTime rejects, or an index too close to the end of the
                // buffer, give default(DateTime) instead of throwing.
                return default(DateTime);
            }
        }

        /// <summary>
        /// Returns 0 only when MajorCmdID is 0 and 4 for any other value.
        /// </summary>
        public static int GetBodyExtraLength(MessageHead head)
        {
            if (head.MajorCmdID == 0)
            {
                return 0;
            }
            return 4;
        }

        /// <summary>
        /// Renders the bytes as C# array text, for example {1, 2} becomes "new byte[]{1,2}"; the
        /// doubled braces are format escapes.
        /// </summary>
        public static string GetBytesNew(byte[] bytes)
        {
            return string.Format("new byte[]{{{0}}}", string.Join(",", bytes.Select(b => b.ToString()).ToArray()));
        }

        public static void Write(this System.IO.Stream stream, byte[] buffer)
        {
            stream.Write(buffer, 0, buffer.Length);
        }

        public static string GetOverturnAddress(int value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            string address = "";
            for (int i = 0; i < bytes.Length; i++)
            {
                address = address + (int)bytes[i] + ".";
            }
            return address.Remove(address.Length - 1);
        }

        /// <summary>
        /// Goes through GetBytes and ToInt32, which both use BitConverter's order while LowOrder is
        /// true, so the input value comes back unchanged.
        /// </summary>
        public static int GetOverturnValue(int value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            return ToInt32(bytes, 0);
        }

        /// <summary>
        /// Adds every byte of every buffer into an unsigned total that wraps on overflow. For
        /// example, {1, 2} and {255} give 258.
        /// </summary>
        public static uint CalcCheckCode(params byte[][] buffers)
        {
            uint checkCode = 0u;
            foreach (byte[] buffer in buffers)
            {
                foreach (byte b in buffer)
                {
                    checkCode += b;
                }
            }
            return checkCode;
        }

        /// <summary>
        /// Sums size bytes from the absolute offset, then sets Position back to where it was, so
        /// callers may checksum a region while still writing the stream.
        /// </summary>
        public static uint CalcCheckCode(System.IO.Stream stream, int offset, int size)
        {
            int checkCode = 0;
            long oldPosition = stream.Position;
            stream.Position = offset;
            for (int i = 0; i < size; i++)
            {
                checkCode += stream.ReadByte();
            }
            stream.Position = oldPosition;
            return (uint)checkCode;
        }

        /// <summary>
        /// Gives uppercase hex with no separators, for example {0x0A, 0xFF} becomes "0AFF"; null
        /// gives "".
        /// </summary>
        public static string ConvertMachineCodeToString(this byte[] machineCode)
        {
            string result = "";
            if (machineCode != null)
            {
                result = BitConverter.ToString(machineCode).Replace("-", "");
            }
            return result;
        }

        /// <summary>
        /// Formats each byte as two hex digits joined by colons, in groups of eight; the builder is
        /// cleared at the start of every group.
        /// </summary>
        public static void PrintByteArray(this byte[] byteArray, int bytesInEachRow = 8)
        {
            if (byteArray != null)
            {
                StringBuilder builder = new StringBuilder(2 * bytesInEachRow + bytesInEachRow - 1);
                int index = 0;
                while (index < byteArray.Length)
                {
                    // The parameter is reused as the exclusive end index of the current group,
                    // which is always eight bytes past index whatever value was passed in.
                    bytesInEachRow = index + 8;
                    builder.Clear();
                    for (int i = index; i < bytesInEachRow && i < byteArray.Length; i++)
                    {
                        builder.Append(string.Format("{0:X}", byteArray[i]).PadLeft(2, '0'));
                        if (i < bytesInEachRow - 1 && i < byteArray.Length - 1)
                        {
                            builder.Append(":");
                        }
                        index++;
                    }
                }
            }
        }

        #endregion
    }
}
