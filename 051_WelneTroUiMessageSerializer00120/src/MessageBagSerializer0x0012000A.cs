/*
 * Maps this command's body to and from a two-item bag: an identity followed by a 32-bit count.
 * Neither method looks at the head's error code, so the body is read and written whatever the
 * result.
 */
using System.IO;

using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessageWorkStationStruct;
using MessageCommonStruct = WelneTro.MessageCommonStruct;


namespace WelneTro.UiMessageSerializer0012_0013
{
    public class MessageBagSerializer0x0012000A : UiMessage.Serializer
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
            // The cursor starts at the first body byte. The identity must be read before the
            // count, because the count's bytes follow it.
            int position = 0;
            MessageCommonStruct.UiObjectIdentity operations = UiMessage.ParseUtility.ReadUiObjectIdentity(bodyBytes, ref position);
            int objectCount = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref position);
            
            // The bag order must be identity at index 0 and count at index 1, because ToBytes
            // reads the items back by those indexes.
            messageBag.MessageData.Add(operations);
            messageBag.MessageData.Add(objectCount);

            return messageBag;
        }


        /// <summary>
        /// 本序列化类支持操作码集合
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            // 1179658 is the decimal form of 0x0012000A.
            get { return new int[] { 1179658 }; }
        }

        /// <summary>
        /// 本类序列化方法
        /// </summary>
        /// <param name="bag"></param>
        /// <param name="stream"></param>
        public override void ToBytes(UiMessage.UiMessageBag bag, Stream stream)
        {
            // If index 1 is not a boxed int, the unboxing cast throws before anything is written
            // to the stream.
            MessageCommonStruct.UiObjectIdentity operations = (MessageCommonStruct.UiObjectIdentity)bag.MessageData[0];
            int objectCount = (int)bag.MessageData[1];
          
            UiMessage.ParseUtility.WriteObject(stream, operations);
            UiMessage.ParseUtility.WriteObject(stream, objectCount);
            

        }
 #endregion

    }

 }
