// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// DeviceDataParse, the byte conversions between device data (setting structs, Modbus registers) and values.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace VCom.Windows.Common
{
    public static class DeviceDataParse
    {
        static DeviceDataParse()
        {
            // Device strings are GB2312.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        static Encoding TextEncoding
        {
            get { return Encoding.GetEncoding("GB2312"); }
        }

        /// <summary>Bytes laid out as the marshalled struct.</summary>
        public static object BytesToStruct(byte[] bytes, Type structType)
        {
            int size = Marshal.SizeOf(structType);
            if (bytes == null)
            {
                return null;
            }
            byte[] data = bytes;
            if (bytes.Length < size)
            {
                data = new byte[size];
                Array.Copy(bytes, data, bytes.Length);
            }
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(data, 0, ptr, size);
                return Marshal.PtrToStructure(ptr, structType);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        public static byte[] StructToBytes(object structObj)
        {
            int size = Marshal.SizeOf(structObj);
            byte[] bytes = new byte[size];
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(structObj, ptr, false);
                Marshal.Copy(ptr, bytes, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return bytes;
        }

        /// <summary>
        /// Reads one value of <paramref name="type"/> from <paramref name="length"/> bytes at
        /// <paramref name="index"/> and moves the index past them. Numbers are little-endian when
        /// <paramref name="isLittleEndian"/> (device setting structs), else big-endian (Modbus
        /// registers); <paramref name="isReverse"/> reverses the bytes first. Numbers are multiplied
        /// by <paramref name="ratio"/> when it is not 1; a Bool is true when any of its (up to 4) bytes
        /// is set. Returns null when the data is too short.
        /// </summary>
        public static object BytesToObject(byte[] data, int length, ref int index, FieldType type, bool isReverse, double ratio, bool isLittleEndian = false)
        {
            if (data == null || length < 0 || index < 0 || index + length > data.Length)
            {
                return null;
            }
            byte[] one = new byte[length];
            Array.Copy(data, index, one, 0, length);
            index += length;
            if (isReverse)
            {
                Array.Reverse(one);
            }
            switch (type)
            {
                case FieldType.ByteBuffer:
                    return one;
                case FieldType.String:
                    return TextEncoding.GetString(one).TrimEnd('\0');
                case FieldType.IPAddress:
                    {
                        int i = 0;
                        return BytesToIPString(one, ref i);
                    }
            }
            int size = ValueSize(type, length);
            if (size > length || size == 0)
            {
                return null;
            }
            byte[] num = new byte[size];
            Array.Copy(one, 0, num, 0, size);
            // BitConverter reads the machine's order (little-endian).
            if (!isLittleEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(num);
            }
            object value;
            switch (type)
            {
                case FieldType.One: value = num[0]; break;
                case FieldType.Byte: value = size == 1 ? (object)num[0] : BitConverter.ToUInt16(num, 0); break;
                case FieldType.TwoChar: value = BitConverter.ToUInt16(num, 0); break;
                case FieldType.Unicode: value = BitConverter.ToUInt16(num, 0); break;
                case FieldType.TwoSignedChar: value = BitConverter.ToInt16(num, 0); break;
                case FieldType.AI_INT: value = BitConverter.ToInt16(num, 0); break;
                case FieldType.FourChar: value = BitConverter.ToUInt32(num, 0); break;
                case FieldType.FourSignedChar: value = BitConverter.ToInt32(num, 0); break;
                case FieldType.Quaternary: value = BitConverter.ToInt32(num, 0); break;
                case FieldType.EightChar: value = BitConverter.ToUInt64(num, 0); break;
                case FieldType.EightSignedChar: value = BitConverter.ToInt64(num, 0); break;
                case FieldType.Bool: return Array.Exists(num, b => b != 0);
                case FieldType.Float: value = BitConverter.ToSingle(num, 0); break;
                case FieldType.Double: value = BitConverter.ToDouble(num, 0); break;
                default: return null;
            }
            if (ratio != 1 && ratio != 0)
            {
                return Convert.ToDouble(value) * ratio;
            }
            return value;
        }

        /// <summary>
        /// Writes a value as <paramref name="type"/>: little-endian, reversed when
        /// <paramref name="isReverse"/>. Returns null when the value does not convert.
        /// </summary>
        public static byte[] ObjectToBytes(object value, FieldType type, bool isReverse)
        {
            return ObjectToBytes(value, type, isReverse, 0, 1, true);
        }

        /// <summary>
        /// Writes a value into <paramref name="length"/> bytes (0: the type's own size), big-endian as
        /// Modbus registers take it, after dividing it by <paramref name="ratio"/> when that is not 1.
        /// </summary>
        public static byte[] ObjectToBytes(object value, FieldType type, bool isReverse, int length, double ratio)
        {
            return ObjectToBytes(value, type, isReverse, length, ratio, false);
        }

        static byte[] ObjectToBytes(object value, FieldType type, bool isReverse, int length, double ratio, bool isLittleEndian)
        {
            if (value == null)
            {
                return null;
            }
            byte[] bytes;
            try
            {
                string text = value.ToString();
                switch (type)
                {
                    case FieldType.ByteBuffer:
                        bytes = value as byte[] ?? new byte[0];
                        return Fit(bytes, length, isReverse);
                    case FieldType.String:
                        bytes = TextEncoding.GetBytes(text);
                        return Fit(bytes, length, isReverse);
                    case FieldType.IPAddress:
                        bytes = IPStringToBytes(text);
                        if (bytes == null)
                        {
                            return null;
                        }
                        return Fit(bytes, length, isReverse);
                }
                double number;
                if (value is bool)
                {
                    number = (bool)value ? 1 : 0;
                }
                else
                {
                    bool b;
                    if (bool.TryParse(text, out b))
                    {
                        number = b ? 1 : 0;
                    }
                    else
                    {
                        number = Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                if (ratio != 1 && ratio != 0)
                {
                    number = number / ratio;
                }
                switch (type)
                {
                    case FieldType.One: bytes = new byte[] { (byte)(long)Math.Round(number) }; break;
                    case FieldType.Byte: bytes = length == 1 ? new byte[] { (byte)(long)Math.Round(number) } : BitConverter.GetBytes((ushort)(long)Math.Round(number)); break;
                    case FieldType.TwoChar:
                    case FieldType.Unicode: bytes = BitConverter.GetBytes((ushort)(long)Math.Round(number)); break;
                    case FieldType.TwoSignedChar:
                    case FieldType.AI_INT: bytes = BitConverter.GetBytes((short)(long)Math.Round(number)); break;
                    case FieldType.FourChar: bytes = BitConverter.GetBytes((uint)(long)Math.Round(number)); break;
                    case FieldType.FourSignedChar:
                    case FieldType.Quaternary:
                    case FieldType.Bool: bytes = BitConverter.GetBytes((int)(long)Math.Round(number)); break;
                    case FieldType.EightChar: bytes = BitConverter.GetBytes((ulong)Math.Round(number)); break;
                    case FieldType.EightSignedChar: bytes = BitConverter.GetBytes((long)Math.Round(number)); break;
                    case FieldType.Float: bytes = BitConverter.GetBytes((float)number); break;
                    case FieldType.Double: bytes = BitConverter.GetBytes(number); break;
                    default: return null;
                }
            }
            catch (FormatException)
            {
                return null;
            }
            catch (InvalidCastException)
            {
                return null;
            }
            catch (OverflowException)
            {
                return null;
            }
            if (!isLittleEndian && BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            if (isReverse)
            {
                Array.Reverse(bytes);
            }
            if (length > 0 && bytes.Length != length)
            {
                // Big-endian numbers keep their low bytes at the end.
                byte[] fitted = new byte[length];
                if (!isLittleEndian)
                {
                    int n = Math.Min(length, bytes.Length);
                    Array.Copy(bytes, bytes.Length - n, fitted, length - n, n);
                }
                else
                {
                    Array.Copy(bytes, fitted, Math.Min(length, bytes.Length));
                }
                bytes = fitted;
            }
            return bytes;
        }

        static byte[] Fit(byte[] bytes, int length, bool isReverse)
        {
            byte[] result = bytes;
            if (length > 0)
            {
                result = new byte[length];
                Array.Copy(bytes, result, Math.Min(length, bytes.Length));
            }
            else
            {
                result = (byte[])bytes.Clone();
            }
            if (isReverse)
            {
                Array.Reverse(result);
            }
            return result;
        }

        static int ValueSize(FieldType type, int length)
        {
            switch (type)
            {
                case FieldType.One: return 1;
                case FieldType.Byte: return length >= 2 ? 2 : 1;
                case FieldType.TwoChar:
                case FieldType.TwoSignedChar:
                case FieldType.Unicode:
                case FieldType.AI_INT: return 2;
                case FieldType.FourChar:
                case FieldType.FourSignedChar:
                case FieldType.Quaternary:
                case FieldType.Float: return 4;
                case FieldType.Bool: return Math.Min(length, 4);
                case FieldType.EightChar:
                case FieldType.EightSignedChar:
                case FieldType.Double: return 8;
            }
            return 0;
        }

        /// <summary>Four bytes at <paramref name="index"/> as dotted text; the index moves past them.</summary>
        public static string BytesToIPString(byte[] data, ref int index)
        {
            if (data == null || index < 0 || index + 4 > data.Length)
            {
                return string.Empty;
            }
            string ip = string.Format("{0}.{1}.{2}.{3}", data[index], data[index + 1], data[index + 2], data[index + 3]);
            index += 4;
            return ip;
        }

        /// <summary>Dotted text as four bytes in order; null when it is not an IPv4 address.</summary>
        public static byte[] IPStringToBytes(string ip)
        {
            if (string.IsNullOrEmpty(ip))
            {
                return new byte[4];
            }
            string[] parts = ip.Trim().Split('.');
            if (parts.Length != 4)
            {
                return null;
            }
            byte[] bytes = new byte[4];
            for (int i = 0; i < 4; i++)
            {
                if (!byte.TryParse(parts[i], out bytes[i]))
                {
                    return null;
                }
            }
            return bytes;
        }

        /// <summary>
        /// Dotted text as a number: the first part in the lowest byte when
        /// <paramref name="isNetworkOrder"/> (the bytes in order in memory), else in the highest.
        /// 0 when the text is not an address.
        /// </summary>
        public static int IPStringToInt(string ip, bool isNetworkOrder)
        {
            byte[] bytes = IPStringToBytes(ip);
            if (bytes == null)
            {
                return 0;
            }
            if (!isNetworkOrder)
            {
                Array.Reverse(bytes);
            }
            return BitConverter.ToInt32(bytes, 0);
        }

        /// <summary>An address kept with its first part in the lowest byte (as the SDK's dwIP).</summary>
        public static string UIntToIPString(uint ip)
        {
            byte[] bytes = BitConverter.GetBytes(ip);
            int i = 0;
            return BytesToIPString(bytes, ref i);
        }

        /// <summary>Six bytes as "XX-XX-XX-XX-XX-XX" (from the first byte on).</summary>
        public static string BytesToMACString(byte[] data)
        {
            if (data == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < 6 && i < data.Length; i++)
            {
                if (i > 0)
                {
                    sb.Append('-');
                }
                sb.Append(data[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// "XX-XX-XX-XX-XX-XX" as the number whose bytes (BitConverter.GetBytes) are the MAC's in
        /// order; false when the text is not six hexadecimal bytes.
        /// </summary>
        public static bool MACStringToInt64(string mac, out long value)
        {
            value = 0;
            string[] parts = (mac ?? "").Trim().Split('-');
            byte[] bytes = new byte[8];
            if (parts.Length != 6)
            {
                return false;
            }
            for (int i = 0; i < 6; i++)
            {
                if (parts[i].Length != 2 || !byte.TryParse(parts[i], System.Globalization.NumberStyles.HexNumber, null, out bytes[i]))
                {
                    return false;
                }
            }
            value = BitConverter.ToInt64(bytes, 0);
            return true;
        }

        /// <summary>A version word as "major.minor" (high byte, low byte).</summary>
        public static string UShortToVersionString(ushort version)
        {
            return string.Format("{0}.{1}", version >> 8, version & 0xFF);
        }

        /// <summary>The file's bytes; null when it can't be read.</summary>
        public static byte[] GetImageBytes(string fileName)
        {
            try
            {
                if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                {
                    return null;
                }
                return File.ReadAllBytes(fileName);
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }
    }
}
