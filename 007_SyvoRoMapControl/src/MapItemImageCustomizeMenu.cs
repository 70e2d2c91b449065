/*
 * Builds the right-click menu for image items on an editable map control and carries out its
 * actions. The map control given to the constructor is kept as Data[0]. Each action reads the
 * selected item from it, decodes the item's Key into a GraphicItem, and looks up the matching tree
 * node under the control's TabTreeData. Actions rebind the item to a tree object, replace its
 * picture from a file, show object details, edit the item's ExtData through
 * EditCustomSimplenessWin, or open the template file manager. Dialog results arrive through
 * callbacks, so changes land after the methods return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using WelneTro.MapCtrl;
using WelneTro.Utility.MultiLanguage;
using VCom.Windows;
using VCom.Windows.SystemDialogControl;
using System.IO;
using WelneTro.Tree;
using System.Windows;
using WelneTro.Services;
using WelneTro.UiObject;
using WelneTro.UiMessage;
using System.Windows.Media.Imaging;
using WelneTro.MessageCommonStruct;
using WelneTro.Common;
using VCom.Windows.Dialog;

namespace SyvoRo.MapControl
{
    public class MapItemImageCustomizeMenu : UiBaseCustomizeMenu
    {
        /// <summary>
        /// Item being rebound. It is set on each ChanageBindingTreeData call and copied into a
        /// local before the dialog callback uses it.
        /// </summary>
        MapItem m_HitItem;
        public MapItemImageCustomizeMenu(object baseControl)
        {
            this.Data.Add(baseControl);
            // Data[0] must be filled before GetMenu runs, because the override reads the map
            // control from it to decide on the extra entry.
            GetMenu("MapItemImageCustomizeMenu", this.GetType());
        }

        //重载GetMenu主要是添加一个菜单项目
        public override System.Windows.Controls.ContextMenu GetMenu(string fileName, Type type)
        {
            var v = base.GetMenu(fileName, type);

            var mapControl = Data[0] as EditeMapControl;
            if (mapControl != null)
            {
                // The extra entry depends on the canvas HitItem, while its click handler,
                // CustomDeviceView, later works on the control's SelectItem.
                if (mapControl.mMapCtrl.UiMapCanvas.HitItem != null && mapControl.mMapCtrl.UiMapCanvas.HitItem.Key != null&&mapControl.TabTreeData!=null)
                {
                    GraphicItem g = new GraphicItem();
                    g.GetStringToStruct(mapControl.mMapCtrl.UiMapCanvas.HitItem.Key);
                    // Only items bound to a class derived from area but not from root get the
                    // entry.
                    if (UiNameObject.IsDerivedFrom((UiClassID)g.ChildClassID, UiClassID.XArea) && !UiNameObject.IsDerivedFrom((UiClassID)g.ChildClassID, UiClassID.XRoot))
                    {
                        MenuItem item = new MenuItem();
                        item.Header = MultiLanguageHelper.GetMultiLanguage("MapItemImageCustomizeMenu.DeviceSimpleMap", this);
                        item.Click += new System.Windows.RoutedEventHandler(item_Click);
                        v.Items.Add(item);
                    }
                }
            }
            return v;
        }
        void item2_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            CellLinkageTemelplateFileObject();
        }
        void item_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            CustomDeviceView();
        }


        /// <summary>
        /// 改变图元的连接对象
        /// </summary>
        public void ChanageBindingTreeData()
        {
            EditeMapControl mapControl = (EditeMapControl)this.Data[0];
            // A MapItemIndex of -1 leaves m_HitItem null. The dialog is then configured but never
            // shown, because of the check before ShowDialog.
            if (mapControl.MapItemIndex == -1)
            {
                m_HitItem = null;
            }
            else
            {
                m_HitItem = mapControl.SelectItem;
            }

            var uitree = new NameObjectSelectDialog();
            uitree.Header = MultiLanguageHelper.GetMultiLanguage("MapAreaCustomizeMenu.SetAreaorAreaGroup", typeof(MapAreaCustomizeMenu));
            // The tree loads only control centers, center server nodes and areas with their
            // sub-objects. The checkbox filter below disables checking root nodes, and MultiSelect
            // false keeps to one target.
            uitree.Selector.FilterForLoadData = new WelneTro.Tree.FilterItem[]{new WelneTro.Tree.FilterItem()
                                                                        {
                                                                            ClassaID=(int) UiClassID.XControlCenter
                                                                        },
                                                                        new WelneTro.Tree.FilterItem() 
                                                                        {
                                                                            ClassaID=(int) UiClassID.XCenterServerNode
                                                                        },
                                                                        new WelneTro.Tree.FilterItem()
                                                                        {
                                                                            ClassaID=(int) UiClassID.XArea,
                                                                            IsControlSubs=true
                                                                        }
            };
            uitree.Selector.MultiSelect = false;

            (uitree.Selector.MainTreeView as CheckboxTreeView).CheckBoxVisibilityFilter = new WelneTro.Tree.FilterItem[]{
                                                                        new WelneTro.Tree.FilterItem() 
                                                                        {
                                                                            ClassaID=(int) UiClassID.XControlCenter,
                                                                            IsControlSubs=true
                                                                        },
                                                                        new WelneTro.Tree.FilterItem() 
                                                                        {
                                                                            ClassaID=(int) UiClassID.XCenterServerNode,
                                                                            IsControlSubs=true
                                                                        },
                                                                        new WelneTro.Tree.FilterItem() 
                                                                        {
                                                                            ClassaID=(int) UiClassID.XArea,
                                                                            IsControlSubs=true
                                                                        }  ,
                                                                        new WelneTro.Tree.FilterItem() 
                                                                        {
                                                                            ClassaID=(int) UiClassID.XRoot,
                                                                            Enable=false
                                                                        }  
            };

            // When the item already has a key, a Loaded handler pre-checks its current target, so
            // the dialog opens on the existing binding.
            var nodeKey = m_HitItem == null ? null : m_HitItem.Key;

            if (nodeKey != null)
            {
                var graphic = new GraphicItem();

                var baseTree = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData;
                // Runs once the tree view loads. For each server communication and each server
                // node found for it, the node with the key's class and id is looked up under that
                // communication's top-level server node. That node is scrolled into view, checked,
                // activated and focused; a null lookup or a missing view node is skipped.
                uitree.Selector.MainTreeView.Loaded += new RoutedEventHandler((obj, even) =>
                {
                    foreach (var item in FrameworkWindowHolder.FrameworkWindow.ServerManager.Communications)
                    {
                        var serverNode = baseTree.GetServerNodeByCommunication(item);
                        serverNode.ForEach(treeData =>
                        {
                            var node = baseTree.GetNode(item.TopLevelServerNodeID, (UiClassID)graphic.GetStringToStruct(nodeKey).ChildClassID, graphic.GetStringToStruct(nodeKey).ChildID);
                            if (node != null)
                            {
                                Dictionary<int, IEnumerable<UiObjectIdentity>> topLevelServerNodeDict = new Dictionary<int, IEnumerable<UiObjectIdentity>>();
                                topLevelServerNodeDict.Add(node.TopLevelServerNodeID, new UiObjectIdentity[] { new UiObjectIdentity(node.ObjectInfo.ObjectClassId, node.ObjectInfo.Id) });

                                uitree.Selector.MainTreeView.BringTreeNodeIntoView(node);
                                var v = uitree.Selector.MainTreeView.GetViewNodeByDataNode(node);
                                if (v != null)
                                {

                                    v.IsChecked = true;
                                    (v).IsActive = true;
                                    uitree.Selector.MainTreeView.FocusedNode = v;

                                }

                            }
                        });
                    }
                });

            }

            // With TabTreeData set, the selector's root becomes the map's own top-level server
            // node, keeping the choice inside it. Otherwise the root is left as configured.
            if (mapControl.TabTreeData != null)
            {
                uitree.Selector.RootNode = mapControl.TabTreeData.TopLevelServerNode;
            }
            // The local copy makes the callback use the item chosen now, even if m_HitItem is
            // reassigned by a later call.
            var hitItem = m_HitItem;
            if (hitItem == null)
            {
                return;
            }
            uitree.ShowDialog((obj, even) =>
            {
                if (uitree.DialogResult == DialogResult.OK)
                {
                    GraphicItem graphicItem = new GraphicItem();
                    var selectNodes = uitree.Selector.SelectionTreeDataNode.ToArray();
                    // Only the first selected node is used, and a focused node must also exist;
                    // otherwise a confirmed dialog changes nothing.
                    if (hitItem != null && uitree.Selector.MainTreeView.FocusedNode != null && selectNodes.Length>0 && uitree.DialogResult == DialogResult.OK)
                    {
                        graphicItem.ChildClassID = (int)selectNodes[0].ObjectInfo.ObjectClassId;
                        graphicItem.ChildID = selectNodes[0].ObjectInfo.Id;

                        // A root selection or an object id of 0 is ignored, leaving the item's
                        // binding as it was.
                        if (graphicItem.ChildClassID == (int)UiClassID.XRoot || graphicItem.ChildID == 0)
                        {
                            return;
                        }

                        MapItemImage mapImage = hitItem as MapItemImage;
                        if (mapImage != null)
                        {
                            // The big icon is looked up by the selected object's class and current
                            // status, falling back to the root-state icon of the same class.
                            BitmapSource image = TreeIconsConfigService.GetBitMapImage((int)(selectNodes[0].ObjectInfo.ObjectClassId), selectNodes[0].StatusIndex, TreeIconInfo.IconSize.Big);
                            if (image == null)
                            {
                                image = TreeIconsConfigService.GetBitMapImage((int)(selectNodes[0].ObjectInfo.ObjectClassId), UiNameObjectStatusIndex.TheRootState, TreeIconInfo.IconSize.Big);
                            }
                            if (image == null)
                            {
                                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("MapItemImageCustomizeMenu.IconNotFoundInfo", this));
                            }
                            // Key and label change even when no icon was found and the warning was
                            // shown. Adding the image, the size handler, the redraw and LoadEnd
                            // happen only when an icon exists.
                            mapImage.ChanageKey(graphicItem.GetStringKey());
                            mapImage.Label = selectNodes[0].ObjectInfo.FullName;
                            if (image != null)
                            {
                                // Only self-drawn items get the icon added to them.
                                if (mapImage.IsSelfDraw)
                                {
                                    mapImage.AddImage(image);
                                }

                                mapImage.EventMapItemSizeChanage += new Action<MapItem>(mapImage_EventMapItemSizeChanage);
                                mapControl.mMapCtrl.UiMapCanvas.UseDrawMethods(ShowModel.Middle);
                                mapControl.LoadEnd();
                            }
                        }
                    }
                }

            }, false,false);

        }


        void mapImage_EventMapItemSizeChanage(MapItem obj)
        {

        }
        /// <summary>
        /// 编辑图元
        /// </summary>
        public void EditImage()
        {
            var ofd = new UiOpenFileDialog();
            var mapControl = ((EditeMapControl)this.Data[0]);
            // A selected item whose key is exactly this literal is refused with a message asking
            // for a device binding first. No selection passes this check, and then the chosen file
            // is not applied.
            if(mapControl.SelectItem!=null && mapControl.SelectItem.Key=="-1;-1;-1;-1")
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("MapItemImageCustomizeMenu.PlsSelectDeviceBinding", this));
                return;
            }
            ofd.Filter = string.Format("{0}(*.bmp;*.gif;*.jpg;*.png;*.wmf)|*.bmp;*.gif;*.jpg;*.png;*.wmf", MultiLanguageHelper.GetMultiLanguage("MapItemImageCustomizeMenu.ImageFile", this));
            ofd.PreviewImageVisibility = System.Windows.Visibility.Visible;
            ofd.PreviewImageAreaWidth = 250;
            ofd.ShowDialog((fileobj, even) =>
            {
                if (ofd.DialogResult == VCom.Windows.DialogResult.OK)
                {
                    if (!string.IsNullOrEmpty(ofd.FileName))
                    {
                        // The whole file is read into memory and handed to the canvas as the
                        // item's new data. An empty file name instead shows the add-failure
                        // message.
                        var fs = File.OpenRead(ofd.FileName);
                        var bytes = new Byte[fs.Length];
                        fs.Read(bytes, 0, bytes.Length);
                        if (mapControl.SelectItem != null)
                        {
                            MapItem mapItem=mapControl.SelectItem;
                            // A property cannot be passed by ref, so SelectItem is first copied
                            // into a local. The redraw afterwards shows the new picture.
                            mapControl.mMapCtrl.UiMapCanvas.ChangeKeysItem(ref mapItem, bytes, true);
                            mapControl.mMapCtrl.UiMapCanvas.UseDrawMethods(ShowModel.Middle);
                        }
                    }
                    else
                    {
                        UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("MapItemImageCustomizeMenu.AddPrimitiveFail", this));

                    }
                }
            });
        }

        /// <summary>
        /// 查看image属性
        /// </summary>
        public void ImageDetail()
        {
            // Runs only when Data holds a single entry, the map control added by the constructor.
            if (Data.Count == 1)
            {
                var mapControl = Data[0] as EditeMapControl;
                if (mapControl != null)
                {
                    var mapItem = mapControl.SelectItem;
                    if (mapItem != null && mapItem.Key != null && mapControl.TabTreeData!=null)
                    {
                        GraphicItem graphitem = new GraphicItem();
                        graphitem.GetStringToStruct(mapItem.Key);
                        // A zero class id or object id is reported as unbound. Otherwise the node
                        // is looked up under the tab tree's top-level server node, and its detail
                        // window opens only if the node is found.
                        if(graphitem.ChildID!=0&&graphitem.ChildClassID!=0)
                        {
                            var treeDataNode = mapControl.TabTreeData.Tree.GetNode(mapControl.TabTreeData.TopLevelServerNodeID, (UiClassID)graphitem.ChildClassID, graphitem.ChildID);
                            if (treeDataNode != null)
                            {
                                var bw = new UiObjectDetailDataControl() { NameObjectPath = treeDataNode.FullPath };
                                bw.ShowDialog();
                            }
                        }
                        else
                        {
                            UiMessageBox.ShowDialog("未绑定对象!");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 设置组件的关联对象信息
        /// </summary>
        public void CustomDeviceView()
        {
            if (Data.Count == 1)
            {
                var mapControl = Data[0] as EditeMapControl;
                if (mapControl != null)
                {
                    var mapItem = mapControl.SelectItem;
                    if (mapItem != null && mapItem.Key != null && mapControl.TabTreeData!=null)
                    {
                        GraphicItem graphitem = new GraphicItem();
                        graphitem.GetStringToStruct(mapItem.Key);
                        var treeDataNode = mapControl.TabTreeData.Tree.GetNode(mapControl.TabTreeData.TopLevelServerNodeID, (UiClassID)graphitem.ChildClassID, graphitem.ChildID);
                        if (treeDataNode != null)
                        {
                            // The node's main TCP communicator is needed both to fetch the
                            // template and to build the edit window; without one, nothing opens.
                            var com = treeDataNode.GetMainCommunicator<UiServerTcpCommunication>();
                            if (com != null)
                            {
                                if(mapItem.ExtData!=null && mapItem.ExtData.Length>0)
                                {
                                    // Bytes 4 to 7 of ExtData hold the id of the template file
                                    // object requested below. ExtData shorter than 8 bytes makes
                                    // ToInt32 throw.
                                    var childId=BitConverter.ToInt32(mapItem.ExtData, 4);
                                    // Asks the item's top-level server, with zip encoding, for
                                    // that one template file object in full save mode.
                                    var reqmsg = new UiMessageBag(UiMessageTypeDef.UiGetListNameObjectRequest, com.TopLevelServerNO, MsgProperty.EncoderZip) { MessageData = new List<object>() };
                                    reqmsg.MessageData.Add(UiObjectSaveMode.ALL);
                                    var list = new List<UiObjectIdentity>();
                                    list.Add(new UiObjectIdentity(UiClassID.XSimMapTempleteFileObject, childId));

                                    reqmsg.MessageData.Add(list);
                                    // The reply arrives in this callback after the method has
                                    // returned. MessageData[1] is read as the object list, and a
                                    // null reply or one with fewer than two entries is ignored.
                                    com.SendMessageBag(reqmsg, (subcom, rspMsg, reqMsg) =>
                                    {
                                        /*
                                         * 
                                         * 1判断是否有值
                                         * 2根据是否有值赋值
                                         */
                                        if (rspMsg != null && rspMsg.MessageData.Count > 1)
                                        {
                                            var tempObjList = rspMsg.MessageData[1] as List<UiNameObject>;
                                            if (tempObjList != null && tempObjList.Count > 0)
                                            {
                                                // With the template found, the window starts from it
                                                // and from the item's current ExtData. ExtData is
                                                // replaced only when the window returns OK.
                                                var tempobj = tempObjList[0] as UiSimpleMapTemplateFileObject;
                                                if (tempobj != null)
                                                {
                                                    EditCustomSimplenessWin customwin = new EditCustomSimplenessWin(com, treeDataNode, tempobj);
                                                    customwin.LoadCellExtData(mapItem.ExtData);
                                                    customwin.ShowDialog((obj, even) =>
                                                    {
                                                        if (customwin.DialogResult == DialogResult.OK)
                                                        {
                                                            mapItem.ExtData = customwin.GetCellExtData();
                                                        }
                                                    });
                                                }
                                            }
                                            else
                                            {
                                                // A missing or empty list clears ExtData at once, so
                                                // cancelling this window leaves the item with no
                                                // extra data.
                                                EditCustomSimplenessWin customwin = new EditCustomSimplenessWin(com, treeDataNode);
                                                mapItem.ExtData = null;
                                                customwin.ShowDialog((obj, even) =>
                                                {
                                                    if (customwin.DialogResult == DialogResult.OK)
                                                    {
                                                        mapItem.ExtData = customwin.GetCellExtData();
                                                    }
                                                });
                                            }
                                        }
                                    });
                                    // Returning here keeps the plain editor below from also
                                    // opening for items that already carry ExtData.
                                    return;
                                }

                                // Items without ExtData open the editor with no template and take
                                // its result only on OK.
                                EditCustomSimplenessWin customwin1 = new EditCustomSimplenessWin(com, treeDataNode);
                                customwin1.ShowDialog((obj, even) =>
                                {
                                    if (customwin1.DialogResult == DialogResult.OK)
                                    {
                                        mapItem.ExtData = customwin1.GetCellExtData();
                                    }

                                });
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the template file manager on the server reached through the selected item's bound
        /// node. Nothing opens unless the item, its node and that node's main TCP communicator are
        /// all found.
        /// </summary>
        public void CellLinkageTemelplateFileObject()
        {
            if (Data.Count == 1)
            {
                var mapControl = Data[0] as EditeMapControl;
                if (mapControl != null)
                {
                    var mapItem = mapControl.SelectItem;
                    if (mapItem != null && mapItem.Key != null && mapControl.TabTreeData!=null)
                    {
                        GraphicItem graphitem = new GraphicItem();
                        graphitem.GetStringToStruct(mapItem.Key);
                        var treeDataNode = mapControl.TabTreeData.Tree.GetNode(mapControl.TabTreeData.TopLevelServerNodeID, (UiClassID)graphitem.ChildClassID, graphitem.ChildID);
                        if (treeDataNode != null)
                        {
                            var com = treeDataNode.GetMainCommunicator<UiServerTcpCommunication>();
                            if (com != null)
                            {
                                UiManageSimMapTemeplateFileObjectWin manage = new UiManageSimMapTemeplateFileObjectWin(com);
                                manage.ShowDialog();
                            }
                        }
                    }
                }
            }
        }
    }
}
