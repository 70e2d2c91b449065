/*
 * Imports saved map templates into a map editor. A template is a flat byte array with these parts:
 * an Int32 kind, a header that depends on the kind, then a chain of binding records. Each record
 * is an Int32 binding type, the binding's own Int32 fields, and an Int32 length followed by that
 * many bytes of item data. The public loaders check the kind against the target object, open an
 * edit window where needed, and start loadMapTemeplateBingdingType at the first record.
 * loadMapData loads one item and calls back into the dispatcher for the next record until the
 * bytes run out, then runs the caller's completion action. Device-point records wait for a server
 * reply, so the chain can finish after the public method has returned; the fields hold the
 * template kind and the grouping count across that chain, and an import started meanwhile would
 * overwrite them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Media.Imaging;
using SyvoRo.Data;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using WelneTro.MapCtrl;
using VCom.Windows;
using WelneTro.MessageCommonStruct;
using WelneTro.Utility.MultiLanguage;



namespace SyvoRo.MapControl
{
    public class ImportMapTemeplate
    {
        /// <summary>
        /// Items loaded so far. It is cleared when a selection import starts and when m_Count
        /// reaches m_LoadCellCount.
        /// </summary>
        List<MapItem> m_LoadSuressMapItem=new List<MapItem>();
        /// <summary>
        /// Kind of template being imported. Each public loader sets it before parsing, and
        /// loadMapData reads it to decide whether record bindings are kept.
        /// </summary>
        MapTemeplateType m_TemeplateType;
        /// <summary>
        /// Number of cells that a selection template says belong together, read from offset 4 of a
        /// selection file. m_Count is compared with it to know when the loaded items form a
        /// complete group.
        /// </summary>
        int m_LoadCellCount;
        /// <summary>
        /// Running weight of the items loaded in the current group: 2 for a customize base cell
        /// that is not a curve view, 1 for other items and 0 for customize cells.
        /// </summary>
        int m_Count;

        /// <summary>
        /// Reads the whole file into memory and passes it to the stream overload, so the file is
        /// closed before any parsing or server traffic starts. A missing file returns false without
        /// a message.
        /// </summary>
        public bool LoadMapTemeplateData(string filePath, UiObjectIdentity identity, ShowMapControl showMap, UiServerTcpCommunication com)
        {
            if (!File.Exists(filePath))
            {
                return false;
            }
            FileStream stream = File.Open(filePath, FileMode.Open);
            int length = (int)stream.Length;
            Byte[] allData = new Byte[length];
            stream.Read(allData, 0, length);
            MemoryStream vissibileData = new MemoryStream(allData);
            stream.Close();
            return LoadMapTemeplateData(vissibileData, identity, showMap, com);
        }

        /// <summary>
        /// Imports a device template from disk straight into the map already shown, without opening
        /// an edit window. The kind is forced to DeviceType whatever offset 0 holds, and the Int32s
        /// at offsets 4, 8 and 12 are skipped, so records start at offset 16.
        /// </summary>
        public bool LoadLoacalMapTemeplateData(string filePath, UiObjectIdentity identity, ShowMapControl showMap, UiServerTcpCommunication com, bool isSave=true)
        {
            if (!File.Exists(filePath))
            {
                return false;
            }
            FileStream stream = File.Open(filePath, FileMode.Open);
            int length = (int)stream.Length;
            Byte[] allData = new Byte[length];
            stream.Read(allData, 0, length);
            MemoryStream vissibileData = new MemoryStream(allData);
            stream.Close();
            if (allData.Length == 0)
            {
                return false;
            }
            Int32 type = BitConverter.ToInt32(allData, 0);
            m_TemeplateType = MapTemeplateType.DeviceType;
            // The target must derive from the WS class; otherwise the user is told and nothing is
            // loaded.
            if (!UiNameObject.IsDerivedFrom(identity.ClassId, UiClassID.WS))
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ImportMapTemeplate.DeviceTemeplate"));
                return false;
            }
            Int32 index = 4;

            // Only the synchronous part of the load is guarded. An exception while reading the
            // header or the first records returns false, but records parsed later inside a server
            // reply handler are outside this try.
            try
            {
                Int32 length2 = BitConverter.ToInt32(allData, index);
                index += 4;
                Int32 alarmKeyId = BitConverter.ToInt32(allData, index);
                index += 4;
                Int32 bindType = BitConverter.ToInt32(allData, index);
                index += 4;
                // When the chain ends, the map is switched to background drawing after the full
                // redraw that loadMapData has just done.
                loadMapTemeplateBingdingType(allData, identity, index, showMap.MapCtrl, com, ()=>{
                    showMap.MapCtrl.UiMapCanvas.UseDrawMethods(ShowModel.Background);
                });
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Dispatches on the Int32 kind at offset 0. Any other kind, selection templates included,
        /// returns false with no message. A true result only means the load was started, because
        /// the parsing runs later in the edit window's callback.
        /// </summary>
        public bool LoadMapTemeplateData(MemoryStream stream, UiObjectIdentity identity, ShowMapControl showMap, UiServerTcpCommunication com, Action<bool> saveFinish=null)
        {
            Byte[] allData = stream.ToArray();
            if (allData.Length == 0)
            {
                return false;
            }

            Int32 index = 0;
            Int32 type = BitConverter.ToInt32(allData, index);

            bool returnValue = false;
            switch (type)
            {
                case (Int32)MapTemeplateType.AreaOrAreaGroupType:
                    m_TemeplateType = MapTemeplateType.AreaOrAreaGroupType;
                    // Area templates may only be imported onto an Area or AreaGroup object.
                    if (identity.ClassId != UiClassID.Area && identity.ClassId != UiClassID.AreaGroup)
                    {
                        UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ImportMapTemeplate.AreaAndAreaGroupTemeplate"));
                        return false;
                    }

                    returnValue = loadAreaOrAreaGroupMapTemeplateData(allData, identity, showMap, com);
                    break;
                case (Int32)MapTemeplateType.DeviceType:
                    m_TemeplateType = MapTemeplateType.DeviceType;
                    if (!UiNameObject.IsDerivedFrom(identity.ClassId, UiClassID.WS))
                    {
                        UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ImportMapTemeplate.DeviceTemeplate"));
                        return false;
                    }
                    returnValue = loadDeviceMapTemeplateData(allData, identity, showMap, com, saveFinish);

                    break;
            }
            return returnValue;
        }

        /// <summary>
        /// Imports a selection template into an edit control that is already open and adds its
        /// items to the current map. The layout is the kind at offset 0, the cell count at offset 4
        /// and records from offset 8.
        /// </summary>
        public bool LoadSelectMapItemsTemeplateData(string filePath, EditeMapControl editMapCtrl,  UiObjectIdentity identity, UiServerTcpCommunication com)
        {
            if (!File.Exists(filePath))
            {
                return false;
            }
            FileStream stream = File.Open(filePath, FileMode.Open);
            int length = (int)stream.Length;
            Byte[] allData = new Byte[length];
            stream.Read(allData, 0, length);
            // An empty file is rejected before the header is read. A file shorter than 8 bytes
            // makes the header reads in BitConverter throw.
            if (allData.Length == 0)
            {
                stream.Close();
                return false;
            }

            Int32 index = 0;
            Int32 type = BitConverter.ToInt32(allData, index);
            index += 4;
            m_LoadCellCount = BitConverter.ToInt32(allData, index);
            index += 4;

            if (type != (Int32)MapTemeplateType.SelectsType)
            {
                stream.Close();
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ImportMapTemeplate.SeletesTemeplate"));
                return false;
            }
            m_TemeplateType = MapTemeplateType.SelectsType;
            // Starts a new group, so items from an earlier import are neither counted nor combined
            // with these.
            m_LoadSuressMapItem.Clear();
            m_Count = 0;

            loadMapTemeplateBingdingType(allData, identity, index, editMapCtrl.mMapCtrl, com, null);
            // Items still in the list here are those not yet combined, because a group that
            // reached m_LoadCellCount was already cleared inside loadMapData. Removing and
            // re-adding each one, with its customize cells and default cell, moves them to the end
            // of the canvas children. Records behind a device-point binding load only when the
            // server answers, so they are not in the list yet and are not moved.
            foreach (MapItem item in m_LoadSuressMapItem)
            {
                editMapCtrl.mMapCtrl.UiMapCanvas.Children.Remove(item);
                if (item is MapCustomizeBaseCell)
                {
                    foreach (MapCustomizeCell temp in (item as MapCustomizeBaseCell).CustomizeCellList)
                    {
                        editMapCtrl.mMapCtrl.UiMapCanvas.Children.Remove(temp);
                    }
                    editMapCtrl.mMapCtrl.UiMapCanvas.Children.Remove((item as MapCustomizeBaseCell).DefaultCell);
                }
            }
            foreach (MapItem item in m_LoadSuressMapItem)
            {
                editMapCtrl.mMapCtrl.UiMapCanvas.Children.Add(item);
                if (item is MapCustomizeBaseCell)
                {
                    foreach (MapCustomizeCell temp in (item as MapCustomizeBaseCell).CustomizeCellList)
                    {
                        editMapCtrl.mMapCtrl.UiMapCanvas.Children.Add(temp);
                    }
                    editMapCtrl.mMapCtrl.UiMapCanvas.Children.Add((item as MapCustomizeBaseCell).DefaultCell);
                }
            }
            stream.Close();
            return true;
        }

        /// <summary>
        /// Skips the Int32 at offset 4, asks the map for its edit window, and parses records from
        /// offset 8 once that window is ready. The result is true whenever the inputs are non-null,
        /// before any record has been parsed.
        /// </summary>
        bool loadAreaOrAreaGroupMapTemeplateData(byte[] allData, UiObjectIdentity identity,ShowMapControl showMap, UiServerTcpCommunication tcpcom)
        {
            if (allData==null || showMap==null)
            {
                return false;
            }

            Int32 index = 4;
            Int32 alarmKeyId = BitConverter.ToInt32(allData, index);
            index += 4;

            EditeMapControl editControl = null;
            // editControl is assigned from the return value and read inside the callback, so the
            // callback must run after GetShowEditMapWindow has returned.
            editControl = showMap.GetShowEditMapWindow(()=>{
                loadMapTemeplateBingdingType(allData, identity, index, editControl.mMapCtrl, tcpcom,null);
            }, true);
            return true;
        }

        #region Device
        /// <summary>
        /// Opens the edit window, fetches the target device from the server and checks the
        /// template's device class before parsing records. The Boolean result only reports that the
        /// window was requested. saveFinish carries the real outcome: it gets false on any failure,
        /// and otherwise it becomes the edit control's Finish callback just before SaveMap.
        /// </summary>
        bool loadDeviceMapTemeplateData(byte[] allData, UiObjectIdentity identity, ShowMapControl showMap, UiServerTcpCommunication comm, Action<bool> saveFinish=null)
        {
            if (allData == null || showMap==null)
            {
                return false;
            }

            // Device header: a class id at offset 4, a device index at 8 and one more Int32 at 12,
            // with records from 16. The callbacks below capture index and advance it inside the
            // reply handler.
            Int32 index = 4; 
            EditeMapControl editControl = null;
            editControl = showMap.GetShowEditMapWindow(delegate()
            {
                // editControl can still be null if this callback runs before GetShowEditMapWindow
                // returns; the import then reports failure instead of parsing.
                if (editControl == null)
                {
                    if (saveFinish != null)
                    {
                        saveFinish(false);
                    }
                    return;
                }
                // The target object's tree node is attached so that binding dialogs opened later
                // in this editor start from it.
                editControl.TabTreeData = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.GetNode(comm.TopLevelServerNodeID, identity.ClassId, identity.Id);
                var task = comm;
                // Requests the target object with all its attributes. The reply is expected to
                // carry the object list at MessageData[1].
                UiMessageBag bag = new UiMessageBag(UiMessageTypeDef.UiGetListNameObjectRequest, task.TopLevelServerNO);
                bag.MessageData = new List<object>();
                bag.MessageData.Add(UiObjectSaveMode.ObjectAllAttributes);
                List<UiObjectIdentity> objs = new List<UiObjectIdentity>();
                objs.Add(new UiObjectIdentity(identity.ClassId, identity.Id));
                bag.MessageData.Add(objs);
                task.SendMessageBag(bag, delegate(UiServerTcpCommunication com, UiMessageBag msgResponse, UiMessageBag msgRequest)
                {
                    if (msgResponse != null && msgResponse != null && msgResponse.MessageData.Count > 1)
                    {
                        List<UiNameObject> devicePoints = msgResponse.MessageData[1] as List<UiNameObject>;
                        if (devicePoints != null && devicePoints.Count > 0)
                        {
                            UiDeviceBase device = devicePoints[0] as UiDeviceBase;
                            if (device != null)
                            {
                                // Only the class id is compared with the live device. The index at
                                // offset 8 is read to move past it.
                                int tempclassId = BitConverter.ToInt32(allData, index);
                                index += 4;
                                int tempindex = BitConverter.ToInt32(allData, index);
                                index += 4;
                                if (tempclassId == (int)device.ObjectClassId)
                                {
                                    int temp = BitConverter.ToInt32(allData, index);
                                    index += 4;
                                    // Records are applied to the edit window's map, and the
                                    // completion action saves it, so a successful import is
                                    // written back at once.
                                    loadMapTemeplateBingdingType(allData, identity, index, editControl.mMapCtrl, comm, delegate()
                                    {
                                        editControl.Finish = saveFinish;
                                        editControl.SaveMap();
                                    });
                                }
                                else
                                {
                                    string meg = MultiLanguageHelper.GetMultiLanguage("ImportMapTemeplate.DeviceClassError");
                                    // saveFinish(false) is reported only after the user closes the
                                    // message box.
                                    UiMessageBox.ShowDialog(meg, delegate(DialogResult result)
                                    {
                                        if (saveFinish != null)
                                        {
                                            saveFinish(false);
                                        }
                                    });
                                }
                                // Returning here keeps the failure report below from firing once a
                                // device was found.
                                return;
                            }
                        }
                    }
                    // Reached when the reply is null or too short, or holds no device.
                    if (saveFinish != null)
                    {
                        saveFinish(false);
                    }
                });
            }, false);
            return true;
        }

        /// <summary>
        /// Reads the binding type at index and dispatches to the matching reader, which consumes
        /// that binding's fields and then the item data. An unknown type ends the chain: nothing
        /// more is loaded and loadEnd is never called.
        /// </summary>
        void loadMapTemeplateBingdingType(byte[] allData, UiObjectIdentity identity, int index, MapCtrlEx editControl, UiServerTcpCommunication maincom,Action loadEnd)
        {
            Int32 type = BitConverter.ToInt32(allData, index);
            index += 4;
            switch ((MapBindingType)type)
            {
                case MapBindingType.AlarmBinding:
                    loadAlarmBinding(index, allData, identity, editControl, maincom,loadEnd);
                    break;
                case MapBindingType.DevicePointBinding:
                    loadDevicepointBinding(index, allData, identity, editControl, maincom, loadEnd);
                    break;
                case MapBindingType.GeneralBinding:
                    loadGenelBinding(index, allData, identity, editControl, maincom, loadEnd);
                    break;
                case MapBindingType.ObjectPropertyBinding:
                    loadPropertyBinding(index, allData, identity, editControl, maincom, loadEnd);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Loads one item from a length-prefixed block. Example: at index 16 with length 40, the
        /// length sits at 16 to 19, the item bytes are 20 to 59 and the next record starts at 60. A
        /// negative length, or one running past the end, stops the chain without calling loadEnd.
        /// </summary>
        void loadMapData(byte[] allData, int index, MapCtrlEx editControl, GraphicItem graphic, UiObjectIdentity identity, UiServerTcpCommunication com, Action loadEnd)
        {
            MapItem loadItem = null;
            Int32 length = BitConverter.ToInt32(allData, index);
            index += 4;
            if (length < 0 || length > allData.Length - index)
            {
                return;
            }
            // Bindings are kept only for device templates. Every other kind loads its items
            // unbound, with all four ids -1, whatever the record's binding said.
            if (m_TemeplateType!=MapTemeplateType.DeviceType)
            {
                graphic = new GraphicItem();
                graphic.ChildClassID = -1;
                graphic.ChildID = -1;
                graphic.AttributeID = -1;
                graphic.AttributeClassID = -1;
            }

            BitmapSource _source = null;

            Byte[] itemData = new Byte[length];
            Array.Copy(allData, index, itemData, 0, itemData.Length);
            index += length;

            if (_source != null)
            {
                try
                {
                    MapItemImage item = new MapItemImage(editControl.UiMapCanvas);
                    item.IndexID = 0;
                    item.IsChange = true;
                    item.AddImage(_source);
                    editControl.UiMapCanvas.LoadData(graphic.GetBytes(), item, itemData);
                    loadItem = item;
                }
                catch
                {
                    
                }
            }
            else
            {
                try
                {
                    // The canvas builds the item from the graphic bytes and the item data.
                    MapItem item = editControl.UiMapCanvas.LoadData(graphic.GetBytes(), itemData);
                    loadItem = item;
                    if (item!= null)
                    {
                        item.IndexID = 0;
                        item.IsChange = true;
                        // A plain image item gets the key of a newly created GraphicItem.
                        if (item.GetType() == typeof(MapItemImage))
                        {
                            GraphicItem temp = new GraphicItem();
                            item.Key = temp.GetStringKey();
                        }

                    }
                    else
                    {
                        // When the canvas cannot build an item from the data, a self-drawn image
                        // on a transparent canvas is loaded with the same data, so the record
                        // still yields an item.
                        MapItemImage tempItem = new MapItemImage(editControl.UiMapCanvas);
                        tempItem.IndexID = 0;
                        tempItem.IsChange = true;
                        tempItem.IsSelfDraw = true;
                        tempItem.AddImage(MapCanvas.GetTransparentCanvas());
                        editControl.UiMapCanvas.LoadData(graphic.GetBytes(), tempItem, itemData);
                        loadItem = tempItem;
                    }
                }
                catch
                {
                }
            }
            // Parses the next record before this item is counted. With synchronous records the
            // items therefore enter the group list from the last record back to the first.
            if (index < allData.Length)
            {
                loadMapTemeplateBingdingType(allData, identity, index, editControl, com,loadEnd);
            }
            else
            {
                // End of data: redraw everything and run the caller's completion action.
                editControl.UiMapCanvas.UseDrawMethods(ShowModel.All);
                if (loadEnd != null)
                {
                    loadEnd();
                }
            }
            // Customize cells are not tracked on their own; the selection import reaches them
            // through their base cell's CustomizeCellList.
            if (loadItem != null && !(loadItem is MapCustomizeCell))
            {
                m_LoadSuressMapItem.Add(loadItem);
                // Example: with m_LoadCellCount 3, a customize base cell (2) plus one plain item
                // (1) completes the group.
                if (loadItem is MapCustomizeBaseCell && !(loadItem is MapCurveView))
                {
                    m_Count += 2;
                }
                else
                {
                    m_Count += 1;
                }
                // m_LoadCellCount is set only by selection imports. While it is 0 the count, which
                // is at least 1 after an increment, never matches, so other imports are not
                // grouped.
                if (m_Count == m_LoadCellCount)
                {
                    // The complete group is combined into one unit and redrawn, and the group
                    // state is reset for the next group.
                    editControl.UiMapCanvas.Combination(m_LoadSuressMapItem);
                    editControl.UiMapCanvas.UseDrawMethods(ShowModel.All);
                    m_LoadSuressMapItem.Clear();
                    m_LoadCellCount = 0;
                    m_Count = 0;
                }
            }
        }
        /// <summary>
        /// Alarm record: one Int32 alarm key, then item data. The item is bound to the target
        /// object, with the key as a Bit attribute.
        /// </summary>
        void loadAlarmBinding(int index, byte[] allData, UiObjectIdentity identity, MapCtrlEx editControl, UiServerTcpCommunication com, Action loadEnd)
        {
            Int32 alarmKeyId = BitConverter.ToInt32(allData, index);
            GraphicItem graphic = new GraphicItem();
            graphic.ChildClassID = (int)identity.ClassId;
            graphic.ChildID = identity.Id;
            graphic.AttributeClassID = (int)UiClassID.Bit;
            graphic.AttributeID = alarmKeyId;


            index += 4;
            loadMapData(allData, index, editControl, graphic, identity, com,loadEnd);
        }

        /// <summary>
        /// Device-point record: the point's class id and index, then item data. The target's
        /// device-point sub-objects, derived classes included, are read from the server, and the
        /// item is bound to the one with the same class id and index. Loading, and with it every
        /// later record, waits for the reply; without a connection nothing more is loaded.
        /// </summary>
        void loadDevicepointBinding(int index, byte[] allData, UiObjectIdentity identity, MapCtrlEx editControl, UiServerTcpCommunication maincom, Action loadEnd)
        {
            UiMessageBag bag = new UiMessageBag(UiMessageCommonStructID.OBJECT_READ, maincom.TopLevelServerNO);
            bag.MessageData.Add(UiObjectSaveMode.ObjectAllAttributes);
            bag.MessageData.Add(new UiObjectIdentity(identity.ClassId, identity.Id));
            List<GetSpecialSubObjectsType> list = new List<GetSpecialSubObjectsType>();
            list.Add(new GetSpecialSubObjectsType() { ClassID = UiClassID.DevicePoint, IsDerivedClass = true });
            bag.MessageData.Add(list);
            var task = maincom;
            // Shared across reply parts so that the fallback below knows a match was already
            // loaded.
            bool iscanLoad = false;
            // Both fields are read before the request is sent, so index already points at the item
            // data when the reply handler uses it.
            Int32 devicepointClassId = BitConverter.ToInt32(allData, index);
            index += 4;
            int devicepointIndex = BitConverter.ToInt32(allData, index);
            index += 4;
            if (task != null)
            {
                task.SendMessageBag(bag, delegate(UiServerTcpCommunication com, UiMessageBag responseMsg, UiMessageBag requestMsg)
                {
                    if (responseMsg != null)
                    {
                        if (responseMsg.MessageData.Count > 2)
                        {
                            // The device-point list is expected at MessageData[2].
                            List<UiNameObject> devicePoints = responseMsg.MessageData[2] as List<UiNameObject>;
                            if (devicePoints != null)
                            {
                                foreach (var nameObj in devicePoints)
                                {
                                    UiDevicePoint devicePoint = nameObj as UiDevicePoint;
                                    if (devicePoint != null && devicepointClassId == (int)devicePoint.ObjectClassId && devicepointIndex == devicePoint.Index)
                                    {
                                        GraphicItem graphic = new GraphicItem();
                                        graphic.ChildClassID = (int)devicePoint.ObjectClassId;
                                        graphic.ChildID = devicePoint.Id;
                                        // A device-point binding has no attribute, so these ids
                                        // are 0 rather than the -1 used for unbound items.
                                        graphic.AttributeClassID = 0;
                                        graphic.AttributeID = 0;
                                        loadMapData(allData, index, editControl, graphic, identity, maincom, loadEnd);
                                        iscanLoad = true;
                                        return;
                                    }
                                }
                            }
                        }
                        // A reply can arrive in several parts. Only the last part, and only if no
                        // part matched, loads the item unbound, so the chain still goes on.
                        if (!responseMsg.Head.HasFollowMsg && !iscanLoad)
                        {
                            GraphicItem graphic = new GraphicItem();
                            graphic.ChildClassID = -1;
                            graphic.ChildID = -1;
                            graphic.AttributeClassID = -1;
                            graphic.AttributeID = -1;
                            loadMapData(allData, index, editControl, graphic, identity, maincom, loadEnd);
                        }
                    }
                });
            }

        }

        /// <summary>
        /// The record holds one attribute id: the item is bound to that property of the target
        /// object, under the key the server's property pushes (0x1F007) carry.
        /// </summary>
        void loadPropertyBinding(int index, byte[] allData, UiObjectIdentity identity, MapCtrlEx editControl, UiServerTcpCommunication com, Action loadEnd)
        {
            GraphicItem graphic = new GraphicItem();
            graphic.ChildClassID = (int)identity.ClassId;
            graphic.ChildID = identity.Id;
            // The attribute class is the target's own class, where alarm bindings use Bit.
            graphic.AttributeClassID = (int)identity.ClassId;
            Int32 alarmKeyId = BitConverter.ToInt32(allData, index);
            index += 4;
            graphic.AttributeID = alarmKeyId;
            loadMapData(allData, index, editControl, graphic, identity, com, loadEnd);
        }

        /// <summary>
        /// General record: it has no fields of its own, so the item data follows the binding type
        /// directly and is loaded unbound.
        /// </summary>
        void loadGenelBinding(int index, byte[] allData, UiObjectIdentity identity, MapCtrlEx editControl, UiServerTcpCommunication com, Action loadEnd)
        {
            GraphicItem graphic = new GraphicItem();
            graphic.ChildClassID = -1;
            graphic.ChildID = -1;
            graphic.AttributeClassID = -1;
            graphic.AttributeID = -1;
            loadMapData(allData, index, editControl, graphic, identity, com,loadEnd);
        }
        #endregion
    }
}
