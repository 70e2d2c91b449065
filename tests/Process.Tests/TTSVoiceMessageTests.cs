/*
 * Round-trip tests for the process-message codecs. Each codec gets a bag that carries its own
 * command ID and sample values, and it writes that bag to a stream. The codec must then parse the
 * written body back into the same list of values, in the same order.
 */
using System.Collections.Generic;
using System.IO;
using WelneTro.BaseProcessIsolationMessage;
using WelneTro.TTSVoiceMessage;
using Xunit;

namespace Process.Tests
{
    public class TTSVoiceMessageTests
    {
        /// <summary>
        /// Each row pairs a codec with the values its bag carries, in the order the codec writes
        /// them. The rows cover plain and non-ASCII strings, an empty string, negative ints and
        /// both booleans.
        /// </summary>
        public static IEnumerable<object[]> Codecs()
        {
            yield return new object[] { new ProcessMessageBag0x50001(), new object[] { "alarm-1", 3, "门禁 3 被强行打开", -1 } };
            yield return new object[] { new ProcessMessageBag0x50002(), new object[] { "alarm-1" } };
            yield return new object[] { new ProcessMessageBag0x50003(), new object[] { 1, -4 } };
            yield return new object[] { new ProcessMessageBag0x60001(), new object[] { "" } };
            yield return new object[] { new ProcessMessageBag0x60002(), new object[] { true } };
            yield return new object[] { new ProcessMessageBag0x60003(), new object[] { false } };
            yield return new object[] { new ProcessMessageBag0x60004(), new object[] { "Voice A", "Voice B" } };
        }

        [Theory]
        [MemberData(nameof(Codecs))]
        public void CodecReadsBackWhatItWrites(IProcessMessage codec, object[] data)
        {
            ProcessMessageBag bag = new ProcessMessageBag(codec.GetCommandID());
            bag.MessageData.AddRange(data);
            MemoryStream stream = new MemoryStream();
            codec.ToBytes(bag, stream);

            // ParseBody gets the source bag's head and only the bytes that ToBytes wrote. The
            // comparison below therefore holds only if reading takes fields in the same order and
            // types as writing.
            ProcessMessageBag back = codec.ParseBody(bag.Head, stream.ToArray());

            Assert.Equal(new List<object>(data), back.MessageData);
        }
    }
}
