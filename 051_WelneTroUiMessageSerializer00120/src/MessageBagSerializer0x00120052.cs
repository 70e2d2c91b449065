/*
 * Converts this command's body between bytes and a list of play-log records kept as the bag's only
 * item. On a success code, ParseBody reads a record count and then that many records, each as
 * eight fields in a fixed order: creation date, operation, player identity, player server number,
 * file identity, file server number, hash string and transaction key. ToBytes writes the count and
 * the same eight fields per record in the same order, so the two directions share one layout. Any
 * other error code reads and writes nothing.
 */
using System.IO;
using System.Collections.Generic;

using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessageWorkStationStruct;
using MessageCommonStruct = WelneTro.MessageCommonStruct;


namespace WelneTro.UiMessageSerializer0012_0013
{
    public class MessageBagSerializer0x00120052 : UiMessage.Serializer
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
            // The result code is taken from the head parameter itself.
            if (WelneTro.MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {
                int position = 0;
                // The list is created even when the count turns out to be zero, so a success reply
                // always adds one list to the bag.
                List<MediaPlayerPlayLogRecord> list = new List<MediaPlayerPlayLogRecord>();
                // The count comes from the body and is not checked against the bytes left. A count
                // of zero or below runs the loop zero times and yields an empty list.
                int count = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref position);
                for (int i = 0; i < count; i++)
                {
                    // Each record is filled field by field from the shared cursor. The eight reads
                    // must keep this order, since each field starts where the previous one ended.
                    MediaPlayerPlayLogRecord record = new MediaPlayerPlayLogRecord();
                    record.CreationDate = UiMessage.ParseUtility.ReadDateTime(bodyBytes, ref position);
                    record.Operation = UiMessage.ParseUtility.ReadInt32(bodyBytes, ref position);
                    record.MediaPlayerIdentity = UiMessage.ParseUtility.ReadUiObjectIdentity(bodyBytes, ref position);
                    record.MediaPlayerServerNO = UiMessage.ParseUtility.ReadUiServerNO(bodyBytes, ref position);
                    record.MediaFileIdentity = UiMessage.ParseUtility.ReadUiObjectIdentity(bodyBytes, ref position);
                    record.MediaFileServerNO = UiMessage.ParseUtility.ReadUiServerNO(bodyBytes, ref position);
                    record.MeidaFileMD5 = UiMessage.ParseUtility.ReadString(bodyBytes, ref position);
                    record.TransactionKey = UiMessage.ParseUtility.ReadString(bodyBytes, ref position);
                    list.Add(record);
                }
                // The whole list goes into index 0, the slot ToBytes reads it from.
                messageBag.MessageData.Add(list);
            }
            return messageBag;
        }


        /// <summary>
        /// 本序列化类支持操作码集合
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            // 1179730 is the decimal form of 0x00120052.
            get { return new int[] { 1179730 }; }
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
                // A missing list or a value of another type gives null here, and then not even the
                // count is written.
                List<MediaPlayerPlayLogRecord> list = bag.MessageData[0] as List<MediaPlayerPlayLogRecord>;
                if (list != null)
                {
                    // list.Count is written first, matching the count that ParseBody reads before
                    // the loop.
                    UiMessage.ParseUtility.WriteObject(stream, list.Count);
                    foreach (var item in list)
                    {
                        // These writes follow the field order of the reads in ParseBody. Changing
                        // one side alone would misalign every later field.
                        UiMessage.ParseUtility.WriteObject(stream, item.CreationDate);
                        UiMessage.ParseUtility.WriteObject(stream, item.Operation);
                        UiMessage.ParseUtility.WriteObject(stream, item.MediaPlayerIdentity);
                        UiMessage.ParseUtility.WriteObject(stream, item.MediaPlayerServerNO);
                        UiMessage.ParseUtility.WriteObject(stream, item.MediaFileIdentity);
                        UiMessage.ParseUtility.WriteObject(stream, item.MediaFileServerNO);
                        UiMessage.ParseUtility.WriteObject(stream, item.MeidaFileMD5);
                        UiMessage.ParseUtility.WriteObject(stream, item.TransactionKey);
                    }
                }
            }
        }
 #endregion

    }

 }
