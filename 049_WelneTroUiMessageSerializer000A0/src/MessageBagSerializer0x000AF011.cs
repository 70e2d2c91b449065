/*
 * Holds three serializers for the 0x000A range. Two of them parse count-prefixed record lists out
 * of reply bodies, and one writes a count-prefixed GPS list. The parsers read an Int32 count at
 * offset 0 and then build that many items. Each item reader advances the shared bodyIndex by ref,
 * so records sit back to back. A parsed list lands in MessageData slot 0 only when the head's
 * ErrorCode counts as success; otherwise the bag holds the head alone.
 */
using System.Collections.Generic;
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;

namespace WelneTro.UiMessageSerializer000A_000B
{
    /// <summary>
    /// 机构资源更新查询
    /// </summary>
    public class MessageBagSerializer0x000AF011 : WelneTro.UiMessage.Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 716817 };
            }
        }

        /// <summary>
        /// On a failed result the returned bag has an empty MessageData, so callers must check the
        /// error code before reading slot 0.
        /// </summary>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            int bodyIndex = 0;
            List<MobilePhoneIntercomRecordNotify> dataList = new List<MobilePhoneIntercomRecordNotify>();
            UiMessageBag bag = new UiMessageBag(head);
            if (ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode) == true)
            {
                int count = ParseUtility.ReadInt32(bodyBytes, ref bodyIndex);
                // A count of zero or less skips the loop but still adds an empty list to the bag.
                for (int loop = 0; loop < count; loop++)
                {
                    MobilePhoneIntercomRecordNotify item = MobilePhoneIntercomRecordNotify.BytesToClass(bodyBytes, ref bodyIndex);
                    dataList.Add(item);
                }
                bag.MessageData.Add(dataList); 
            }
            return bag;
        }

    }

    /// <summary>
    /// Gps数据上传
    /// </summary>
    public class MessageBagSerializer0x000A0260 : WelneTro.UiMessage.Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 655968 };
            }
        }

        public override void ToBytes(UiMessageBag bag, System.IO.Stream stream)
        {
            // Slot 0 must hold a List of UiMessageGpsStruct. The count is written ahead of the
            // items so that a reader can size its loop.
            List<UiMessageGpsStruct> data = (List<UiMessageGpsStruct>)bag.MessageData[0];
            int count = data.Count;
            ParseUtility.WriteObject(stream, count);
            foreach (UiMessageGpsStruct item in data)
            {
                // Each item contributes whatever GetDataBytes returns, passed through WriteObject
                // in list order.
                ParseUtility.WriteObject(stream, item.GetDataBytes());
            }
        }

    }

    /// <summary>
    /// Gps数据更新查询
    /// </summary>
    public class MessageBagSerializer0x000AF010 : WelneTro.UiMessage.Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 716816 };
            }
        }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            int bodyIndex = 0;
            List<UiMessageGpsStruct> dataList = new List<UiMessageGpsStruct>();
            UiMessageBag bag = new UiMessageBag(head);
            if (ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode) == true)
            {
                int count = ParseUtility.ReadInt32(bodyBytes, ref bodyIndex);
                for (int loop = 0; loop < count; loop++)
                {
                    // The constructor reads one record and moves bodyIndex past it, so the next
                    // iteration starts at the following record.
                    UiMessageGpsStruct item = new UiMessageGpsStruct(bodyBytes, ref bodyIndex);
                    dataList.Add(item);
                }
                bag.MessageData.Add(dataList);
            }
            return bag;
        }

    }
}
