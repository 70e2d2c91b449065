/*
 * For command 131102 (0x0002001E), writes the first two message items as ints, and only when the
 * bag holds more than one item.
 */
using System.Collections.Generic;

using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using WelneTro.UiMessage;
using WelneTro.UiMessageDeviceStruct;
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiObject;

namespace WelneTro.UiMessageSerializer0012_0013
{
    public class MessageBagSerializer0x0002001E : Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 131102 }; }
        }

        /// <summary>
        ///  ToBytes 把数据转换成字节数组
        /// </summary>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // With zero or one item the body stays empty instead of the indexer throwing. Items
            // beyond the second are not written.
            if (bag.MessageData.Count > 1)
            {
                ParseUtility.WriteObject(stream, (int)bag.MessageData[0]);
                ParseUtility.WriteObject(stream, (int)bag.MessageData[1]);
            }
        }
    }
}
