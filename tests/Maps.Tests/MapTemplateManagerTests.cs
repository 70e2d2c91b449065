using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using SyvoRo.Common.NameObjectViewAbout;
using SyvoRo.MapControl;
using WelneTro.MapCtrl;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiObject;
using TestSupport;
using Xunit;

namespace Maps.Tests
{
    /// <summary>
    /// SetMap lists the templates of Config\MapTemplate\MapTemplateConfig.xml; applying one (003
    /// MapTemplateManager) first removes the map's cells on the server, one delete message per
    /// cell, and goes on to load the template once all are answered.
    /// </summary>
    public class MapTemplateManagerTests
    {
        private static List<MapSimpleData> GetCells(UiServerTcpCommunication com, int areaId)
        {
            // The request carries the class and the id, and the answer holds the cell list at
            // MessageData[2].
            UiMessageBag get = new UiMessageBag(0x000A0007, com.TopLevelServerNO);
            get.MessageData.Add((int)UiClassID.Area);
            get.MessageData.Add(areaId);
            return (List<MapSimpleData>)com.SendMessageBagWait(get).MessageData[2];
        }

        [Fact]
        public void OldCellsAreDeletedBeforeTheTemplateLoads()
        {
            UiServerTcpCommunication com = StandIn.Client(StandIn.Start());
            Assert.True(com.OpenWait());
            UiMessageBag insert = new UiMessageBag(1, com.TopLevelServerNO);
            insert.MessageData.Add(new UiObjectIdentity(UiClassID.Server, com.TopLevelServerNodeID));
            insert.MessageData.Add(UiNameObject.CreateObject(UiClassID.Area));
            // The server assigns the new area's Id, and both cells are saved under that Id.
            int areaId = ((UiNameObject)com.SendMessageBagWait(insert).MessageData[1]).Id;
            // One key is unbound and one is bound to the area itself, so the deletion has to
            // remove both kinds of cell.
            foreach (string key in new[] { "-1;-1;-1;-1", (int)UiClassID.Area + ";" + areaId + ";0;0" })
            {
                GraphicItem head = new GraphicItem().GetStringToStruct(key);
                // DateLength 2 matches the two data bytes saved with each header.
                head.DateLength = 2;
                UiMessageBag save = new UiMessageBag(0x000A0009, com.TopLevelServerNO);
                // The save message carries the class, the id, the header's index bytes and the
                // data, in that order.
                save.MessageData.AddRange(new object[] { (int)UiClassID.Area, areaId, head.GetIndexBytes(true), new byte[] { 1, 2 } });
                com.SendMessageBagWait(save);
            }
            // Two cells here show that both saves arrived before the deletion starts.
            Assert.Equal(2, GetCells(com, areaId).Count);

            ManualResetEvent done = new ManualResetEvent(false);
            MethodInfo delete = typeof(MapTemplateManager).GetMethod("DeleteOldCellData", BindingFlags.Instance | BindingFlags.NonPublic);
            // Single is the shared manager instance; the Action passed in sets the event once the
            // deletion has finished.
            delete.Invoke(MapTemplateManager.Single, new object[] { UiClassID.Area, areaId, com, new Action(() => done.Set()) });
            Assert.True(done.WaitOne(5000));
            Assert.Empty(GetCells(com, areaId));
            com.Close();
        }

        [Fact]
        public void TheShippedTemplateIsListedForModbusDevices()
        {
            List<MapTemplateConfigInfo> templates = MapTemplateManager.Single.GetMapTemplateConfig(0);
            Assert.NotEmpty(templates);
            Assert.True(File.Exists(templates[0].MapImageFile));
            byte[] template = File.ReadAllBytes(templates[0].MapTemplateFile);
            // A template file starts with its template type as an Int32, and the device class
            // follows at offset 4.
            Assert.Equal((int)MapTemeplateType.DeviceType, BitConverter.ToInt32(template, 0));
            Assert.Equal((int)UiClassID.UiModbusTcpDevice, BitConverter.ToInt32(template, 4));
        }
    }
}
