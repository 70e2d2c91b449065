using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using SyvoRo.MapControl;
using WelneTro.MapCtrl;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using TestSupport;
using Xunit;

namespace Maps.Tests
{
    /// <summary>
    /// ExportMapTemeplate writes the item count, then per item the binding mark (with the device
    /// point's class and index looked up on the server) and the item data, in the layout
    /// ImportMapTemeplate reads back. MapCanvas.SaveData (WPF) hands it key/data pairs; the test
    /// hands the same pairs to the export's own record writer.
    /// </summary>
    public class MapTemplateExportTests
    {
        /// <summary>
        /// Each record is two list entries: a GraphicItem header that carries the data length, then
        /// the data itself.
        /// </summary>
        private static void AddPair(List<byte[]> saveDatas, string key, byte[] data)
        {
            GraphicItem graItem = new GraphicItem();
            graItem.DateLength = data.Length;
            saveDatas.Add(graItem.GetStructBytes(key));
            saveDatas.Add(data);
        }

        [Fact]
        public void ItemsAndBindingMarksAreWrittenInTheImportLayout()
        {
            UiServerTcpCommunication com = StandIn.Client(StandIn.Start());
            Assert.True(com.OpenWait());

            // The point gets index 4 here; the server assigns its Id when it is inserted under
            // virtual device 8.
            UiNumericPoint point = (UiNumericPoint)UiNameObject.CreateObject(UiClassID.NumericPoint);
            point.Index = 4;
            UiMessageBag insert = new UiMessageBag(1, com.TopLevelServerNO);
            insert.MessageData.Add(new UiObjectIdentity(UiClassID.VirtualDevice, 8));
            insert.MessageData.Add(point);
            // The created object comes back at MessageData[1], and its server-assigned Id goes
            // into the key below.
            UiNameObject created = (UiNameObject)com.SendMessageBagWait(insert).MessageData[1];

            List<byte[]> saveDatas = new List<byte[]>();
            AddPair(saveDatas, (int)UiClassID.NumericPoint + ";" + created.Id + ";0;0", new byte[] { 1, 2, 3 });
            AddPair(saveDatas, (int)UiClassID.VirtualDevice + ";8;" + (int)UiClassID.UiDeviceAlarmTemplateNode + ";6", new byte[] { 4, 5 });
            AddPair(saveDatas, (int)UiClassID.Area + ";2;" + (int)UiClassID.Area + ";17", new byte[] { 6 });
            AddPair(saveDatas, (int)UiClassID.Area + ";2;0;0", new byte[] { 7, 8, 9, 10 });

            BinaryReader reader = Export(saveDatas, com);
            // The first Int32 is the record count: four pairs give 4.
            Assert.Equal(4, reader.ReadInt32());

            // A point record holds the mark, the point's class and index from the server, the data
            // length 3, then the data.
            Assert.Equal((int)MapBindingType.DevicePointBinding, reader.ReadInt32());
            Assert.Equal((int)UiClassID.NumericPoint, reader.ReadInt32());
            Assert.Equal(4, reader.ReadInt32());
            Assert.Equal(3, reader.ReadInt32());
            Assert.Equal(new byte[] { 1, 2, 3 }, reader.ReadBytes(3));

            // An alarm record holds only the fourth key part (6) between the mark and the length.
            Assert.Equal((int)MapBindingType.AlarmBinding, reader.ReadInt32());
            Assert.Equal(6, reader.ReadInt32());
            Assert.Equal(2, reader.ReadInt32());
            Assert.Equal(new byte[] { 4, 5 }, reader.ReadBytes(2));

            // The 17 is the fourth key part; the length 1 follows it.
            Assert.Equal((int)MapBindingType.ObjectPropertyBinding, reader.ReadInt32());
            Assert.Equal(17, reader.ReadInt32());
            Assert.Equal(1, reader.ReadInt32());
            Assert.Equal(new byte[] { 6 }, reader.ReadBytes(1));

            // A 0;0 key writes just the mark and the length, with no extra ints.
            Assert.Equal((int)MapBindingType.GeneralBinding, reader.ReadInt32());
            Assert.Equal(4, reader.ReadInt32());
            Assert.Equal(new byte[] { 7, 8, 9, 10 }, reader.ReadBytes(4));
            // The reader must stand at the end, so nothing was written after the four records.
            Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
        }

        [Fact]
        public void APointTheServerDoesNotFindKeepsItsMark()
        {
            UiServerTcpCommunication com = StandIn.Client(StandIn.Start());
            Assert.True(com.OpenWait());

            List<byte[]> saveDatas = new List<byte[]>();
            AddPair(saveDatas, (int)UiClassID.NumericPoint + ";999;0;0", new byte[] { 1 });
            AddPair(saveDatas, (int)UiClassID.Area + ";2;0;0", new byte[] { 2, 3 });

            BinaryReader reader = Export(saveDatas, com);
            Assert.Equal(2, reader.ReadInt32());
            Assert.Equal((int)MapBindingType.DevicePointBinding, reader.ReadInt32());
            // The server finds no point with Id 999, so its class and index are written as -1 and
            // -1 and the record still follows.
            Assert.Equal(-1, reader.ReadInt32());
            Assert.Equal(-1, reader.ReadInt32());
            Assert.Equal(1, reader.ReadInt32());
            Assert.Equal(new byte[] { 1 }, reader.ReadBytes(1));
            Assert.Equal((int)MapBindingType.GeneralBinding, reader.ReadInt32());
            Assert.Equal(2, reader.ReadInt32());
            Assert.Equal(new byte[] { 2, 3 }, reader.ReadBytes(2));
        }

        // Runs the export's own write step over the records and reads back what it wrote.
        private static BinaryReader Export(List<byte[]> saveDatas, UiServerTcpCommunication com)
        {
            MemoryStream written = null;
            ManualResetEvent done = new ManualResetEvent(false);
            // The method is looked up by name, so if it is renamed, write is null and Invoke
            // fails.
            MethodInfo write = typeof(ExportMapTemeplate).GetMethod("writeMapTemeplateData", BindingFlags.Instance | BindingFlags.NonPublic);
            // The write step reports completion through this callback, and the test waits for it
            // for up to 5 seconds.
            Action<MemoryStream> end = stream => { written = stream; done.Set(); };
            Assert.True((bool)write.Invoke(new ExportMapTemeplate(), new object[] { saveDatas, com, new MemoryStream(), end }));
            Assert.True(done.WaitOne(5000));
            com.Close();

            // ToArray still works on a closed MemoryStream and gives a fresh stream that is read
            // from position 0.
            return new BinaryReader(new MemoryStream(written.ToArray()));
        }
    }
}
