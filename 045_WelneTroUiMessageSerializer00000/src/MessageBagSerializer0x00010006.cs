/*
 * Parses command 65542 with the same layout as 65541: an object identity, an int count, then that
 * many result records of identity, server id and result code. The bag holds the identity at index
 * 0 and the list of records at index 1. The result code is not checked.
 */
using System.Collections.Generic;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessageWorkStationStruct;
using WelneTro.UiObject;

namespace WelneTro.UiMessageSerializer0000_0001
{
    /// <summary>
    /// ReadAttributeRequest属性查询响应
    /// </summary>
    public class MessageBagSerializer0x00010006 : Serializer
    {
        public override int[] SerializeCommandIDs { get { return new int[] { 65542 }; } }
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            var messageBody    = new UiMessageBag(head);
            int offset               = 0;
            int     operatingCount = 0;
            OperatingResultsStruct operating;
            List<OperatingResultsStruct> data = new List<OperatingResultsStruct>();
            //object结构
            //UiObjectIdentity 系类类型
            //int              数量
            //...              结构      
            //多条写入

            //添加对象类型，添加对象 Unifity Ui制 ，首先解析对象类型
            messageBody.MessageData.Add(ParseUtility.ReadUiObjectIdentity(bodyBytes, ref offset));

            //数量
            operatingCount = ParseUtility.ReadInt32(bodyBytes, ref offset);
            // Counts larger than the remaining bytes divided by four throw InvalidDataException.
            // With 12 bytes left, any count above 3 is rejected before the loop starts.
            if (operatingCount > (bodyBytes.Length - offset) / sizeof(int))
            {
                throw new System.IO.InvalidDataException("Message body is shorter than the declared item count.");
            }

            for (int i = 0; i < operatingCount; i++)
            {
                operating = new OperatingResultsStruct();
                //添加系类类型
                operating.ObjectIdentity = ParseUtility.ReadUiObjectIdentity(bodyBytes, ref offset);
                operating.nServerID = ParseUtility.ReadInt32(bodyBytes, ref offset);
                operating.OperationResult = (ResponseError)ParseUtility.ReadInt32(bodyBytes, ref offset);
                data.Add(operating);
            }
            // The list is added even when the count is zero, so a bag returned from this method
            // always has two entries.
            messageBody.MessageData.Add(data);

            return messageBody;
        }
    }
}
