/*
 * Parses the reply to command 721152 (0x000B0100) into a provider identity and a list of
 * Map3DSimpleData records. On success the body is read from offset 0: first the identity, then an
 * Int32 record count, then each record in turn. Both values are added to MessageData, with the
 * identity in slot 0 and the list in slot 1, but only when the count is positive.
 */
using System;
using System.Collections.Generic;
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;

namespace WelneTro.UiMessageSerializer000A_000B
{
    /// <summary>
    /// 警航员信息下载
    /// </summary>
   public class MessageBagSerializer0x000B0100 : WelneTro.UiMessage.Serializer
    {
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 721152 };
            }
        }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);
            if(ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode)==true)
            {
                int bodyIndex = 0;
                UiObjectIdentityWithServerNO providerUIOID = ParseUtility.ReadUiObjectIdentityWithServerNO(bodyBytes, ref bodyIndex);
                int count = ParseUtility.ReadInt32(bodyBytes, ref bodyIndex);
                // With a zero or negative count nothing is added, not even the identity, so a
                // successful empty reply differs from a failed one only by ErrorCode.
                if (count > 0)
                {
                    // These locals are reused across iterations. Only the Map3DSimpleData item is
                    // new each time, so list entries share no state.
                    int objectClassID,objectID,serverNOValue,attributeClassID,attributeID;
                    long index;
                    string md5;
                    DateTime lastModifiedDateTime;
                    int dataLen;
                    byte[] objectData;
                    Map3DSimpleData item;
                    // The initial capacity is the smaller of the count and the remaining byte
                    // count, so a huge count does not preallocate a huge list. For example, a
                    // count of 1,000,000 with 300 bytes left gives a capacity of 300. The list
                    // still grows if needed.
                    List<Map3DSimpleData> dataList = new List<Map3DSimpleData>(Math.Min(count, Math.Max(0, bodyBytes.Length - bodyIndex)));
                    for (int loop = 0; loop < count; loop++)
                    {
                        // Record layout: five Int32 identifiers, an Int64 index, an MD5 string, a
                        // DateTime, then a length-prefixed byte payload.
                        objectClassID = ParseUtility.ReadInt32(bodyBytes, ref bodyIndex);
                        objectID = ParseUtility.ReadInt32(bodyBytes, ref bodyIndex);
                        serverNOValue = ParseUtility.ReadInt32(bodyBytes, ref bodyIndex);
                        attributeClassID = ParseUtility.ReadInt32(bodyBytes, ref bodyIndex);
                        attributeID = ParseUtility.ReadInt32(bodyBytes, ref bodyIndex);
                        index = ParseUtility.ReadInt64(bodyBytes, ref bodyIndex);
                        md5 = ParseUtility.ReadString(bodyBytes, ref bodyIndex);
                        lastModifiedDateTime = ParseUtility.ReadDateTime(bodyBytes, ref bodyIndex);
                        // dataLen tells ReadByteArray how many payload bytes to take; the next
                        // record starts right after them.
                        dataLen = ParseUtility.ReadInt32(bodyBytes, ref bodyIndex);
                        objectData = ParseUtility.ReadByteArray(bodyBytes, ref bodyIndex, dataLen);
                        item = new Map3DSimpleData();
                        item.ObjectClassID = objectClassID;
                        item.ObjectID = objectID;
                        item.ServerNOValue = serverNOValue;
                        item.AttributeClassID = attributeClassID;
                        item.AttributeID = attributeID;
                        item.Index = index;
                        item.MD5 = md5;
                        item.LastModifiedDateTime = lastModifiedDateTime;
                        item.ParamData = objectData;
                        dataList.Add(item);
                    }  
                    bag.MessageData.Add(providerUIOID);
                    bag.MessageData.Add(dataList);
                }
            }
            return bag;
        }

    }
}
