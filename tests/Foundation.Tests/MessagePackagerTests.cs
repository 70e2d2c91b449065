/*
 * Checks how a MessagePackager rebuilds whole messages from bytes that arrive split or joined, and
 * how it rejects bad ones. Frame builds each test message in the layout that HeadChecker and
 * BodyLengthParser expect. NewPackager sends the bodies from PackageSucceeded and the texts from
 * PackageFailed into two lists, and the tests assert on those lists. The last two tests round-trip
 * the Compress and Uncompress byte extensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelneTro;
using WelneTro.MessagePackaging;
using Xunit;

namespace Foundation.Tests
{
    public class MessagePackagerTests
    {
        // head: 2 bytes marker 0xAA55, 2 bytes body length (the body holds the 4-byte sum check at its end)
        private static MessagePackager<byte[]> NewPackager(List<byte[]> bodies, List<string> failures)
        {
            var packager = new MessagePackager<byte[]>(4, 4);
            // The head is copied only when the marker matches, and null is returned otherwise;
            // that null is how a head such as 11 22 33 44 is rejected.
            packager.HeadChecker = head => head[0] == 0xAA && head[1] == 0x55 ? (byte[])head.Clone() : null;
            // Bytes 2 and 3 are read with the same BitConverter byte order that Frame uses to
            // write them, so the two always agree.
            packager.BodyLengthParser = head => BitConverter.ToUInt16(head, 2);
            packager.PackageSucceeded += (s, e) => bodies.Add(e.MessageBody);
            packager.PackageFailed += (s, e) => failures.Add(e.ToString());
            return packager;
        }

        private static byte[] Frame(params byte[] payload)
        {
            // The length field counts the payload plus the 4-byte sum, so Frame(9) gets length 5.
            var head = new byte[] { 0xAA, 0x55 }.Concat(BitConverter.GetBytes((ushort)(payload.Length + 4))).ToArray();
            // The sum covers the head and the payload as ints: for Frame(9) it is 0xAA + 0x55 + 5
            // + 0 + 9 = 269.
            int sum = head.Concat(payload).Sum(b => b);
            // A frame is therefore 4 + payload + 4 bytes long; Frame() is 8 bytes and carries an
            // empty body.
            return head.Concat(payload).Concat(BitConverter.GetBytes(sum)).ToArray();
        }

        [Fact]
        public void RebuildsMessagesFromSplitAndJoinedReads()
        {
            var bodies = new List<byte[]>();
            var failures = new List<string>();
            var packager = NewPackager(bodies, failures);
            byte[] first = Frame(1, 2, 3, 250), second = Frame(9), third = Frame();
            byte[] stream = first.Concat(second).Concat(third).ToArray();

            // one byte at a time for the first message, then the rest joined in one read
            foreach (byte b in stream.Take(first.Length))
                packager.PackageMessage(new[] { b });
            // This single read holds two whole frames, so one call must raise both of them.
            packager.PackageMessage(stream.Skip(first.Length).ToArray());

            Assert.Empty(failures);
            Assert.Equal(3, bodies.Count);
            // MessageBody is only the payload; the trailing sum that the length field counts has
            // been removed.
            Assert.Equal(new byte[] { 1, 2, 3, 250 }, bodies[0]);
            Assert.Equal(new byte[] { 9 }, bodies[1]);
            Assert.Empty(bodies[2]);
        }

        [Fact]
        public void RejectsBadCheckCodeAndBadHeadThenResumes()
        {
            var bodies = new List<byte[]>();
            var failures = new List<string>();
            var packager = NewPackager(bodies, failures);
            byte[] bad = Frame(1, 2);
            // Only the first byte of the appended sum changes, so the head and the length stay
            // valid while the check fails.
            bad[bad.Length - 4]++;

            packager.PackageMessage(bad);
            // These four bytes lack the AA 55 marker, so HeadChecker returns null and this gives
            // the second failure.
            packager.PackageMessage(new byte[] { 0x11, 0x22, 0x33, 0x44 });
            // A good frame after both rejections must still come out, which shows the packager
            // resumes after a failure.
            packager.PackageMessage(Frame(7));

            Assert.Equal(2, failures.Count);
            Assert.Single(bodies);
            Assert.Equal(new byte[] { 7 }, bodies[0]);
        }

        [Fact]
        public void CompressThenUncompressGivesTheSameBytes()
        {
            // 5000 bytes that repeat 0 to 6 compress well, so the zipped form must come out
            // shorter.
            byte[] data = Enumerable.Range(0, 5000).Select(i => (byte)(i % 7)).ToArray();

            byte[] zipped = data.Compress();
            Assert.NotNull(zipped);
            Assert.True(zipped.Length < data.Length);
            Assert.Equal(data, zipped.Uncompress());
        }

        [Fact]
        public void UncompressOfBytesThatAreNotZippedGivesNull()
        {
            // The bytes 0 to 63 are not compressed data, and Uncompress answers them with null
            // rather than an exception.
            Assert.Null(Enumerable.Range(0, 64).Select(i => (byte)i).ToArray().Uncompress());
        }
    }
}
