/*
 * Decodes the fixed-layout body of command 192514 (0x0002F002) into a flat list of values in
 * MessageData. Every read starts at a multiple of 4 bytes, tracked by a word counter. The fields
 * are a formatted 8-byte address string, an int, a dotted IP string, a UiClassID, and five ints
 * mixed with one UTF-16 and two ASCII 40-byte text fields. An optional length-prefixed byte block
 * comes last. The body needs at least 160 bytes before that block, and shorter input makes
 * BitConverter or Array.Copy throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Runtime.Serialization.Formatters.Binary;
using WelneTro.UiMessage;
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiObject;

namespace WelneTro.UiMessageSerializer0002_0003
{
    public class MessageBagSerializer0x0002F002 : Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 192514 }; }
        }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag Bag = new UiMessageBag(head);
            Bag.MessageData = new List<object>();

                // index counts 4-byte words, so each field's byte offset is headIndex * index.
                // After the 8-byte address index is 2, which gives offset 8.
                int index = 0;
                int headIndex = 4;//int 地址
                int fillLen = 40;//字符串
                byte[] mac = new byte[8];//mac
                Array.Copy(bodyBytes, 0, mac, 0, mac.Length);//拷贝长度，正常字节流为按字节
                index += (8 / 4);
                // The 8 bytes are reversed before formatting, so the text starts from the last
                // byte of the field in the body.
                mac = mac.Reverse().ToArray();
                int i = 0;
                // The first two groups are 16-bit values read from reversed bytes 0-1 and 2-3. The
                // last four groups are single bytes 4 to 7. Each group is upper-case hex padded to
                // at least two digits, and the groups are joined with dots.
                string rs = System.Convert.ToString(BitConverter.ToInt16(mac, i), 16);
                rs = rs.PadLeft(2, '0').ToUpper();//16进制，零补全
                string mac_str = rs + ".";
                i += 2;//index
                rs = System.Convert.ToString(BitConverter.ToInt16(mac, i), 16);
                rs = rs.PadLeft(2, '0').ToUpper();
                mac_str = mac_str + rs + ".";
                i += 2;
                rs = System.Convert.ToString(mac[i], 16);
                rs = rs.PadLeft(2, '0').ToUpper();
                mac_str = mac_str + rs + ".";
                i += 1;
                rs = System.Convert.ToString(mac[i], 16);
                rs = rs.PadLeft(2, '0').ToUpper();
                mac_str = mac_str + rs + ".";
                i += 1;
                rs = System.Convert.ToString(mac[i], 16);
                rs = rs.PadLeft(2, '0').ToUpper();
                mac_str = mac_str + rs + ".";
                i += 1;
                rs = System.Convert.ToString(mac[i], 16);
                rs = rs.PadLeft(2, '0').ToUpper();
                mac_str = mac_str + rs;
                Bag.MessageData.Add(mac_str);


                // Offset 8: the int that follows the address field.
                Bag.MessageData.Add(BitConverter.ToInt32(bodyBytes, headIndex * index));
                index++;
                string ip = "";
                byte[] ipByte = new byte[4];
                Array.Copy(bodyBytes, headIndex * index, ipByte, 0, ipByte.Length);
                ipByte = ipByte.Reverse().ToArray();
                ip = ip + System.Convert.ToString(ipByte[0], 10) + ".";
                ip = ip + System.Convert.ToString(ipByte[1], 10) + ".";
                ip = ip + System.Convert.ToString(ipByte[2], 10) + ".";
                ip = ip + System.Convert.ToString(ipByte[3], 10);

                Bag.MessageData.Add(ip);
                index++;
                // Offset 16: the raw int is cast to UiClassID without any range check.
                Bag.MessageData.Add((UiClassID)BitConverter.ToInt32(bodyBytes, headIndex * index));

                index++;
                // Offset 20.
                Bag.MessageData.Add(BitConverter.ToInt32(bodyBytes, headIndex * index));
                index++;

                // Offset 24.
                Bag.MessageData.Add(BitConverter.ToInt32(bodyBytes, headIndex * index));
                index++;
                // Offset 28: 40 bytes decoded as UTF-16, which is 20 characters, and any padding
                // characters stay in the string. index then moves from 7 to 17, which is offset
                // 68.
                Bag.MessageData.Add(System.Text.Encoding.Unicode.GetString(bodyBytes, index * headIndex, fillLen));
                index += fillLen / 4;
                // Offset 68: 40 ASCII bytes. index moves to 27, which is offset 108.
                Bag.MessageData.Add(System.Text.Encoding.ASCII.GetString(bodyBytes, index * headIndex, fillLen));
                index += fillLen / 4;

                // Offset 108.
                Bag.MessageData.Add(BitConverter.ToInt32(bodyBytes, index * headIndex));
                index++;

                // Offset 112: another 40 ASCII bytes. index moves to 38, which is offset 152.
                Bag.MessageData.Add(System.Text.Encoding.ASCII.GetString(bodyBytes, index * headIndex, fillLen));
                index += fillLen / 4;

                // Offset 152.
                Bag.MessageData.Add(BitConverter.ToInt32(bodyBytes, index * headIndex));
                index++;

                // Offset 156 holds the length of the trailing block, which starts at offset 160.
                int fillBytes = BitConverter.ToInt32(bodyBytes, index * headIndex);
                index++;
                // A zero or negative length adds nothing, leaving 11 items. A positive length
                // larger than the bytes after offset 160 throws before copying, so the copy never
                // reads past the body.
                if (fillBytes > 0)
                {
                    if (fillBytes > bodyBytes.Length - index * headIndex)
                    {
                        throw new ArgumentOutOfRangeException("fillBytes");
                    }
                    byte[] buffer = new byte[fillBytes];
                    Array.Copy(bodyBytes, index * headIndex, buffer, 0, fillBytes);
                    Bag.MessageData.Add(buffer);
                }
                return Bag;
        }

    }
}
