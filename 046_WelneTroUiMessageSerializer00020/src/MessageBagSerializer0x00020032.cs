/*
 * For command 131122 (0x00020032), writes an int listener value from item 0, then a count of the
 * UInt32 device addresses in item 1, then each address.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using WelneTro.UiMessage;
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessageDeviceStruct;

namespace WelneTro.UiMessageSerializer0002_0003
{
    /// <summary>
    /// 033界面命令设置外部的监听器，将数据送达被界面监控的设备（=0x00020020）
    /// DATA标识:0x00020032 (131122)
    /// 发送方:工程师站
    /// 接收方:服务器
    /// </summary>
    public class MessageBagSerializer0x00020032 : Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 131122 };
            }
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // At least two items are needed. With fewer, or when the second item is null, empty,
            // or not a List<UInt32>, nothing is written, not even the listener value.
            if (bag.MessageData.Count > 1)
            {
                // This cast runs before the list check, so a first item that is not an int throws
                // even when the list turns out empty.
                int listenerItem = (int)bag.MessageData[0];
                List<UInt32> deviceAddresses = bag.MessageData[1] as List<UInt32>;
                if (deviceAddresses != null && deviceAddresses.Count > 0)
                {
                    ParseUtility.WriteObject(stream, listenerItem);
                    // For addresses [10, 20] with listener 4 the stream gets 4, 2, 10, 20.
                    ParseUtility.WriteObject(stream, deviceAddresses.Count);
                    foreach (UInt32 deviceAddr in deviceAddresses)
                    {
                        ParseUtility.WriteObject(stream, deviceAddr);
                    }
                }
            }

        }

    }
}
