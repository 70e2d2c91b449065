/*
 * Converts the request bodies of commands 7, 8 and 9 between bytes and UiMessageBag. Each
 * ParseBody fills MessageData in the order its ToBytes reads it back, so the two stay in step only
 * while both keep the same indices. Counts are read straight from the body and drive the loops
 * with no length check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;

namespace WelneTro.UiMessageSerializer0000_0001
{
    /// <summary>
    /// Command 7 request: get objects by identity. Save mode, then a count and the identities;
    /// answered by 0x00010007.
    /// </summary>
    public class MessageBagSerializer0x00000007 : Serializer
    {
        public override int[] SerializeCommandIDs { get { return new int[] { 7 }; } }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            int offset = 0;
            var messageBody = new UiMessageBag(head);
            // The save mode is stored as the enum at [0], and [1] becomes the identity list.
            messageBody.MessageData.Add((UiObject.UiObjectSaveMode)ParseUtility.ReadInt32(bodyBytes, ref offset));
            int count = ParseUtility.ReadInt32(bodyBytes, ref offset);
            List<UiObjectIdentity> identities = new List<UiObjectIdentity>();
            for (int i = 0; i < count; i++)
            {
                identities.Add(ParseUtility.ReadUiObjectIdentity(bodyBytes, ref offset));
            }
            messageBody.MessageData.Add(identities);
            return messageBody;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // Convert.ToInt32 accepts the mode at [0] as either the enum or a plain int.
            ParseUtility.WriteObject(stream, Convert.ToInt32(bag.MessageData[0]));
            var identities = bag.MessageData[1] as List<UiObjectIdentity>;
            // A null [1], or one that is not a List<UiObjectIdentity>, is sent as a count of 0
            // followed by no identities.
            ParseUtility.WriteObject(stream, identities == null ? 0 : identities.Count);
            if (identities != null)
            {
                foreach (UiObjectIdentity identity in identities)
                {
                    ParseUtility.WriteObject(stream, identity);
                }
            }
        }
    }

    /// <summary>
    /// Commands 8 and 9 request: get the sub objects of an object, optionally only some classes.
    /// Save mode, parent identity, then a count of (class id, include derived) pairs.
    /// </summary>
    public class MessageBagSerializer0x00000008 : Serializer
    {
        /// <summary>
        /// Commands 8 and 9 share this body layout and are told apart only by the command ID in the
        /// head.
        /// </summary>
        public override int[] SerializeCommandIDs { get { return new int[] { 8, 9 }; } }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            int offset = 0;
            var messageBody = new UiMessageBag(head);
            messageBody.MessageData.Add((UiObject.UiObjectSaveMode)ParseUtility.ReadInt32(bodyBytes, ref offset));
            // The parent identity is kept at [1]. The filter list at [2] is always added and is
            // empty when the count is 0.
            messageBody.MessageData.Add(ParseUtility.ReadUiObjectIdentity(bodyBytes, ref offset));
            int count = ParseUtility.ReadInt32(bodyBytes, ref offset);
            List<GetSpecialSubObjectsType> types = new List<GetSpecialSubObjectsType>();
            for (int i = 0; i < count; i++)
            {
                types.Add(new GetSpecialSubObjectsType()
                {
                    ClassID = ParseUtility.ReadUiClassID(bodyBytes, ref offset),
                    IsDerivedClass = ParseUtility.ReadBoolean(bodyBytes, ref offset)
                });
            }
            messageBody.MessageData.Add(types);
            return messageBody;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            ParseUtility.WriteObject(stream, Convert.ToInt32(bag.MessageData[0]));
            ParseUtility.WriteObject(stream, (UiObjectIdentity)bag.MessageData[1]);
            // Unlike [0] and [1], the filter list is optional on write: with fewer than three
            // entries, or a non-list at [2], a count of 0 is sent.
            var types = bag.MessageData.Count > 2 ? bag.MessageData[2] as List<GetSpecialSubObjectsType> : null;
            ParseUtility.WriteObject(stream, types == null ? 0 : types.Count);
            if (types != null)
            {
                foreach (GetSpecialSubObjectsType type in types)
                {
                    // Each filter is written as class ID then the include-derived flag, the order
                    // ParseBody reads them in.
                    ParseUtility.WriteObject(stream, type.ClassID);
                    ParseUtility.WriteObject(stream, type.IsDerivedClass);
                }
            }
        }
    }
}
