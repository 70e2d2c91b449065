/*
 * Tests the framing of UiMessageBag packets. SerializerManager.ToBytes builds a head and a body,
 * zipped when asked, and UiServerTcpCommunication.TakePacket and ParseMessageBag cut a whole
 * packet out of a receive buffer and turn it back into a bag. GetObjectsBag sets every head field,
 * so each one can be checked after the round trip. Further tests show that a flipped body bit
 * makes the packet drop, and that an action record with byte-array blocks keeps each block in
 * place.
 */
using System.Collections.Generic;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using Xunit;

namespace Protocol.Tests
{
    public class FramingTests
    {
        /// <summary>
        /// Builds command 7 for server 5 with distinct serial, order ID and follow flag, plus 50
        /// identical identities. This gives the zipped case repeated data to shrink.
        /// </summary>
        private static UiMessageBag GetObjectsBag(MsgProperty property)
        {
            UiMessageBag bag = new UiMessageBag(7, new UiServerNO(5), property);
            bag.Head.SerialNumber = 77;
            bag.Head.OrderID = 12;
            bag.Head.HasFollowMsg = true;
            bag.MessageData.Add(UiObjectSaveMode.FullSaveMode);
            List<UiObjectIdentity> identities = new List<UiObjectIdentity>();
            for (int i = 0; i < 50; i++)
            {
                identities.Add(new UiObjectIdentity(UiClassID.Operator, 1));
            }
            bag.MessageData.Add(identities);
            return bag;
        }

        [Theory]
        [InlineData(MsgProperty.None)]
        [InlineData(MsgProperty.Zip)]
        public void BagIsFramedAndReadBackInPieces(MsgProperty property)
        {
            byte[] packet = ProtocolSetup.Manager.ToBytes(GetObjectsBag(property));
            // Unzipped size is the head, 8 bytes, 400 bytes for the 50 identities at 8 bytes each,
            // and 4 more bytes. With Zip the packet must come out smaller than that.
            int plainLength = MessageHead.HeadLength + 8 + 50 * 8 + 4;
            Assert.True(property == MsgProperty.None ? packet.Length == plainLength : packet.Length < plainLength);

            // the bytes arrive in two receives; nothing is taken before the packet is complete
            List<byte> received = new List<byte>(packet);
            // Keeping only the first 40 bytes acts as a partial receive, so TakePacket must return
            // null. The buffer must still hold those bytes, so that appending the rest completes
            // the packet.
            received.RemoveRange(40, received.Count - 40);
            Assert.Null(UiServerTcpCommunication.TakePacket(received));
            received.AddRange(new List<byte>(packet).GetRange(40, packet.Length - 40));
            UiMessageBag bag = UiServerTcpCommunication.ParseMessageBag(UiServerTcpCommunication.TakePacket(received));

            // TakePacket removes the bytes of the packet it returns, so a buffer that held exactly
            // one packet ends empty.
            Assert.Empty(received);
            Assert.Equal(7, bag.Head.CommandID);
            Assert.Equal(77, bag.Head.SerialNumber);
            Assert.Equal(12, bag.Head.OrderID);
            Assert.True(bag.Head.HasFollowMsg);
            Assert.Equal(5, bag.Head.ServerNO.Value);
            Assert.Equal(property, bag.Head.Property);
            Assert.Equal(UiObjectSaveMode.FullSaveMode, bag.MessageData[0]);
            List<UiObjectIdentity> identities = Assert.IsType<List<UiObjectIdentity>>(bag.MessageData[1]);
            Assert.Equal(50, identities.Count);
            Assert.Equal(UiClassID.Operator, identities[49].ClassId);
        }

        [Fact]
        public void PacketWithBadCheckCodeIsDropped()
        {
            byte[] packet = ProtocolSetup.Manager.ToBytes(GetObjectsBag(MsgProperty.None));
            // Flips the lowest bit of the byte two past the head, which lies inside the body.
            // ParseMessageBag must then return null instead of a bag.
            packet[MessageHead.HeadLength + 2] ^= 1;
            Assert.Null(UiServerTcpCommunication.ParseMessageBag(packet));
        }

        [Fact]
        public void ActionRecordOfParameterTypeTwoIsReadBackInPlace()
        {
            // as the collection server answers an action: each block is length and bytes, whatever the type
            UiMessageBag record = new UiMessageBag(0x2F003, new UiServerNO(5));
            // Twelve values: four ints, then blocks of length 0 with an empty array, length 4 with
            // bytes 1 to 4, and length 4 with four zero bytes, then two times. The parsed bag must
            // keep all twelve and put the 1-to-4 block back at index 7.
            record.MessageData.AddRange(new object[] { 0, 9, 3, 2, 0, new byte[0], 4, new byte[] { 1, 2, 3, 4 }, 4, new byte[4], System.DateTime.Now, System.DateTime.Now });
            UiMessageBag bag = UiServerTcpCommunication.ParseMessageBag(ProtocolSetup.Manager.ToBytes(record));
            Assert.Equal(12, bag.MessageData.Count);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, bag.MessageData[7]);
        }
    }
}
