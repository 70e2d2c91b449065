/*
 * Carries this command's body as a 32-bit integer followed by a string, stored in the bag at
 * indexes 0 and 1. ParseBody reads both with one advancing cursor and ToBytes writes them back in
 * the same order. Neither method checks the head's error code.
 */
using System.IO;

using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessageWorkStationStruct;
using MessageCommonStruct = WelneTro.MessageCommonStruct;


namespace WelneTro.UiMessageSerializer0012_0013
{
    public class MessageBagSerializer0x0012000B : UiMessage.Serializer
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
            int position = 0;
           
            // The integer comes first on the wire. Reading the string first would consume the
            // integer's bytes as string data.
            int count = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref position);
            string startString = UiMessage.ParseUtility.ReadString(bodyBytes, ref position);
            
          
            // These indexes form the contract with ToBytes: count at 0, string at 1.
            messageBag.MessageData.Add(count);
            messageBag.MessageData.Add(startString);
            
            return messageBag;
        }


        /// <summary>
        /// 本序列化类支持操作码集合
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            // 1179659 is the decimal form of 0x0012000B.
            get { return new int[] { 1179659 }; }
        }

        /// <summary>
        /// 本类序列化方法
        /// </summary>
        /// <param name="bag"></param>
        /// <param name="stream"></param>
        public override void ToBytes(UiMessage.UiMessageBag bag, Stream stream)
        {
         
            // Both casts must match the types ParseBody stored, an int and a string, or the method
            // throws before writing.
            int count = (int)bag.MessageData[0];
            string startString = (string)bag.MessageData[1];
            
            UiMessage.ParseUtility.WriteObject(stream, count);
            UiMessage.ParseUtility.WriteObject(stream, startString);
            
        }
 #endregion

    }

 }
