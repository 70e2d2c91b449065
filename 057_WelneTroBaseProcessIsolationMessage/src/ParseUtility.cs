/*
 * Reads and writes body fields. Each read advances the ref index past its field, so calls chain in
 * field order.
 */
using System;
using System.IO;
using System.Text;

namespace WelneTro.BaseProcessIsolationMessage
{
    /// <summary>
    /// 消息体读写: 整数4字节小端, 布尔4字节, 字符串 = Int32字符数(含结束符) + UTF-16LE + 两个0字节(null 写字符数0)
    /// </summary>
    public static class ParseUtility
    {
        public static int ReadInt32(byte[] buffer, ref int index)
        {
            int value = BitConverter.ToInt32(buffer, index);
            index += 4;
            return value;
        }

        public static bool ReadBoolean(byte[] buffer, ref int index)
        {
            // Only the first byte decides the value, but all 4 bytes are consumed to match
            // WriteObject(bool).
            bool value = buffer[index] != 0;
            index += 4;
            return value;
        }

        public static string ReadString(byte[] buffer, ref int index)
        {
            int count = ReadInt32(buffer, ref index);
            // A count of zero or less gives null, which is how WriteObject writes a null string.
            if (count <= 0)
            {
                return null;
            }
            // A count that needs more bytes than remain throws before any decoding.
            if (count > (buffer.Length - index) / 2)
            {
                throw new ArgumentOutOfRangeException("index", "字符串长度超出消息体");
            }
            // Decodes count - 1 characters and skips the terminator: "ab" has count 3, decodes 4
            // bytes and advances 6.
            string value = Encoding.Unicode.GetString(buffer, index, (count - 1) * 2);
            index += count * 2;
            return value;
        }

        public static void WriteObject(Stream stream, int value)
        {
            stream.Write(BitConverter.GetBytes(value), 0, 4);
        }

        public static void WriteObject(Stream stream, bool value)
        {
            WriteObject(stream, value ? 1 : 0);
        }

        public static void WriteObject(Stream stream, string value)
        {
            if (value == null)
            {
                WriteObject(stream, 0);
                return;
            }
            // Length + 1 includes the terminator. An empty string writes count 1 and two zero
            // bytes, which reads back as empty rather than null.
            WriteObject(stream, value.Length + 1);
            byte[] bytes = Encoding.Unicode.GetBytes(value);
            stream.Write(bytes, 0, bytes.Length);
            stream.Write(new byte[2], 0, 2);
        }
    }
}
