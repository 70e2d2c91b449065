/*
 * For command 0x00020021, writes a UiClassID and an int id. These are followed by a count-prefixed
 * list of DevicePointValueUploadStruct values, each passed whole to ParseUtility.WriteObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using WelneTro.UiMessage;
using WelneTro.UiMessageDeviceStruct;
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiObject;

namespace WelneTro.UiMessageSerializer0002_0003
{
    public class MessageBagSerializer0x00020021 : Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 0x00020021 }; }
        }

        /// <summary>
        ///  ToBytes 把数据转换成字节数组
        /// </summary>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            UiClassID uiClassID = (UiClassID)bag.MessageData[0];
            int priID = (int)bag.MessageData[1];
            // The `as` cast turns a missing list or an item of another type into null instead of
            // throwing. Items 0 and 1 use hard casts that throw on a wrong type.
            List<DevicePointValueUploadStruct> devicePointValues = bag.MessageData[2] as List<DevicePointValueUploadStruct>;
            ParseUtility.WriteObject(stream, uiClassID);            
            ParseUtility.WriteObject(stream, priID);
            

            // Null and empty lists both take the else branch and write a count of 0, so a reader
            // always finds a count after the id. With three structs the stream gets 3 and then the
            // three structs.
            if (devicePointValues != null && devicePointValues.Count > 0)
            {
                ParseUtility.WriteObject(stream, devicePointValues.Count);
                // 至少要有基类下的数据
                foreach (DevicePointValueUploadStruct devicePointValueUploadStruct in devicePointValues)
                {
                    ParseUtility.WriteObject(stream, devicePointValueUploadStruct);
                }
            }
            else
            {
                ParseUtility.WriteObject(stream, 0);
            }           
        }
    }
}
