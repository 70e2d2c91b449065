/*
 * Holds three serializers. 0x000AF001 reads nine fixed fields from a reply body into MessageData
 * slots 0 to 8. 0x000A0261 writes a list of MobilePhoneIntercomRecord as a four-byte count
 * followed by each record's raw bytes, straight into a MemoryStream. 0x000B0200 parses a provider
 * identity and a MapGisSimpleData list using the 0x000B0100 record layout without the MD5 string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;

namespace WelneTro.UiMessageSerializer000A_000B
{
    /// <summary>
    /// 机构资源查询
    /// </summary>
    public class MessageBagSerializer0x000AF001 : WelneTro.UiMessage.Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 716801 };
            }
        }

        /// <summary>
        /// No ErrorCode check is made here, so the body is read in every case and must contain all
        /// nine fields.
        /// </summary>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);
            int bodyIndex = 0;
            // Slots 0 to 5 receive Int32 values, slot 6 an Int64, slot 7 a DateTime and slot 8
            // another Int32; consumers index MessageData by this order.
            bag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref bodyIndex));
            bag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref bodyIndex));
            bag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref bodyIndex));
            bag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref bodyIndex));
            bag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref bodyIndex));
            bag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref bodyIndex));
            bag.MessageData.Add(ParseUtility.ReadInt64(bodyBytes, ref bodyIndex));
            bag.MessageData.Add(ParseUtility.ReadDateTime(bodyBytes, ref bodyIndex));
            bag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref bodyIndex));
            return bag;
        }

    }

    /// <summary>
    /// 应用资源更新查询
    /// </summary>
    public class MessageBagSerializer0x000A0261 : WelneTro.UiMessage.Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 655969 };
            }
        }

        public override void ToBytes(UiMessageBag bag, System.IO.Stream stream)
        {
            // The stream passed in must actually be a MemoryStream; any other Stream makes this
            // cast throw InvalidCastException.
            System.IO.MemoryStream ms = (System.IO.MemoryStream)stream;

            List<MobilePhoneIntercomRecord> data = (List<MobilePhoneIntercomRecord>)bag.MessageData[0];

            // BitConverter produces four bytes for the int count in the machine's byte order;
            // these bytes are written without going through ParseUtility.
            byte[] countArray = BitConverter.GetBytes(data.Count);
            ms.Write(countArray, 0, countArray.Length);

            foreach (MobilePhoneIntercomRecord item in data)
            {
                // countArray is reused to hold each record's bytes. They are written raw with no
                // length prefix, so the reader must know where each record ends.
                countArray = item.GetBytes();
                ms.Write(countArray, 0, countArray.Length);
            }

        }
    }

    /// <summary>
    /// Gps数据下载
    /// </summary>
    public class MessageBagSerializer0x000B0200 : WelneTro.UiMessage.Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 721408 };
            }
        }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);
            if (ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode) == true)
            {
                int bodyIndex = 0;
                UiObjectIdentityWithServerNO providerUIOID = ParseUtility.ReadUiObjectIdentityWithServerNO(bodyBytes, ref bodyIndex);
                int count = ParseUtility.ReadInt32(bodyBytes, ref bodyIndex);
                // With a zero or negative count neither the identity nor a list is added, leaving
                // MessageData empty even on success.
                if (count > 0)
                {
                    int objectClassID, objectID, serverNOValue, attributeClassID, attributeID;
                    long index;
                    DateTime lastModifiedDateTime;
                    int dataLen;
                    byte[] objectData;
                    MapGisSimpleData item;
                    // Capacity is capped by the remaining body bytes; for example, a count of
                    // 50,000 with 1,200 bytes left allocates room for 1,200.
                    List<MapGisSimpleData> dataList = new List<MapGisSimpleData>(Math.Min(count, Math.Max(0, bodyBytes.Length - bodyIndex)));
                    for (int loop = 0; loop < count; loop++)
                    {
                        // Each record holds five Int32 identifiers, an Int64 index, a DateTime,
                        // then an Int32 length and that many payload bytes.
                        objectClassID = ParseUtility.ReadInt32(bodyBytes, ref bodyIndex);
                        objectID = ParseUtility.ReadInt32(bodyBytes, ref bodyIndex);
                        serverNOValue = ParseUtility.ReadInt32(bodyBytes, ref bodyIndex);
                        attributeClassID = ParseUtility.ReadInt32(bodyBytes, ref bodyIndex);
                        attributeID = ParseUtility.ReadInt32(bodyBytes, ref bodyIndex);
                        index = ParseUtility.ReadInt64(bodyBytes, ref bodyIndex);
                        lastModifiedDateTime = ParseUtility.ReadDateTime(bodyBytes, ref bodyIndex);
                        dataLen = ParseUtility.ReadInt32(bodyBytes, ref bodyIndex);
                        objectData = ParseUtility.ReadByteArray(bodyBytes, ref bodyIndex, dataLen);
                        item = new MapGisSimpleData();
                        item.ObjectClassID = objectClassID;
                        item.ObjectID = objectID;
                        item.ServerNOValue = serverNOValue;
                        item.AttributeClassID = attributeClassID;
                        item.AttributeID = attributeID;
                        item.Index = index;
                        item.LastModifiedDateTime = lastModifiedDateTime;
                        item.ParamData = objectData;
                        dataList.Add(item);
                    }
                    // As in 0x000B0100, slot 0 holds the identity and slot 1 holds the list.
                    bag.MessageData.Add(providerUIOID);
                    bag.MessageData.Add(dataList);
                }
            }
            return bag;
        }

    }
}
