/*
 * Static readers and Stream writers for message fields; readers advance offSet past what they
 * consume so calls chain over one buffer. Numbers use BitConverter's machine byte order.
 */
using System;
using System.IO;
using System.Text;

namespace WelneTro.Communication
{
    /// <summary>
    /// 消息读写: 数值小端, 字符串 = Int32字符数(含结束符) + UTF-16LE + 两个0字节(null 写字符数0)
    /// </summary>
    public static class BaseParseUtility
    {
        public static int ReadInt32(byte[] buffer, ref int offSet)
        {
            int value = BitConverter.ToInt32(buffer, offSet);
            offSet += 4;
            return value;
        }

        public static float ReadSingle(byte[] buffer, ref int offSet)
        {
            float value = BitConverter.ToSingle(buffer, offSet);
            offSet += 4;
            return value;
        }

        public static string ReadString(byte[] buffer, ref int offSet)
        {
            int count = ReadInt32(buffer, ref offSet);
            // A count of 0, which is how null is written, or a negative count reads as null; an
            // empty string has count 1 and reads back as "".
            if (count <= 0)
            {
                return null;
            }
            // Example: "AB" is written as count 3, four text bytes and two zero bytes; reading
            // count 3 with 6 bytes left passes this check, decodes 4 bytes and moves offSet by 6.
            if (count > (buffer.Length - offSet) / 2)
            {
                throw new ArgumentOutOfRangeException("offSet", "字符串长度超出数据");
            }
            string value = Encoding.Unicode.GetString(buffer, offSet, (count - 1) * 2);
            offSet += count * 2;
            return value;
        }

        public static void WriteObject(this Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }

        public static void WriteObject(this Stream stream, int value)
        {
            stream.WriteObject(BitConverter.GetBytes(value));
        }

        public static void WriteObject(this Stream stream, float value)
        {
            stream.WriteObject(BitConverter.GetBytes(value));
        }

        public static void WriteObject(this Stream stream, string value)
        {
            if (value == null)
            {
                stream.WriteObject(0);
                return;
            }
            // value.Length counts UTF-16 code units, matching the two bytes per unit that
            // Encoding.Unicode writes.
            stream.WriteObject(value.Length + 1);
            stream.WriteObject(Encoding.Unicode.GetBytes(value));
            stream.WriteObject(new byte[2]);
        }
    }
}
