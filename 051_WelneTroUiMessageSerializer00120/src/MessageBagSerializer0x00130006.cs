/*
 * Converts this command's body between bytes and a two-item bag: an identity, then a byte array.
 * On the wire the array comes after its 32-bit length. Both directions act only for a success
 * code. ParseBody swallows read exceptions, and because it adds items only after all three reads
 * finish, a failing body leaves the bag empty rather than half filled. ToBytes always writes the
 * identity but writes the length and bytes only when index 1 is a byte array.
 */
using System.IO;

using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessageWorkStationStruct;
using MessageCommonStruct = WelneTro.MessageCommonStruct;


namespace WelneTro.UiMessageSerializer0012_0013
{
    public class MessageBagSerializer0x00130006 : UiMessage.Serializer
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
            if (WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {
                int position = 0;
                // Any exception from the three reads is caught below, so a malformed body still
                // returns a bag without throwing.
                try
                {
                    MessageCommonStruct.UiObjectIdentity serverIdentity = UiMessage.ParseUtility.ReadUiObjectIdentity(bodyBytes, ref position);//返回操作标识
                    // len tells ReadByteArray how many bytes to take from position onward. For
                    // example, a value of 128 asks for the next 128 bytes.
                    int len = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref position);//返回节目单二进制长度
                    byte[] messagebuf = UiMessage.ParseUtility.ReadByteArray(bodyBytes, ref position, len);//返回节目单二进制数据

                    // Items are added only after every read succeeds, so the bag holds either both
                    // items or none.
                    messageBag.MessageData.Add(serverIdentity);
                    messageBag.MessageData.Add(messagebuf);
                }
                catch (System.Exception)
                {
                }
            }
            return messageBag;
        }


        /// <summary>
        /// 本序列化类支持操作码集合
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            // 1245190 is the decimal form of 0x00130006.
            get { return new int[] { 1245190 }; }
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
                // Index 0 is cast directly, so the method throws if that item is missing or of
                // another type.
                MessageCommonStruct.UiObjectIdentity serverIdentity = (MessageCommonStruct.UiObjectIdentity)bag.MessageData[0];//返回操作标识
                UiMessage.ParseUtility.WriteObject(stream, serverIdentity);
                byte[] messagebuf = bag.MessageData[1] as byte[];//返回节目单二进制数据
                // When index 1 is not a byte array, the identity has already been written and
                // nothing follows it.
                if (messagebuf != null)
                {
                    // The length precedes the bytes, matching the len that ParseBody reads before
                    // ReadByteArray.
                    UiMessage.ParseUtility.WriteObject(stream, messagebuf.Length);
                    UiMessage.ParseUtility.WriteObject(stream, messagebuf);
                }
            }
        }
 #endregion

    }

 }
