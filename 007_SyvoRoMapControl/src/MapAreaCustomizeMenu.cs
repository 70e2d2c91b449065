/*
 * Context-menu actions for area items on an editable map. The constructor keeps the map control it
 * is given and loads the menu named AreaMapItemCustomizeMenu. Both public actions first turn the
 * control's MapItemIndex into the hit item among the canvas children, where -1 means nothing was
 * hit. SpecifyNode lets the user bind that item to one tree object by rewriting its key and the
 * canvas's key-to-items index. SetAreaParameter edits the fill, selected fill, transparency and
 * line brushes of an area item.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using WelneTro.MapCtrl;
using WelneTro.MessageCommonStruct;
using WelneTro.Tree;
using WelneTro.UiMessage;
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessageDeviceStruct;
using WelneTro.UiMessageWorkStationStruct;
using WelneTro.UiObject;
using WelneTro.Utility.MultiLanguage;
using VCom.Windows;
using VCom.Windows.Dialog;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// 区域图元右键菜单类
    /// </summary>
    public class MapAreaCustomizeMenu : UiBaseCustomizeMenu
    {
        /// <summary>
        /// 地图控件
        /// </summary>
        private EditeMapControl m_Mapcontrol = null;
        /// <summary>
        /// 命中的图元
        /// </summary>
        private MapItem m_HitItem = null;

       

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="baseControl">地图控件</param>
        public MapAreaCustomizeMenu(object baseControl)
        {
            // 将控件对象保存起来
            this.Data.Add(baseControl);

            // 将控件对象强转为编辑地图类型，实际类型也是编辑地图控件对象
            m_Mapcontrol = (EditeMapControl)baseControl;

            // The menu is looked up by this name and this type. The cast just above throws if the
            // control passed in is not an EditeMapControl.
            GetMenu("AreaMapItemCustomizeMenu", this.GetType());

        }
        /// <summary>
        ///  对应节点
        /// </summary>
        public void SpecifyNode()
        {
            // The index addresses UiMapCanvas.Children, and the as-cast gives null when that child
            // is not a MapItem.
            if (m_Mapcontrol.MapItemIndex == -1)
            {
                m_HitItem = null;
            }
            else
            {
                m_HitItem = m_Mapcontrol.mMapCtrl.UiMapCanvas.Children[m_Mapcontrol.MapItemIndex] as MapItem;
            }
            // The selector is built and configured even when nothing was hit, but it is only shown
            // further down when the hit item is not null.
            NameObjectSelectDialog uitree = new NameObjectSelectDialog();

            uitree.Header = MultiLanguageHelper.GetMultiLanguage("MapAreaCustomizeMenu.SetAreaorAreaGroup", this);
            // Loading and check-box visibility use the same three class-ID filters, so the nodes
            // that can be checked match the nodes that are loaded.
            uitree.Selector.FilterForLoadData = new FilterItem[]
                                                {
                                                    new FilterItem()
                                                        {
                                                            ClassaID = 62, IsControlSubs = true
                                                        },
                                                    new FilterItem() {ClassaID = 63},
                                                    new FilterItem()
                                                        {
                                                            ClassaID = 12, IsControlSubs = true
                                                        }
                                                };
            // Only the first selected node is read when the dialog closes.
            uitree.Selector.MultiSelect = false;
            uitree.Selector.MainTreeView.CheckBoxVisibilityFilter = new[]
                                                                    {
                                                                        new FilterItem() {ClassaID = 62, IsControlSubs = true},
                                                                        new FilterItem() {ClassaID = 63},
                                                                        new FilterItem() {ClassaID = 12, IsControlSubs = true}
                                                                    };
            // The key stays null both when nothing was hit and when the hit item has never been
            // bound.
            string strKey = null;

            if (m_HitItem != null)
            {
                strKey = m_HitItem.Key;
            }
            
            if (strKey != null)
            {
                // GraphicItem is used here only to parse the key string into ChildClassID and
                // ChildID.
                GraphicItem graphic = new GraphicItem();
                UiTreeData uitreeData = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData;

                // Each server connection is searched for a node with the parsed class and ID under
                // that connection's top-level server node. Every match is set as the preselection,
                // keyed by its top-level server node ID.
                foreach (UiServerTcpCommunication item in FrameworkWindowHolder.FrameworkWindow.ServerManager.Communications)
                {
                    UiTreeServerDataNode i = uitreeData.GetServerNodeByCommunication(item);
                    UiTreeServerDataNode uf = i;
                    uf.ForEach(treeData =>
                    {
                        UiTreeDataNode node = uitreeData.GetNode(item.TopLevelServerNodeID,
                            (UiClassID) (graphic.GetStringToStruct(strKey).ChildClassID),
                            graphic.GetStringToStruct(strKey).ChildID);
                        if (node != null)
                        {
                            Dictionary<int, IEnumerable<UiObjectIdentity>> identity = new Dictionary<int, IEnumerable<UiObjectIdentity>>();
                            identity.Add(node.TopLevelServerNodeID,new UiObjectIdentity[]{new UiObjectIdentity(node.ObjectInfo.ObjectClassId,node.ObjectInfo.Id)} );
                            uitree.Selector.SetPreselectNameObject(identity);
                        }
                    });
                }
            }

            // When the control has tab tree data, the selector is rooted at that data's top-level
            // server node.
            if (m_Mapcontrol.TabTreeData != null)
                uitree.Selector.RootNode = m_Mapcontrol.TabTreeData.TopLevelServerNode;
            // The hit item is captured in a local, so the callback still works on it if a later
            // menu action reassigns m_HitItem.
            MapItem mapitem = m_HitItem;
            if (mapitem == null) return;
            uitree.ShowDialog((o, ex) =>
            {
                // 修改后，对图元标记修改   
                if (uitree.DialogResult == DialogResult.Yes)
                {
                    GraphicItem graphicItem = new GraphicItem();

                    // Only element 0 is used; an empty selection or no focused node leaves the
                    // item unchanged.
                    var array = uitree.Selector.SelectionTreeDataNode.ToArray();
                    if (mapitem != null && uitree.Selector.MainTreeView.FocusedNode != null &&
                        array.Length > 0 && uitree.DialogResult == DialogResult.Yes)
                    {
                        graphicItem.ChildClassID = (int) (array[0].ObjectInfo.ObjectClassId);
                        graphicItem.ChildID = array[0].ObjectInfo.Id;
                        // An item with no key yet is not in the DicUiClassMapItem index, so it
                        // simply takes the new key.
                        if (mapitem != null && mapitem.Key == null)
                        {
                            mapitem.Key = graphicItem.GetStringKey();
                        }
                        else if (mapitem != null)
                        {
                            List<MapItem> lists;
                            // If the old key is missing from the index, the cleanup is skipped and
                            // the item still takes the new key below.
                            if (mapitem != null &&
                                (m_Mapcontrol.mMapCtrl.UiMapCanvas.DicUiClassMapItem.TryGetValue(mapitem.Key, out lists)))
                            {
                                // Choosing the object the item is already bound to returns early,
                                // so IsChange is not set.
                                if (mapitem.Key == graphicItem.GetStringKey())
                                {
                                    return;
                                }
                                // The item is handed to AddDeleteItem and removed from its old
                                // key's list. For example, if two items shared the key, its list
                                // keeps one; if the item was the only one, the key is dropped from
                                // the dictionary.
                                m_Mapcontrol.mMapCtrl.UiMapCanvas.AddDeleteItem(mapitem);
                                lists.Remove(mapitem);
                                if (lists.Count == 0)
                                {
                                    m_Mapcontrol.mMapCtrl.UiMapCanvas.DicUiClassMapItem.Remove(mapitem.Key);
                                }
                            }
                            mapitem.Key = graphicItem.GetStringKey();
                        }
                        // Any rebinding that reaches this point flags the item as modified.
                        mapitem.IsChange = true;
                    }
                }
            }, false, false);
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void canelButton_Click(object sender, RoutedEventArgs e)
        {
            uimessageBox.Close();
        }

        /// <summary>
        /// 确定
        /// </summary>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            uimessageBox.Close();
        }
        private BasePopupDialog uimessageBox = null;

        /// <summary>
        /// 设置区域画图参数
        /// </summary>
        public void SetAreaParameter()
        {
            // Resolves the hit item the same way as SpecifyNode; only a MapItemArea can be edited.
            if (m_Mapcontrol.MapItemIndex == -1)
            {
                m_HitItem = null;
            }
            else
            {
                m_HitItem = m_Mapcontrol.mMapCtrl.UiMapCanvas.Children[m_Mapcontrol.MapItemIndex] as MapItem;
            }
            MapItemArea mapArea = m_HitItem as MapItemArea;
            if (mapArea != null)
            {
                // Min, max and height are all 180, so the dialog cannot be resized vertically.
                SetMapItemArea mapItemArea = new SetMapItemArea();
                mapItemArea.Header = MultiLanguageHelper.GetMultiLanguage("MapAreaCustomizeMenu.SetRegionDrawingParam", this);
                mapItemArea.Width = 380;
                mapItemArea.MinHeight = 180;
                mapItemArea.MaxHeight = 180;
                mapItemArea.Height = 180;


                // The dialog starts from the area's current fill, transparency, selected fill and
                // line brushes.
                mapItemArea.FillBrush = mapArea.Fill;
                mapItemArea.FillTransparent = mapArea.FillTransparency;
                mapItemArea.SelectFillBrush = mapArea.SelectFill;
                mapItemArea.LineBrush = mapArea.LineBrush;
                // On confirmation the four values are copied back and the area is flagged as
                // changed; the dialog is closed either way.
                mapItemArea.Finish += isOK =>
                {
                    if (isOK)
                    {
                        mapArea.Fill = mapItemArea.FillBrush;
                        mapArea.SelectFill = mapItemArea.SelectFillBrush;
                        mapArea.FillTransparency = mapItemArea.FillTransparent;
                        mapArea.LineBrush = mapItemArea.LineBrush;
                        mapArea.IsChange = true;

                    }
                    mapItemArea.Close();

                };
                mapItemArea.ShowDialog(null, false, false);
            }
            else
            {
                // Shown when nothing was hit or when the hit item is not an area.
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.SetAreaMapError"), null);
            }

        }

        private void uitree_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
