/*
 * For command 131121 (0x00020031), sends the list of UInt64 device addresses in the first message
 * item as an int count followed by each address in list order.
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
    /// 89:取消监视器监听的数据点
    /// 033界面命令取消外部的监听器（=0x00020021）
    /// DATA标识:0x00020031 (131121)
    /// 发送方:工程师站
    /// 接收方:服务器
    /// </summary>
    public class MessageBagSerializer0x00020031 : Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 131121 };
            }
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // An empty bag skips everything. So does a first item that is null, empty, or not a
            // List<UInt64>, which leaves the body with zero bytes instead of a zero count.
            if (bag.MessageData.Count > 0)
            {
                List<UInt64> deviceAddresses = bag.MessageData[0] as List<UInt64>;
                if (deviceAddresses != null && deviceAddresses.Count > 0)
                {
                    // With three addresses the stream holds 3, then the three 64-bit values, so a
                    // reader can size its list before reading them.
                    ParseUtility.WriteObject(stream, deviceAddresses.Count);
                    foreach (UInt64 deviceAddr in deviceAddresses)
                    {
                        ParseUtility.WriteObject(stream, deviceAddr);
                    }
                }
            }

        }

    }
}
