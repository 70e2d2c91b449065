/*
 * Lets a user working in the map editor change the selected map item through a context menu. The
 * actions are: swap the item's look for a saved cell layout, delete it, edit its description, show
 * details of the object it is bound to, rebind it, and edit a custom device view. The control
 * passed to the constructor is kept as Data[0], and each action casts it to EditeMapControl to
 * reach the selected item and the canvas. Most actions decode the selected item's Key into a
 * GraphicItem and branch on the class IDs it holds. Several actions finish work inside dialog
 * callbacks or asynchronous server replies rather than when the menu method returns.
 */
using SyvoRo.Data;
using System.Collections.Generic;
using System.Windows;
using VCom.Windows;
using WelneTro.UiObject;
using WelneTro.UiMessage;
using WelneTro.Utility.MultiLanguage;
using System.IO;
using WelneTro.Services;
using System;
using System.Runtime.InteropServices;
using System.Windows.Input;
using WelneTro.Tree;
using System.Windows.Media.Imaging;
using WelneTro.MapCtrl;
using WelneTro.MessageCommonStruct;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// Menu handler for the map editor. Its public methods are the menu actions, and the two event
    /// handlers serve the tree held in uitree.
    /// </summary>
    public class MapCustomizeMenu : UiBaseCustomizeMenu
    {
        /// <summary>
        /// Tree with search whose view is filled from the server tree on Loaded and whose clicks
        /// update FocusedNode.
        /// </summary>
        private UiTreeWithSearch uitree;
        /// <summary>
        /// Static, so one focused alarm-class node is shared by every instance of this menu. It is
        /// written only by the tree click handler below.
        /// </summary>
        public static UiTreeNode FocusedNode;
        /// <summary>
        /// Every action reads this.Data[0], so the base control must be added here before any menu
        /// method runs.
        /// </summary>
        public MapCustomizeMenu(object baseControl)
        {
            this.Data.Add(baseControl);
            // Called with the key "sys" and this runtime type, so a subclass passes its own type
            // rather than MapCustomizeMenu.
            this.GetMenu("sys", this.GetType());
        }

        #region 改变cell
        /// <summary>
        /// 改变显示的cell
        /// </summary>
        public virtual void ChangeCell()
        {
            // Lists the saved cell layouts in a dialog. When the user confirms a choice, it builds
            // new map items from that .cell file and puts the resulting cell in place of the
            // selected item, keeping the selected item's key, position and, inside a group, its
            // size.
            ChangeCellUserControl control = new ChangeCellUserControl();
            control.Height = 500;
            control.Width = 500;
            control.Header = MultiLanguageHelper.GetMultiLanguage("MapCustomizeMenu.SetRegionDrawingParam", this);
            // Cell layouts are read only from the CustomizeCell folder under the application path.
            // The same folder is used again to open the chosen file.
            string filePath = UiServices.Path.AppPath + @"\CustomizeCell";
            // Only files ending in .cell are offered. If the folder does not exist,
            // Directory.GetFiles throws before the dialog is shown.
            string[] files = Directory.GetFiles(filePath, "*.cell");
            int i = 0;
            foreach (string file in files)
            {
                // Cuts the name after the last backslash. For example,
                // "...\CustomizeCell\Pump.cell" becomes "Pump" once ".cell" is removed on the next
                // line.
                i = file.LastIndexOf("\\");
                control.AddFileNameItem(file.Substring(i + 1).Replace(".cell", ""));
            }
            // Runs when the dialog button is clicked. The dialog is closed first, and the layout
            // is applied only if IsFinsh is set.
            control.ClickHandel = delegate
            {
                control.Close();
                if (control.IsFinsh)
                {
                    // Confirming with no layout chosen only shows a message, and nothing on the
                    // map changes.
                    if (string.IsNullOrEmpty(control.SeleFileName))
                    {
                        UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("MapCustomizeMenu.SelectCanntBeNone", this), null);
                    }
                    else
                    {
                        // Holds the last loaded item that is a MapCustomizeBaseCell. If none of
                        // the loaded items is one, the selected item is left untouched.
                        MapCustomizeBaseCell cellTempItem = null;
                        EditeMapControl mapControl = this.Data[0] as EditeMapControl;
                        // The whole file is read into memory at once, and all later offsets index
                        // into alldata.
                        FileStream ss = File.OpenRead(filePath + @"\" + control.SeleFileName + ".cell");
                        int position = 0;
                        byte[] alldata = new byte[ss.Length];
                        ss.Read(alldata, 0, alldata.Length);
                        ss.Close();
                        // File layout: an 8-byte version, then a 4-byte count at offset 8, then an
                        // 8-byte length at offset 12, followed by a block of that length that is
                        // skipped. The graphic records come after that block.
                        long cellVersion = BitConverter.ToInt64(alldata, 0);
                        position += 8;
                        // The loop below reads cellCount / 2 graphics, so a count of 6 gives 3
                        // graphics and an odd count of 5 gives 2.
                        int cellCount = BitConverter.ToInt32(alldata, position);
                        position += 4;
                        int structLength = 0;
                        string Key = null;
                        // Key is used only for the second graphic. It is taken from the selected
                        // item when that item has a point and is a MapCustomizeBaseCell.
                        if (mapControl.SelectItem.GetPoint() != null)
                        {
                            if (mapControl.SelectItem is MapCustomizeBaseCell)
                            {
                                MapCustomizeBaseCell cellTempItem2 = (MapCustomizeBaseCell)mapControl.SelectItem;
                                // Each pass overwrites Key, so it ends as the key of the last cell
                                // in the list. It stays null if the list is empty.
                                foreach (MapCustomizeCell tempCell in cellTempItem2.CustomizeCellList)
                                {
                                    Key = tempCell.Key;
                                }
                                // For a digital-type cell, the cell's own key replaces any key
                                // taken from its child cells.
                                if (cellTempItem2.IsDigitalType)
                                {
                                    Key = cellTempItem2.Key;
                                }
                            }
                        }
                        // Length of the block to skip. With the 12 bytes before it and its own 8
                        // bytes, the first graphic header starts at 20 + structLen.
                        int structLen = (int)BitConverter.ToInt64(alldata, position);
                        position += 8;
                        position += structLen;

                        int i2 = 0;
                        // Worked offsets with P as the first header position: graphic 0 has its
                        // header at P and its data at P+20. With data length L0, graphic 1 has its
                        // header at P+20+L0 and its data at P+40+L0.
                        for (i2 = 0; i2 < cellCount / 2; i2++)
                        {
                            // The header buffer is sized from the marshalled size of GraphicItem.
                            // That struct also parses the header to give DateLength.
                            int graphLength = Marshal.SizeOf(typeof(GraphicItem));
                            byte[] graphDataSize = new byte[graphLength];
                            // Each header is taken at position + i2 * 20 plus the data lengths of
                            // all previous graphics. The header is therefore assumed to fill 20
                            // bytes, which must agree with Marshal.SizeOf(GraphicItem). If the two
                            // differ, the offsets drift and Array.Copy can run past the end of the
                            // buffer and throw.
                            Array.Copy(alldata, position + (i2 * 20 + structLength), graphDataSize, 0, graphLength);
                            GraphicItem graph = new GraphicItem(graphDataSize);
                            // The data buffer holds exactly DateLength bytes. A header with a
                            // larger length than the file has left makes Array.Copy throw.
                            byte[] dataS = new byte[graph.DateLength];
                            // The data block of graphic i2 starts 20 bytes after its own header.
                            // It is also shifted by the data lengths of all previous graphics,
                            // which are carried in structLength.
                            Array.Copy(alldata, position + (i2 + 1) * 20 + structLength, dataS, 0, graph.DateLength);
                            // The image branch runs only when a bitmap is present. Otherwise, the
                            // items are loaded from the raw header and data bytes.
                            BitmapSource bmpSource = null;
                            UiTreeDataNode node = null;
                            if (bmpSource != null)
                            {
                                try
                                {
                                    MapItemImage itemImage = new MapItemImage(mapControl.mMapCtrl.UiMapCanvas);
                                    itemImage.IndexID = 0;
                                    itemImage.IsChange = true;
                                    itemImage.AddImage(bmpSource);
                                    itemImage.Label = node.ObjectInfo.FullName;
                                    mapControl.mMapCtrl.UiMapCanvas.LoadData(graphDataSize, itemImage, dataS);
                                }
                                catch
                                {
                                }
                            }
                            else
                            {
                                // For the second graphic only, the header from the file is
                                // replaced by one built from Key. The chosen layout is then
                                // recorded against a class ID.
                                if (i2 == 1)
                                {
                                    GraphicItem sgraph = new GraphicItem();
                                    // After this line, graphDataSize holds the rebuilt header, so
                                    // LoadData below binds this graphic to the selected item's key
                                    // rather than the one stored in the file.
                                    graphDataSize = sgraph.GetStructBytes(Key);
                                    // When both the attribute ID and the attribute class ID are
                                    // nonzero, the layout is saved under the attribute class.
                                    // Otherwise, it is saved under the child class.
                                    if (sgraph.AttributeID != 0 && sgraph.AttributeClassID != 0)
                                    {
                                        ManageCellConfig.SaveNewDevicePointCell(control.SeleFileName, sgraph.AttributeClassID);
                                    }
                                    else
                                    {
                                        ManageCellConfig.SaveNewDevicePointCell(control.SeleFileName, sgraph.ChildClassID);
                                    }
                                }
                                // Each loaded item is marked as changed with index 0, whether or
                                // not it becomes the replacement cell.
                                MapItem item = mapControl.mMapCtrl.UiMapCanvas.LoadData(graphDataSize, dataS);
                                item.IndexID = 0;
                                item.IsChange = true;
                                // If several graphics are cells, the last one wins as
                                // cellTempItem.
                                if (item is MapCustomizeBaseCell)
                                {
                                    cellTempItem = (MapCustomizeBaseCell)item;
                                }
                            }
                            // structLength keeps a running total of the data lengths read so far.
                            // The next offset therefore accounts for every preceding data block.
                            structLength += graph.DateLength;
                        }
                        // Replacement happens only when a cell was loaded. Otherwise, the items
                        // already added to the canvas stay alongside the selected item.
                        if (cellTempItem != null)
                        {
                            // The old item is taken off the canvas, but it stays the SelectItem,
                            // so its key, point and size can still be read below.
                            mapControl.mMapCtrl.UiMapCanvas.RemoveItem(mapControl.SelectItem);
                            string kzl = mapControl.SelectItem.Key;
                            // The new cell takes over the old item's key and position, so it stays
                            // bound to the same object at the same place.
                            cellTempItem.Key = kzl;
                            cellTempItem.SetPoint(mapControl.SelectItem.GetPoint());
                            GraphicItem g = new GraphicItem();
                            // Decodes the key into class and ID fields. The binding choice below
                            // depends on them.
                            g.GetStringToStruct(kzl);

                            // Every child cell gets the same binding property. An attribute class
                            // derived from NetworkAlarmClass wins over a child class derived from
                            // DevicePoint, and PropertyValue is the fallback.
                            foreach (MapCustomizeCell cell in cellTempItem.CustomizeCellList)
                            {
                                cell.IndexID = 0;
                                if (UiNameObject.IsDerivedFrom((UiClassID)g.AttributeClassID, UiClassID.NetworkAlarmClass))
                                {
                                    cell.SetBingdingPropertyName("AlarmClass");
                                }
                                else if (UiNameObject.IsDerivedFrom((UiClassID)g.ChildClassID, UiClassID.DevicePoint))
                                {
                                    cell.SetBingdingPropertyName("DeviceData");
                                }
                                else
                                {
                                    cell.SetBingdingPropertyName("PropertyValue");
                                }
                            }
                            // The default cell follows the same three-way rule, so it shows the
                            // same kind of value as the child cells.
                            if (cellTempItem.DefaultCell != null)
                            {
                                if (UiNameObject.IsDerivedFrom((UiClassID)g.AttributeClassID, UiClassID.NetworkAlarmClass))
                                {
                                    cellTempItem.DefaultCell.SetBingdingPropertyName("AlarmClass");
                                }
                                else if (UiNameObject.IsDerivedFrom((UiClassID)g.ChildClassID, UiClassID.DevicePoint))
                                {
                                    cellTempItem.DefaultCell.SetBingdingPropertyName("DeviceData");
                                }
                                else
                                {
                                    cellTempItem.DefaultCell.SetBingdingPropertyName("PropertyValue");
                                }
                            }
                            // A curve view keeps its own PropertyNames, set by the same rule as
                            // the cells.
                            if (cellTempItem is MapCurveView)
                            {
                                if (UiNameObject.IsDerivedFrom((UiClassID)g.AttributeClassID, UiClassID.NetworkAlarmClass))
                                {
                                    ((MapCurveView)cellTempItem).PropertyNames = "AlarmClass";
                                }
                                else if (UiNameObject.IsDerivedFrom((UiClassID)g.ChildClassID, UiClassID.DevicePoint))
                                {
                                    ((MapCurveView)cellTempItem).PropertyNames = "DeviceData";
                                }
                                else
                                {
                                    ((MapCurveView)cellTempItem).PropertyNames = "PropertyValue";
                                }
                            }
                            // If the canvas selection is a group, the new cell is resized to the
                            // old item's size and takes its place in the group. The group is then
                            // rebuilt from its updated child list.
                            MapItemGroup selectGroup = (mapControl.mMapCtrl.UiMapCanvas.SelectItem as MapItemGroup);
                            if (selectGroup != null)
                            {
                                double width = mapControl.SelectItem.Width;
                                double height = mapControl.SelectItem.Height;
                                cellTempItem.SetSize(new Size(width, height));
                                selectGroup.ChildMapItem.Remove(mapControl.SelectItem);
                                selectGroup.ChildMapItem.Add(cellTempItem);
                                // The children are copied before UnCombination runs, so the list
                                // passed to Combination still holds every member, including the
                                // new cell.
                                List<MapItem> itemlist = new List<MapItem>(selectGroup.ChildMapItem);
                                selectGroup.UnCombination();
                                mapControl.mMapCtrl.UiMapCanvas.Combination(itemlist);
                            }
                            // A second removal after the group rebuild, for the case where the old
                            // item had been inside the group.
                            mapControl.mMapCtrl.UiMapCanvas.RemoveItem(mapControl.SelectItem);
                            // Switches the canvas to LiveShow drawing after the swap.
                            mapControl.mMapCtrl.UiMapCanvas.UseDrawMethods(ShowModel.LiveShow);
                            GraphicItem g3 = new GraphicItem();
                            g3.GetStringToStruct(kzl);
                            // The chosen layout name is saved against the child class decoded from
                            // the kept key, whatever class was saved for the second graphic above.
                            ManageCellConfig.SaveNewDevicePointCell(control.SeleFileName, g3.ChildClassID);
                        }
                    }

                }
            };
            control.ShowDialog();
        }
        #endregion
        #region 删除
        /// <summary>
        /// Asks the user to confirm, then removes the selected item from the canvas. Nothing is
        /// removed when no item is selected.
        /// </summary>
        public void Delete()
        {
            UiMessageBox.ShowDialog("是否删除?", "提示", UiMessageButtons.YESNO, delegate(DialogResult dialog)
            {
                // Removal happens only when the callback reports DialogResult.OK. Any other result
                // leaves the map unchanged.
                if (dialog == DialogResult.OK)
                {
                    EditeMapControl mapControl = this.Data[0] as EditeMapControl;
                    if (mapControl.SelectItem != null)
                    {
                        mapControl.mMapCtrl.UiMapCanvas.RemoveItem(mapControl.SelectItem);
                    }
                }
            });

        }
        #endregion
        /// <summary>
        /// Records the focused tree node in the static FocusedNode, but only when its object class
        /// derives from RootNetworkAlarmClassDefine. Clicks on other nodes leave the previous
        /// value.
        /// </summary>
        void TreeView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (UiNameObject.IsDerivedFrom(this.uitree.TreeView.FocusedNode.DataNode.ObjectInfo.ObjectClassId, UiClassID.RootNetworkAlarmClassDefine))
            {
                FocusedNode = this.uitree.TreeView.FocusedNode;
            }
        }
        /// <summary>
        /// Fills the tree from the server tree data, starting at its root, the first time the tree
        /// view loads.
        /// </summary>
        void UiTree_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler detaches itself right after loading, so a later Loaded event does not
            // reload the tree.
            this.uitree.TreeView.LoadData(FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData,
                            FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData.RootNode);
            ((UiTreeView)sender).Loaded -= new RoutedEventHandler(this.UiTree_Loaded);
        }
        #region 设置图形描述
        /// <summary>
        /// Opens a small dialog to edit the description of the item at MapItemIndex. This works
        /// only for MapCustomizeCell, MapCustomizeBaseCell and MapItemPie items.
        /// </summary>
        public void SetDescription()
        {
            EditeMapControl mapControl = this.Data[0] as EditeMapControl;
            MapItem mapitem = null;
            // A MapItemIndex of -1 means no item, and the method then does nothing.
            if (mapControl.MapItemIndex == -1)
            {
                mapitem = null;
            }
            else
            {
                // Takes the item by its position in the canvas's Children. A child that is not a
                // MapItem gives null, and nothing happens.
                mapitem = mapControl.mMapCtrl.UiMapCanvas.Children[mapControl.MapItemIndex] as MapItem;
            }
            if (mapitem != null)
            {
                // Any other item type returns without showing a dialog.
                if (mapitem is MapCustomizeCell || mapitem is MapCustomizeBaseCell || mapitem is MapItemPie)
                {
                    SetCellDescription cellDescripet = new SetCellDescription();
                    if (mapitem is MapCustomizeCell)
                    {
                        // A MapCustomizeCell has no description of its own here. It shows and
                        // edits its parent's description, and it is skipped when it has no parent.
                        if (mapitem.Parent != null)
                        {
                            cellDescripet.CellDescription = ((MapCustomizeCell)mapitem).Parent.Description;
                        }

                    }
                    else if (mapitem is MapCustomizeBaseCell || mapitem is MapItemPie)
                    {
                        cellDescripet.CellDescription = mapitem.Description;
                    }
                    cellDescripet.Width = 300;
                    cellDescripet.Height = 110;
                    cellDescripet.MinHeight = 100;
                    // The description is written back only when the dialog finishes with true.
                    // Cancelling keeps the old text.
                    cellDescripet.Finish += new Action<bool>(delegate(bool isok)
                    {
                        if (isok)
                        {
                            // The same type test as above picks the target, so the parent of a
                            // child cell gets the new text.
                            if (mapitem is MapCustomizeCell)
                            {
                                if (mapitem.Parent != null)
                                {
                                    ((MapCustomizeCell)mapitem).Parent.Description = cellDescripet.CellDescription;
                                }

                            }
                            else if (mapitem is MapCustomizeBaseCell)
                            {
                                mapitem.Description = cellDescripet.CellDescription;
                            }
                            else if (mapitem is MapItemPie)
                            {
                                mapitem.Description = cellDescripet.CellDescription;
                            }

                        }

                    });
                    cellDescripet.ShowDialog();
                }
            }
        }
        #endregion

        #region 显示对象详细参数
        /// <summary>
        /// 显示对象详细参数
        /// </summary>
        public void ShowObjectDetail()
        {
            // Asks the server for the object bound to the selected item and opens a detail view at
            // its path. Nothing happens without exactly one control in Data, a selected item with
            // a key, or tree data.
            if (this.Data.Count == 1)
            {
                EditeMapControl mapControl = this.Data[0] as EditeMapControl;
                if (mapControl != null)
                {
                    MapItem hitItem = mapControl.SelectItem;
                    // A null Key is rejected here, because the key is decoded into class and ID
                    // fields right below.
                    if (hitItem != null && hitItem.Key != null && mapControl.TabTreeData != null)
                    {
                        GraphicItem tempItem = new GraphicItem();
                        tempItem.GetStringToStruct(hitItem.Key);
                        // Three cases follow: a device point, an alarm class under a root alarm
                        // class define, and any other object whose detail is a single property.
                        if (UiNameObject.IsDerivedFrom((UiClassID)tempItem.ChildClassID, UiClassID.DevicePoint))
                        {
                            // Each request carries save mode ALL and a list with one object
                            // identity. Each reply is read from its second MessageData entry,
                            // which is the list of objects.
                            UiMessageBag msgSend = new UiMessageBag(MsgCode.GetNameObjectInfoBeforeSaveRequest,
                                                                      mapControl.TabTreeData.TopLevelServerNO);
                            msgSend.MessageData.Add(UiObjectSaveMode.ALL);
                            List<UiObjectIdentity> idList = new List<UiObjectIdentity>();
                            idList.Add(new UiObjectIdentity((UiClassID)tempItem.ChildClassID, tempItem.ChildID));
                            msgSend.MessageData.Add(idList);
                            // The request goes through the main communicator for the tab's tree
                            // data, and the detail view opens later in the reply callback.
                            UiServerTcpCommunication server = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(mapControl.TabTreeData);
                            server.SendMessageBag(msgSend, delegate(UiServerTcpCommunication com, UiMessageBag responseMsg, UiMessageBag requestMsg)
                            {
                                // This branch accepts only replies with exactly two entries. Other
                                // replies, or a null reply, are ignored.
                                if (responseMsg != null && responseMsg.MessageData.Count == 2)
                                {
                                    List<UiNameObject> objlist = responseMsg.MessageData[1] as List<UiNameObject>;
                                    if (objlist != null && objlist.Count > 0)
                                    {
                                        UiDevicePoint deviceObject = objlist[0] as UiDevicePoint;
                                        if (deviceObject != null)
                                        {
                                            // The device point's tree path comes from its parent
                                            // device node, and the point's full name is appended
                                            // after a slash.
                                            UiTreeDataNode node = mapControl.TabTreeData.Tree.GetDeviceNode(mapControl.TabTreeData.TopLevelServerNodeID, deviceObject.ParentDeviceID);
                                            if (node != null)
                                            {
                                                UiObjectDetailDataControl detail = new UiObjectDetailDataControl();
                                                detail.NameObjectPath = node.FullPath + "/" + deviceObject.FullName;
                                                detail.ShowDialog();
                                            }
                                        }
                                    }
                                }
                            });
                        }
                        else if (UiNameObject.IsDerivedFrom((UiClassID)tempItem.ChildClassID, UiClassID.RootNetworkAlarmClassDefine) &&
                            UiNameObject.IsDerivedFrom((UiClassID)tempItem.AttributeClassID, UiClassID.NetworkAlarmClass))
                        {
                            // The alarm class is requested by its attribute class and attribute
                            // ID, not by the child fields used for device points.
                            UiMessageBag msgSend = new UiMessageBag(MsgCode.GetNameObjectInfoBeforeSaveRequest,
                                                                     mapControl.TabTreeData.TopLevelServerNO);
                            msgSend.MessageData.Add(UiObjectSaveMode.ALL);
                            List<UiObjectIdentity> idList = new List<UiObjectIdentity>();
                            idList.Add(new UiObjectIdentity((UiClassID)tempItem.AttributeClassID, tempItem.AttributeID));
                            msgSend.MessageData.Add(idList);
                            UiServerTcpCommunication server = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(mapControl.TabTreeData);
                            server.SendMessageBag(msgSend, delegate(UiServerTcpCommunication com, UiMessageBag responseMsg, UiMessageBag requestMsg)
                            {
                                if (responseMsg != null && responseMsg.MessageData.Count == 2)
                                {
                                    List<UiNameObject> objlist = responseMsg.MessageData[1] as List<UiNameObject>;
                                    if (objlist != null && objlist.Count > 0)
                                    {
                                        UiAlarmClass alarmClass = objlist[0] as UiAlarmClass;
                                        if (alarmClass != null)
                                        {
                                            // The node is found by ChildID as a device node, and
                                            // the alarm class name is appended to its path.
                                            UiTreeDataNode node = mapControl.TabTreeData.Tree.GetDeviceNode(mapControl.TabTreeData.TopLevelServerNodeID, tempItem.ChildID);
                                            if (node != null)
                                            {
                                                UiObjectDetailDataControl detail = new UiObjectDetailDataControl();
                                                detail.NameObjectPath = node.FullPath + "/" + alarmClass.FullName;
                                                detail.ShowDialog();
                                            }
                                        }
                                    }
                                }
                            });
                        }
                        else
                        {
                            // Unlike the other two branches, MessageData is replaced with a new
                            // list before the two entries are added.
                            UiMessageBag msgSend = new UiMessageBag(MsgCode.GetNameObjectInfoBeforeSaveRequest,
                                                                                                          mapControl.TabTreeData.TopLevelServerNO);
                            msgSend.MessageData = new List<object>();
                            msgSend.MessageData.Add(UiObjectSaveMode.ALL);
                            List<UiObjectIdentity> idList = new List<UiObjectIdentity>();
                            idList.Add(new UiObjectIdentity((UiClassID)tempItem.ChildClassID, tempItem.ChildID));
                            msgSend.MessageData.Add(idList);
                            UiServerTcpCommunication server = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(mapControl.TabTreeData);
                            server.SendMessageBag(msgSend, delegate(UiServerTcpCommunication com, UiMessageBag responseMsg, UiMessageBag requestMsg)
                                                                                                {
                                                                                                    // This branch accepts any reply with more than one
                                                                                                    // entry, not only exactly two.
                                                                                                    if (responseMsg != null && responseMsg.MessageData.Count > 1)
                                                                                                    {
                                                                                                        List<UiNameObject> objlist = responseMsg.MessageData[1] as List<UiNameObject>;
                                                                                                        if (objlist != null && objlist.Count > 0)
                                                                                                        {
                                                                                                            UiNameObject alarmClass = objlist[0];
                                                                                                            if (alarmClass != null)
                                                                                                            {
                                                                                                                // The node is looked up by the child's class and ID
                                                                                                                // rather than as a device node.
                                                                                                                UiTreeDataNode node = mapControl.TabTreeData.Tree.GetNode(mapControl.TabTreeData.TopLevelServerNodeID,
                                                                                                                    (UiClassID)tempItem.ChildClassID, tempItem.ChildID);
                                                                                                                if (node != null)
                                                                                                                {
                                                                                                                    UiObjectDetailDataControl detail = new UiObjectDetailDataControl();
                                                                                                                    // The last path segment is not an object name.
                                                                                                                    // AttributeID is parsed as a member of the property
                                                                                                                    // enum for the child class, and its display text is
                                                                                                                    // used, so an ID with no matching enum member makes
                                                                                                                    // Enum.Parse throw.
                                                                                                                    detail.NameObjectPath = node.FullPath + "/" +
                                                                                                                        Services.Text.GetText((Enum)(Enum.Parse(
                                                                                                                            UiNameObject.GetUiClasssIDPropertyEnum((UiClassID)tempItem.ChildClassID), tempItem.AttributeID.ToString())));
                                                                                                                    detail.ShowDialog();
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                });
                        }
                    }
                }
            }
        }
        #endregion

        #region 绑定对象
        /// <summary>
        /// Shows the binding window. When it finishes with true, the selected item gets the chosen
        /// key and binding property name through the canvas.
        /// </summary>
        public void SetBingdingObject()
        {
            if (this.Data.Count == 1)
            {
                EditeMapControl mapControl = this.Data[0] as EditeMapControl;
                MapBindingWin currctlBindingWin = new MapBindingWin();
                currctlBindingWin.TabTreeData = mapControl.TabTreeData;
                currctlBindingWin.ShowDialog();
                // The Finish handler closes the binding window whether the result is true or
                // false.
                currctlBindingWin.Finish += new Action<bool>(delegate(bool isok)
                {
                    if (isok)
                    {
                        string key = currctlBindingWin.SelectKey;
                        MapItem mapItem = mapControl.SelectItem;
                        if (mapItem != null)
                        {
                            // Nothing is rebound if no item is selected by the time the window
                            // finishes.
                            mapControl.mMapCtrl.UiMapCanvas.ChanageMapItemKey(mapItem, key, currctlBindingWin.BindingProName);
                        }
                    }
                    currctlBindingWin.Close();
                });
            }
        }
        #endregion

        #region 自定义图元
        /// <summary>
        /// Opens the custom device view editor for the device point bound to the selected item. Any
        /// existing custom data is loaded from the item's ExtData, and ExtData is replaced only
        /// when the editor closes with OK.
        /// </summary>
        public void CustomDeviceView()
        {
            if (this.Data.Count == 1)
            {
                EditeMapControl mapControl = this.Data[0] as EditeMapControl;
                if (mapControl != null)
                {
                    MapItem hitItem = mapControl.SelectItem;
                    if (hitItem != null && hitItem.Key != null && mapControl.TabTreeData != null)
                    {
                        GraphicItem tempItem = new GraphicItem();
                        // The selected item's key is decoded to get the device point's class and
                        // ID.
                        tempItem.GetStringToStruct(hitItem.Key);
                        // A key that is not a device point shows a message, but the device point
                        // lookup below still runs.
                        if (!UiNameObject.IsDerivedFrom((UiClassID)tempItem.ChildClassID, UiClassID.DevicePoint))
                        {
                            UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("MapCustomizeMenu.NotDevice", this), null);
                        }
                        UiServerTcpCommunication server = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(mapControl.TabTreeData);
                        // Fetches the device point from the top-level server. The rest runs in the
                        // callback and only when an object is returned.
                        SyvoRo.Data.UiNameObjectInfoManager.GetNameObjectInfoManager().GetNameObject<UiDevicePoint>(server, server.TopLevelServerNO, (UiClassID)tempItem.ChildClassID, tempItem.ChildID,
                               delegate(UiDevicePoint objectdata)
                               {
                                   if (objectdata != null)
                                   {
                                       // The editor works against the point's parent device node
                                       // and that node's own main communicator, which can differ
                                       // from the tab's communicator.
                                       UiTreeDataNode node = mapControl.TabTreeData.Tree.GetDeviceNode(mapControl.TabTreeData.TopLevelServerNodeID, objectdata.ParentDeviceID);
                                       if (node != null)
                                       {
                                           UiServerTcpCommunication com = UiTreeNodeHelper.GetMainCommunicator<UiServerTcpCommunication>(node);
                                           if (com != null)
                                           {
                                               // When the item already has custom data, the stored
                                               // collection object is fetched first, so the editor
                                               // can open with it.
                                               if (hitItem.ExtData != null && hitItem.ExtData.Length > 0)
                                               {
                                                   // Reads the ID as a 32-bit integer at byte offset 4
                                                   // of ExtData. ExtData must hold at least 8 bytes, or
                                                   // BitConverter throws.
                                                   int objectID = BitConverter.ToInt32(hitItem.ExtData, 4);
                                                   UiMessageBag msg = new UiMessageBag(MsgCode.GetNameObjectInfoBeforeSaveRequest, com.TopLevelServerNO);
                                                   msg.MessageData = new List<object>();
                                                   msg.MessageData.Add(UiObjectSaveMode.ALL);
                                                   List<UiObjectIdentity> idList = new List<UiObjectIdentity>();
                                                   // The ID is requested as a CustomCollection2 object,
                                                   // and the reply is expected to hold a
                                                   // UiSimpleMapTemplateFileObject.
                                                   idList.Add(new UiObjectIdentity(UiClassID.CustomCollection2, objectID));
                                                   msg.MessageData.Add(idList);
                                                   com.SendMessageBag(msg, delegate(UiServerTcpCommunication subcom, UiMessageBag rspMsg, UiMessageBag reqMsg)
                                                   {
                                                       if (rspMsg != null && rspMsg.MessageData.Count > 1)
                                                       {
                                                           List<UiNameObject> objlist = rspMsg.MessageData[1] as List<UiNameObject>;
                                                           if (objlist != null && objlist.Count > 0)
                                                           {
                                                               // If the first returned object is not a template
                                                               // file, no editor opens and ExtData is left as it
                                                               // was.
                                                               UiSimpleMapTemplateFileObject fileobj = objlist[0] as UiSimpleMapTemplateFileObject;
                                                               if (fileobj != null)
                                                               {
                                                                   EditCustomSimplenessWin customwin = new EditCustomSimplenessWin(com, node, fileobj);
                                                                   // The item's current custom data is loaded into the
                                                                   // editor, so that editing starts from the stored
                                                                   // state.
                                                                   customwin.LoadCellExtData(hitItem.ExtData);
                                                                   customwin.ShowDialog(delegate(object obj, UiWindowStateChangedEventArgs even)
                                                                   {
                                                                       // In every branch, ExtData is replaced with the
                                                                       // editor's data only on OK. Otherwise, the item
                                                                       // keeps what it had when the editor opened.
                                                                       if (customwin.DialogResult == DialogResult.OK)
                                                                       {
                                                                           hitItem.ExtData = customwin.GetCellExtData();
                                                                       }

                                                                   });
                                                               }
                                                           }
                                                           else
                                                           {
                                                               // If the server returns no object for the stored ID,
                                                               // the editor opens empty.
                                                               EditCustomSimplenessWin customwin = new EditCustomSimplenessWin(com, node);
                                                               // ExtData is cleared before the empty editor opens,
                                                               // so cancelling leaves the item with no custom data.
                                                               hitItem.ExtData = null;
                                                               customwin.ShowDialog(delegate(object obj, UiWindowStateChangedEventArgs even)
                                                               {
                                                                   if (customwin.DialogResult == DialogResult.OK)
                                                                   {
                                                                       hitItem.ExtData = customwin.GetCellExtData();
                                                                   }

                                                               });
                                                           }
                                                       }
                                                   });
                                               }
                                               else
                                               {
                                                   // With no stored custom data, the editor opens
                                                   // empty, and ExtData is set only if the user
                                                   // confirms.
                                                   EditCustomSimplenessWin customwin = new EditCustomSimplenessWin(com, node);
                                                   customwin.ShowDialog(
                                                       delegate(object obj, UiWindowStateChangedEventArgs even)
                                                       {
                                                           if (customwin.DialogResult == DialogResult.OK)
                                                           {
                                                               hitItem.ExtData = customwin.GetCellExtData();
                                                           }

                                                       }
                                                       );
                                               }

                                           }
                                       }

                                   }
                               });
                    }
                }
            }
        }
        #endregion
    }
}
