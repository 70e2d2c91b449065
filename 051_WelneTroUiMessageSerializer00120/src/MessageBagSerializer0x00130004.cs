/*
 * Converts this command's body between bytes and a bag of up to three items. Index 0 and index 1
 * hold name objects, and index 2 holds a list of further name objects. Every name object on the
 * wire comes after a 32-bit integer that is passed to ReadUiNameObject. Each later stage is read
 * only while more than four bytes remain, so a short body simply yields fewer items. Any exception
 * during parsing is swallowed, leaving whatever was added before it. ToBytes needs a success code
 * and at least two items, and treats index 2 as optional.
 */
using System.IO;
using System.Collections.Generic;

using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessageWorkStationStruct;
using MessageCommonStruct = WelneTro.MessageCommonStruct;


namespace WelneTro.UiMessageSerializer0012_0013
{
    public class MessageBagSerializer0x00130004 : UiMessage.Serializer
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
            if (WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(messageBag.Head.ErrorCode))
            {
                int position = 0;
                // count is reused for each name object's leading integer, so it always holds the
                // value that belongs to the object about to be read.
                int count = 0;
                // Everything read before a throw stays in the bag, because the empty catch ends
                // the parse without clearing MessageData.
                try
                {
                    // More than four bytes must remain for this stage to start. A body of exactly
                    // 4 bytes skips all parsing, and MessageData stays empty.
                    if (bodyBytes.Length - position > 4)
                    {
                        count = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref position); // 解析激活响应的UiNameObject
                        // The leading integer read just above is handed to ReadUiNameObject
                        // together with the cursor.
                        messageBag.MessageData.Add(UiMessage.ParseUtility.ReadUiNameObject(bodyBytes, ref position, count));
                        // After the first object, the second is read only if more than four bytes
                        // are still left. Otherwise the bag ends with one item.
                        if (bodyBytes.Length - position > 4)
                        {
                            count = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref position); // 解析当前发布单的UiNameObject
                            messageBag.MessageData.Add(UiMessage.ParseUtility.ReadUiNameObject(bodyBytes, ref position, count));
                            if (bodyBytes.Length - position > 4)
                            {
                                // num is the number of further name objects, and each of them has
                                // its own leading integer.
                                int num = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref position);
                                List<UiObject.UiNameObject> nexts = new List<UiObject.UiNameObject>();
                                // The list is added before it is filled. If a read inside the loop
                                // throws, index 2 still holds the objects collected so far.
                                messageBag.MessageData.Add(nexts);
                                // A num of zero or below leaves an empty list at index 2.
                                for (int i = 0; i < num; i++)
                                {
                                    count = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref position); // 解析下一个发布单的UiNameObject
                                    // The following objects are collected in one list at index 2,
                                    // matching the shape ToBytes expects.
                                    nexts.Add((UiObject.UiNameObject)UiMessage.ParseUtility.ReadUiNameObject(bodyBytes, ref position, count));
                                }
                            }
                        }
                    }
                }
                catch { ;}
            }
            // Failure codes and short or malformed bodies all return normally. Callers must check
            // MessageData.Count rather than expect an exception.
            return messageBag;
        }


        /// <summary>
        /// 本序列化类支持操作码集合
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            // 1245188 is the decimal form of 0x00130004.
            get { return new int[] { 1245188 }; }
        }

        /// <summary>
        /// 本类序列化方法
        /// </summary>
        /// <param name="bag"></param>
        /// <param name="stream"></param>
        public override void ToBytes(UiMessage.UiMessageBag bag, Stream stream)
        {
            // With fewer than two items nothing is written, not even a zero count.
            if (WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode)
                && bag.MessageData.Count >= 2)
            {
                // nexts stays null unless index 2 exists and holds a list of name objects.
                List<UiObject.UiNameObject> nexts = null;
                UiMessage.ParseUtility.WriteObject(stream, (UiObject.UiNameObject)bag.MessageData[0], true); // 写入启动发布单的UiNameObject
                UiMessage.ParseUtility.WriteObject(stream, (UiObject.UiNameObject)bag.MessageData[1], true); // 写入当前发布单的UiNameObject
                int count = 0;
                // A bag of exactly two items skips this block and writes a count of 0.
                if (bag.MessageData.Count >= 3)
                {
                    nexts = bag.MessageData[2] as List<UiObject.UiNameObject>;
                    count = nexts != null ? nexts.Count : 0;
                }
                // The count is always written once the guard passes, even when it is 0, so a
                // reader can always rely on the integer being there.
                UiMessage.ParseUtility.WriteObject(stream, count);
                if (nexts != null)
                {
                    foreach (UiObject.UiNameObject item in nexts)
                    {
                        UiMessage.ParseUtility.WriteObject(stream, item, true); // 写入下一个发布单的UiNameObject
                    }
                }
            }
        }
 #endregion

    }

 }
