/*
 * Converts command 65543 (multi-attribute query reply) between bytes and a bag. The body is a
 * leading int, a result count and an attribute-object count. Then come that many result records
 * (identity, server id, result code) and that many length-prefixed name objects. ParseBody fills
 * MessageData with two lists, results then attributes, but only when the result code counts as
 * success; otherwise the bag is returned without parsed data. ToBytes writes the leading int and
 * both counts first, then the records and raw byte arrays, and does so only on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessageWorkStationStruct;
using WelneTro.UiObject;

namespace WelneTro.UiMessageSerializer0000_0001
{
    /// <summary>
    /// MultiAttributeRequest 多项属性查询响应
    /// </summary>
    public class MessageBagSerializer0x00010007 : Serializer
    {
        public override int[] SerializeCommandIDs { get { return new int[] { 65543 }; } }
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            var messageBody = new UiMessageBag(head);
            if (ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {
                int offset = 0;
                int nLength = 0;
                int nSize = 0;
                int nSingleObjectOffset = 0;

                int iMultiAttributeCount = 0;
                int iMultiAttributeObjectCount = 0;

                List<object> data = new List<object>();
                List<OperatingResultsStruct> lstOperating = new List<OperatingResultsStruct>();//结果
                List<UiNameObject> lstAttribute = new List<UiNameObject>();//属性

                //接收结果数量以及属性个数属性
                nSize = ParseUtility.ReadInt32(bodyBytes, ref offset);
                iMultiAttributeCount = ParseUtility.ReadInt32(bodyBytes, ref offset);
                iMultiAttributeObjectCount = ParseUtility.ReadInt32(bodyBytes, ref offset);

                // The sum is computed as a long, so two large counts cannot overflow int and slip
                // past the check. Each item needs at least four bytes: with 20 bytes left, counts
                // totalling 5 pass and a total of 6 throws.
                if ((long)iMultiAttributeCount + iMultiAttributeObjectCount > (bodyBytes.Length - offset) / sizeof(int))
                {
                    throw new InvalidDataException("Message body is shorter than the declared item count.");
                }

                //结果添加
                for (int i = 0; i < iMultiAttributeCount; i++)
                {
                    OperatingResultsStruct OperatingResults = new OperatingResultsStruct();
                    OperatingResults.ObjectIdentity = ParseUtility.ReadUiObjectIdentity(bodyBytes, ref offset);
                    OperatingResults.nServerID = ParseUtility.ReadInt32(bodyBytes, ref offset);
                    OperatingResults.OperationResult = (ResponseError)ParseUtility.ReadInt32(bodyBytes, ref offset);
                    lstOperating.Add(OperatingResults);

                }
                data.Add(lstOperating);

                for (int i = 0; i < iMultiAttributeObjectCount; i++)
                {
                    // Each attribute object has its own length prefix, which also sets how many
                    // bytes ReadUiNameObject consumes.
                    nLength = ParseUtility.ReadInt32(bodyBytes, ref offset);
                    // A negative length, or one that runs past the end, throws. With 10 bytes
                    // left, a length of 11 is rejected and a length of 10 is accepted.
                    if (nLength < 0 || nLength > bodyBytes.Length - offset)
                    {
                        throw new InvalidDataException("Object length exceeds the message body.");
                    }
                    nSingleObjectOffset = offset;
                    lstAttribute.Add( ParseUtility.ReadUiNameObject(bodyBytes, ref offset, nLength));

                }
                data.Add(lstAttribute);
                // MessageData is replaced rather than appended to, which drops anything already in
                // the bag. The result is exactly the results list at index 0 and the attributes
                // list at index 1.
                messageBody.MessageData = data;

            }

            return messageBody;
        }

        public override void ToBytes(UiMessageBag bag, System.IO.Stream stream)
        {
            if (ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode))
            {
                var data                             = bag;
                List<OperatingResultsStruct>   lstObjs = null;
                List<byte[]>                   data3 = null;
                

                // Index 0 supplies the leading int. In this direction the bag holds the result
                // list at index 1 and raw attribute bytes at index 2, a different layout from what
                // ParseBody produces.
                ParseUtility.WriteObject(stream, (int)bag.MessageData[0]);
                // A missing or wrongly typed entry falls back to a zero count, so all three header
                // ints are always written on success.
                if (bag.MessageData.Count >= 2)
                {
                    lstObjs = bag.MessageData[1] as List<OperatingResultsStruct>;
                    if (lstObjs != null)
                    {
                        ParseUtility.WriteObject(stream, lstObjs.Count);
                    }
                    else 
                    {
                        ParseUtility.WriteObject(stream, 0);
                    }
                }
                else
                {
                    ParseUtility.WriteObject(stream, 0);
                }

                // The byte-array list is used only when the bag has exactly three entries; a
                // longer bag writes a zero count here.
                if (bag.MessageData.Count == 3)
                {
                    data3 = bag.MessageData[2] as List<byte[]>;
                    if (data3 != null)
                    {
                        ParseUtility.WriteObject(stream, data3.Count);
                    }
                    else
                    {
                        ParseUtility.WriteObject(stream, 0);
                    }
                }
                else
                {
                    ParseUtility.WriteObject(stream, 0);
                }
                
                // The records come after all three header ints, with fields in the same order that
                // ParseBody reads them.
                if (lstObjs != null)
                {
                    foreach (var item in lstObjs)
                    {
                        ParseUtility.WriteObject(stream, item.ObjectIdentity);
                        ParseUtility.WriteObject(stream, item.nServerID);
                        ParseUtility.WriteObject(stream, (int)item.OperationResult);
                    }
                }

                if (data3 != null)
                {
                    foreach (byte[] item in data3)
                    {
                        // Each array is written as its length and then its bytes, which matches
                        // the length-prefixed read in ParseBody.
                        ParseUtility.WriteObject(stream, item.Length);
                        ParseUtility.WriteObject(stream, item);
                    }
                }
            }


        }
    }
}
