/*
 * Converts the body of this command between raw bytes and a six-item message bag: an identity, two
 * strings and three 32-bit integers, always in that order. ParseBody reads the items with one
 * cursor, so each read starts where the one before it ended. ToBytes writes the same items back by
 * bag index. Both methods touch the body only when the head's error code counts as success. On any
 * other code the bag holds just its head and nothing is written.
 */
using System.IO;

using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessageWorkStationStruct;
using MessageCommonStruct = WelneTro.MessageCommonStruct;


namespace WelneTro.UiMessageSerializer0012_0013
{
    public class MessageBagSerializer0x00120001 : UiMessage.Serializer
    {
        #region --命令序列化方法--
        /// <summary>
        /// 数据序列化方法
        /// </summary>
        /// <param name="head"></param>
        /// <param name="bodyBytes"></param>
        /// <returns></returns>
        public override UiMessage.UiMessageBag ParseBody(UiMessage.MessageHead head, byte[] bodyBytes)
        {
            UiMessage.UiMessageBag messageBag = new UiMessage.UiMessageBag(head);
            // On a failure code the body is never read, so the returned bag has an empty
            // MessageData.
            if (WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(messageBag.Head.ErrorCode))
            {
                // Every ParseUtility read advances position, and the body carries no field tags.
                // Reordering these six reads would shift every later value.
                int position = 0;
                messageBag.MessageData.Add(UiMessage.ParseUtility.ReadUiObjectIdentity(bodyBytes, ref position)); // 读取主机身份服务器返回的UiObjectIdentity
                messageBag.MessageData.Add(UiMessage.ParseUtility.ReadString(bodyBytes, ref position)); // 读取主机身份服务器返回的第一个字符串
                messageBag.MessageData.Add(UiMessage.ParseUtility.ReadString(bodyBytes, ref position)); // 读取主机身份服务器返回的第二个字符串
                messageBag.MessageData.Add(UiMessage.ParseUtility.ReadInt32(bodyBytes, ref position)); // 读取主机身份服务器返回的最大播放数量
                messageBag.MessageData.Add(UiMessage.ParseUtility.ReadInt32(bodyBytes, ref position)); // 读取主机身份服务器返回的节目单版本号
                messageBag.MessageData.Add(UiMessage.ParseUtility.ReadInt32(bodyBytes, ref position)); // 读取主机身份服务器返回的当前开关机日期类型
            }
            return messageBag;
        }


        /// <summary>
        /// 本序列化类支持操作码集合
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            // 1179649 is the decimal form of hexadecimal 0x00120001, the value in the class name.
            // A new array is built on every get.
            get { return new int[] { 1179649 }; }
        }

        /// <summary>
        /// 本类序列化方法
        /// </summary>
        /// <param name="bag"></param>
        /// <param name="stream"></param>
        public override void ToBytes(UiMessage.UiMessageBag bag, Stream stream)
        {
            if (WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode))
            {
                // Indexes 0 to 5 must hold exactly these types in this order. A cast fails if an
                // item has another type, and a shorter list fails at the first missing index.
                UiMessage.ParseUtility.WriteObject(stream, (WelneTro.MessageCommonStruct.UiObjectIdentity)bag.MessageData[0]); // 写入UiObjectIdentity
                UiMessage.ParseUtility.WriteObject(stream, (string)bag.MessageData[1]); // 写入第一个字符串
                UiMessage.ParseUtility.WriteObject(stream, (string)bag.MessageData[2]); // 写入第二个字符串
                UiMessage.ParseUtility.WriteObject(stream, (int)bag.MessageData[3]); // 写入最大播放数量
                UiMessage.ParseUtility.WriteObject(stream, (int)bag.MessageData[4]); // 写入节目单版本号
                UiMessage.ParseUtility.WriteObject(stream, (int)bag.MessageData[5]); // 写入当前开关机日期类型
            }
        }
 #endregion

    }

 }
