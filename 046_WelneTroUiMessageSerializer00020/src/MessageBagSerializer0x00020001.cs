/*
 * Turns the body of a create-alarm-condition request or its answer into a UiMessageBag and back.
 * The head's CommandID, masked with RESPONSE_MASK, picks the layout in both directions. When the
 * masked bits are zero the message is a request: a count, that many object identities, then the
 * alarm condition object. Otherwise it is an answer carrying only the object. The object is
 * written without a length and read up to the end of the body, so it must stay the last item.
 */
using System.Collections.Generic;
using System.IO;
using WelneTro.UiObject;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;

namespace WelneTro.UiMessageSerializer0002_0003
{
    /// <summary>
    /// 创建报警条件(0x20001)及其应答(0x30001)的序列化器。
    /// 请求: 设备个数, 每个设备的对象标识(类ID, ID), 报警条件对象(到消息体末尾);
    /// MessageData: [0] List&lt;UiObjectIdentity&gt;, [1] 报警条件对象。
    /// 应答: 服务器保存的报警条件对象(到消息体末尾, 失败时没有); MessageData: [0] 报警条件对象。
    /// </summary>
    public class MessageBagSerializer0x00020001 : Serializer
    {
        /// <summary>
        /// 适配的消息类型ID。
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get { return new int[] { 0x00020001, 0x00030001 }; }
        }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            var bag = new UiMessageBag(head);
            // An empty or missing body gives a bag with no MessageData entries, which is what a
            // failed answer comes back as, since ToBytes then writes nothing.
            if (bodyBytes == null || bodyBytes.Length == 0)
            {
                return bag;
            }
            int offset = 0;
            if ((head.CommandID & UiServerTcpCommunication.RESPONSE_MASK) == 0)
            {
                int count = ParseUtility.ReadInt32(bodyBytes, ref offset);
                // Rejects any count that the remaining bytes cannot hold at 8 bytes per identity:
                // with 16 bytes left after the count, a count of 3 fails.
                if (count < 0 || count > (bodyBytes.Length - offset) / 8)
                {
                    throw new InvalidDataException("消息体数据长度不足。");
                }
                List<UiObjectIdentity> identities = new List<UiObjectIdentity>();
                for (int i = 0; i < count; i++)
                {
                    identities.Add(ParseUtility.ReadUiObjectIdentity(bodyBytes, ref offset));
                }
                bag.MessageData.Add(identities);
            }
            bag.MessageData.Add(ParseUtility.ReadUiNameObject(bodyBytes, ref offset, bodyBytes.Length - offset));
            return bag;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            if ((bag.Head.CommandID & UiServerTcpCommunication.RESPONSE_MASK) == 0)
            {
                var identities = bag.MessageData[0] as List<UiObjectIdentity>;
                // Anything in slot 0 that is not a List<UiObjectIdentity>, including null, goes
                // out as a count of 0 with no identities after it.
                ParseUtility.WriteObject(stream, identities == null ? 0 : identities.Count);
                if (identities != null)
                {
                    foreach (UiObjectIdentity identity in identities)
                    {
                        ParseUtility.WriteObject(stream, identity);
                    }
                }
                // 对象不带长度, 必须是最后一项
                ParseUtility.WriteObject(stream, (UiNameObject)bag.MessageData[1], false);
            }
            else if (ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode) && bag.MessageData.Count > 0 && bag.MessageData[0] != null)
            {
                ParseUtility.WriteObject(stream, (UiNameObject)bag.MessageData[0], false);
            }
        }
    }
}
