/*
 * Reads and writes the body of command 192515 (0x0002F003). The body starts with four header ints,
 * and the fourth is a flag that decides whether a directory name is present. Length-prefixed
 * device address and point name byte arrays follow, then two DateTime values. ParseBody stores
 * each length next to its bytes in MessageData, and ToBytes walks the same item indexes to write
 * them back in the same order. With flag 1 or 2 the bag holds 12 items; with any other flag it
 * holds 10, and every later index shifts down by two.
 */
using System;
using System.Collections.Generic;

using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using WelneTro.UiMessage;
using WelneTro.UiMessageCommonStruct;

namespace WelneTro.UiMessageSerializer0002_0003
{
    /// <summary>
    /// 界面上传历史点查询的三个文件信息
    /// 发送方:服务器
    /// 接收方:窗口站
    /// 历史查询当前文件信息（=0x0002f003） & 历史查询级联文件信息
    /// </summary>
    class MessageBagSerializer0x0002F003 : Serializer
    {
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            /* 
            客户端界面提交历史数据点查询（=0x0002000F）
            -界面GUID:4
            -端口(可选):4
            -设备地址://从客户端提出的设备地址中找到第一个有驱动在运行的地址，后面的使用同一驱动
                [
                    -设备地址类型:4
                    -设备地址数据ASCII:
                ]
            -是否需要级联搜索:4
                [
                -二级目录名称长度:4
                -二级目录名称:
                -搜索二级目录名称级联文件名的级联符:
                -三级目录名长度:4
                -三级目录名:
                -搜索三级目录名称级联文件名的级联符:
                ]
            -查询的类型(即查询的参数名、值，是状态，或某类文本信息等):4
            -从那个时刻的开始:8
            -到那个时刻为止:8
            -过滤重复点的标志:
                [
                -是否进行重复数据过滤:4
                -当前值允许变化过滤门限:
                ]
            -删除时间范围以外的数据的标志：4
            -是否对数据下采样：4
            -(采样是平均模式，取最大值模式，取最小值还是取瞬时值模式：4)
            -期望的采样点数指标（期望为多少):4
            -期望的时间切片:8

             */
            UiMessageBag Bag = new UiMessageBag(head);

            // offset is advanced by every ParseUtility read, so the reads below must stay in wire
            // order.
            int offset = 0;
            Bag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref offset));     // 视图GUID
            Bag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref offset));     // 端口
            Bag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref offset));     // 设备地址类型

            // The flag is kept as item 3 and in a local, because it decides whether items 4 and 5
            // are a directory name.
            int needCasSearch = ParseUtility.ReadInt32(bodyBytes, ref offset); // 是否需要进行级联查询
            Bag.MessageData.Add(needCasSearch);

            int dirNameBytesLen = 0;
            // Flags 1 and 2 read the same shape, a length followed by that many bytes, and store
            // it the same way.
            if (needCasSearch == 1)
            {
                // 二级目录名长度
                dirNameBytesLen = ParseUtility.ReadInt32(bodyBytes, ref offset);
                Bag.MessageData.Add(dirNameBytesLen);
                // 二级目录名
                Bag.MessageData.Add(ParseUtility.ReadByteArray(bodyBytes, ref offset, dirNameBytesLen));

            }
            else if (needCasSearch == 2)
            {
                // 三级目录名长度
                dirNameBytesLen = ParseUtility.ReadInt32(bodyBytes, ref offset);
                Bag.MessageData.Add(dirNameBytesLen);
                // 三级目录名
                Bag.MessageData.Add(ParseUtility.ReadByteArray(bodyBytes, ref offset, dirNameBytesLen));

            }
            else
            {
                // 对于HDA设备没有目录名字
            }

            // 设备地址数据
            int deviceAddressBytesLen = ParseUtility.ReadInt32(bodyBytes, ref offset);      // 地址长度
            // With a directory name present these land at items 6 and 7; otherwise they land at
            // items 4 and 5.
            Bag.MessageData.Add(deviceAddressBytesLen);
            Bag.MessageData.Add(ParseUtility.ReadByteArray(bodyBytes, ref offset, deviceAddressBytesLen));                 // 设备地址数据

            int pointNameLen = ParseUtility.ReadInt32(bodyBytes, ref offset);

            // The point name follows the same length-then-bytes pattern and lands at items 8 and
            // 9, or 6 and 7.
            Bag.MessageData.Add(pointNameLen);             // 采集点名长度
            Bag.MessageData.Add(ParseUtility.ReadByteArray(bodyBytes, ref offset, pointNameLen));         // 采集点名数据
            // The two DateTime values end the body and sit at items 10 and 11, or 8 and 9,
            // depending on the flag.
            Bag.MessageData.Add(ParseUtility.ReadDateTime(bodyBytes, ref offset)); // 开始过滤时间
            Bag.MessageData.Add(ParseUtility.ReadDateTime(bodyBytes, ref offset)); // 结束过滤时间

            return Bag;
        }

        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 192515 }; }
        }

        /// <summary>
        /// Writes the four header ints, then chooses the layout by the flag in item 3. The stored
        /// length ints are written as they are, so each one must match its byte array or a reader
        /// will lose alignment.
        /// </summary>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            ParseUtility.WriteObject(stream, (int)bag.MessageData[0]);
            ParseUtility.WriteObject(stream, (int)bag.MessageData[1]);
            ParseUtility.WriteObject(stream, (int)bag.MessageData[2]);
            ParseUtility.WriteObject(stream, (int)bag.MessageData[3]);

            // For flag 1 or 2 all twelve items are written: three length and byte-array pairs
            // followed by the two times.
            if ((int)bag.MessageData[3] == 1 || (int)bag.MessageData[3] == 2)
            {
                ParseUtility.WriteObject(stream, (int)bag.MessageData[4]);
                ParseUtility.WriteObject(stream, (byte[])bag.MessageData[5]);
                ParseUtility.WriteObject(stream, (int)bag.MessageData[6]);
                ParseUtility.WriteObject(stream, (byte[])bag.MessageData[7]);
                ParseUtility.WriteObject(stream, (int)bag.MessageData[8]);
                ParseUtility.WriteObject(stream, (byte[])bag.MessageData[9]);
                ParseUtility.WriteObject(stream, (DateTime)bag.MessageData[10]);  // 开始时间
                ParseUtility.WriteObject(stream, (DateTime)bag.MessageData[11]);  // 结束时间
                return;
            }
            // Flag 0 writes two pairs and the times from items 4 to 9. Any other flag value stops
            // after the four header ints.
            if ((int)bag.MessageData[3] == 0)
            {
                ParseUtility.WriteObject(stream, (int)bag.MessageData[4]);
                ParseUtility.WriteObject(stream, (byte[])bag.MessageData[5]);
                ParseUtility.WriteObject(stream, (int)bag.MessageData[6]);
                ParseUtility.WriteObject(stream, (byte[])bag.MessageData[7]);
                ParseUtility.WriteObject(stream, (DateTime)bag.MessageData[8]);  // 开始时间
                ParseUtility.WriteObject(stream, (DateTime)bag.MessageData[9]);
            }
        }
    }
}
