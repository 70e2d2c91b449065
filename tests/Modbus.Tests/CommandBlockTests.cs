/*
 * Calls BaseDeviceCommunication's private GetCommandBlockInfoList through reflection on a
 * dictionary of point relations. It reads each returned block's properties by name, since the
 * block type is not used directly. The asserts show how points merge into blocks, how each block
 * keeps its conversion type, and what an auto-upload point does at the front.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using SyvoRo.ModbusCollectionServer.DeviceCommunication;
using VCom.Windows.Common;
using Xunit;

namespace Modbus.Tests
{
    public class CommandBlockTests
    {
        private static DevicePointRelationInfo Point(int start, int count, int command)
        {
            return new DevicePointRelationInfo() { StartAddress = start, AddressCount = count, ReadCommand = command };
        }

        private static object Get(object block, string name)
        {
            return block.GetType().GetProperty(name).GetValue(block);
        }

        [Fact]
        public void PointsMergeIntoBlocksOfAtMost120RegistersAndSplitAtGapsAndCommands()
        {
            // Points 1 and 2 together would span 130 registers, more than 120, so point 2 starts a
            // new block at 100. Point 3 extends that block to 100 + 32, and point 4 repeats
            // registers 130 and 131 without growing it. Point 5 at 200 leaves a gap after 132, and
            // point 6 uses command 4.
            Dictionary<int, DevicePointRelationInfo> points = new Dictionary<int, DevicePointRelationInfo>()
            {
                { 1, Point(0, 100, 3) },
                { 2, Point(100, 30, 3) },   // 130 registers: a new block
                { 3, Point(130, 2, 3) },
                { 4, Point(130, 2, 3) },    // a second point on the same registers is read once
                { 5, Point(200, 1, 3) },    // gap
                { 6, Point(201, 1, 4) },    // other command
            };
            // A private instance method looked up by name returns null if it is renamed.
            MethodInfo method = typeof(BaseDeviceCommunication).GetMethod("GetCommandBlockInfoList", BindingFlags.Instance | BindingFlags.NonPublic);
            IList blocks = (IList)method.Invoke(new BaseDeviceCommunication(), new object[] { points });

            List<string> result = new List<string>();
            foreach (object block in blocks)
            {
                result.Add(string.Format("{0}:{1}+{2}", Get(block, "ReadCommand"), Get(block, "StartAddress"), Get(block, "AddressCount")));
            }
            // Each entry has the form command:start+count, in the order of the blocks.
            Assert.Equal(new[] { "3:0+100", "3:100+32", "3:200+1", "4:201+1" }, result);
        }

        private static IList Blocks(Dictionary<int, DevicePointRelationInfo> points)
        {
            MethodInfo method = typeof(BaseDeviceCommunication).GetMethod("GetCommandBlockInfoList", BindingFlags.Instance | BindingFlags.NonPublic);
            // This is the same reflective call as in the first test, shared by the second one.
            return (IList)method.Invoke(new BaseDeviceCommunication(), new object[] { points });
        }

        [Fact]
        public void EachBlockKeepsItsOwnConversionTypeAndALeadingAutoUploadPointMakesNoEmptyBlock()
        {
            DevicePointRelationInfo first = Point(0, 2, 3);
            // The two float points have a gap between registers 2 and 10, so they fall into
            // separate blocks, and each block must carry its own point's conversion type.
            first.ConversionType = DataConversionType.Float_InvertByte_InvertWord;
            DevicePointRelationInfo second = Point(10, 2, 3);
            second.ConversionType = DataConversionType.Float_NoChange_InvertWord;
            IList blocks = Blocks(new Dictionary<int, DevicePointRelationInfo>() { { 1, first }, { 2, second } });
            Assert.Equal(DataConversionType.Float_InvertByte_InvertWord, Get(blocks[0], "ConversionType"));
            Assert.Equal(DataConversionType.Float_NoChange_InvertWord, Get(blocks[1], "ConversionType"));

            DevicePointRelationInfo auto = Point(0, 1, 3);
            auto.IsAutoUploadData = true;
            // With the auto-upload point first, the result must still be two blocks, and the first
            // one must have read command 3.
            blocks = Blocks(new Dictionary<int, DevicePointRelationInfo>() { { 1, auto }, { 2, Point(5, 1, 3) } });
            Assert.Equal(2, blocks.Count);
            Assert.Equal(3, Get(blocks[0], "ReadCommand"));
        }
    }
}
