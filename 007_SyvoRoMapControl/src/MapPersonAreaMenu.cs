/*
 * Context menu for area items in the map editor. Both actions resolve the item under the cursor
 * from the editor's MapItemIndex into the canvas children, where -1 means nothing was hit.
 * SpecifyNode lets the user pick one class-62 object in a tree dialog, preselecting the item's
 * current binding. It then rekeys the item and updates the canvas index of items per key.
 * SetPersonItem opens an editor for a MapMainPersonArea item and flags it changed on OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiAccess;
using WelneTro.MapCtrl;
using VCom.Windows.Dialog;
using WelneTro.UiObject;
using WelneTro.Services;
using WelneTro.MessageCommonStruct;
using System.Windows.Input;
using System.Windows;
using WelneTro.Tree;
using WelneTro.Utility.MultiLanguage;
using VCom.Windows;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// 人员区域菜单
    /// </summary>
    public class MapPersonAreaMenu : UiBaseCustomizeMenu
    {
        #region 变量
        /// <summary>
        /// 选中的编辑器
        /// </summary>
        private EditeMapControl m_Mapcontrol;

        /// <summary>
        /// 当前命中的图元
        /// </summary>
        private MapItem m_HitItem;
        
        #endregion

        #region  构造函数
        /// <summary>
        /// 构造方法
        /// </summary>
        public MapPersonAreaMenu(object baseControl)
        {
            // The control is kept both in Data and as a typed field; a non-EditeMapControl
            // argument throws InvalidCastException.
            this.Data.Add(baseControl);
            m_Mapcontrol = (EditeMapControl)baseControl;

            GetMenu("MapPersonAreaMenu", this.GetType());
        }
        #endregion

        #region  方法
        /// <summary>
        /// 绑定节点显示区域信息（绑定区域菜单）
        /// </summary>
        public void SpecifyNode()
        {
          if (m_Mapcontrol.MapItemIndex == -1)
          {
              m_HitItem = null;
          }
          else
          {
              // The "as" cast leaves m_HitItem null when the child at that index is not a MapItem,
              // which later stops the dialog from being shown.
              m_HitItem = m_Mapcontrol.GetMapCtrl().UiMapCanvas.Children[m_Mapcontrol.MapItemIndex] as MapItem;
          }

            //创建windows
            NameObjectSelectDialog selectWin = new NameObjectSelectDialog();
            selectWin.Header = MultiLanguageHelper.GetMultiLanguage("MapMenu.SetBindingArea");
            // Both the loaded data and the checkbox visibility are filtered to class id 62. With
            // MultiSelect off, at most one object is bound.
            selectWin.Selector.FilterForLoadData = new FilterItem[]{
                new FilterItem() { ClassaID = 62/*RangeStatusClass**/}
            };
            
            selectWin.Selector.MultiSelect = false;
            selectWin.Selector.MainTreeView.CheckBoxVisibilityFilter = new FilterItem[]{
                new FilterItem() { ClassaID = 62}
            };

            //根据数据选中信息


            //创建传送结构体
            String key = null;
            if (m_HitItem != null)
            {
                key = m_HitItem.Key;
            }

            //如果有值预先显示则显示
            if (key != null)
            {
                // The GraphicItem is only used to parse the existing key into ChildClassID and
                // ChildID.
                GraphicItem graphic = new GraphicItem();

                UiTreeData treeData = FrameworkWindowHolder.FrameworkWindow.ServerManager.TreeData;

                foreach (var item in FrameworkWindowHolder.FrameworkWindow.ServerManager.Communications)
                {
                    UiTreeServerDataNode node = treeData.GetServerNodeByCommunication(item);

                    // The lookup inside does not depend on the visited tree node. It repeats the
                    // same GetNode for every node under each communication's server node.
                    // SetPreselectNameObject is called each time the lookup succeeds.
                    node.ForEach(delegate(UiTreeDataNode tree)
                    {
                        UiTreeDataNode dataNode = treeData.GetNode(item.TopLevelServerNodeID, (UiClassID)graphic.GetStringToStruct(key).ChildClassID, graphic.GetStringToStruct(key).ChildID);

                        if (dataNode != null)
                        {
                            Dictionary<int, System.Collections.Generic.IEnumerable<UiObjectIdentity>> dicSelectedValue = new Dictionary<int, System.Collections.Generic.IEnumerable<UiObjectIdentity>>();

                            dicSelectedValue.Add(dataNode.TopLevelServerNodeID, new UiObjectIdentity[]{new UiObjectIdentity(dataNode.ObjectInfo.ObjectClassId
                                ,dataNode.ObjectInfo.Id)});
                            selectWin.Selector.SetPreselectNameObject(dicSelectedValue);
                        }
                    });
                }
            }


            // When the editor has tab tree data, the selector is rooted at that tab's top-level
            // server node.
            if (m_Mapcontrol.TabTreeData != null)
            {
                selectWin.Selector.RootNode = m_Mapcontrol.TabTreeData.TopLevelServerNode;
            }




            // The callback captures this local copy, so a later call that reassigns m_HitItem does
            // not change the item this dialog binds. With no hit item, the method returns without
            // showing the dialog.
            MapItem hitItem = m_HitItem;
            if (hitItem == null)
                return;
            //显示弹窗
            selectWin.ShowDialog(delegate(object sender, UiWindowStateChangedEventArgs e)
            {               
                if (selectWin.DialogResult == DialogResult.OK)
                {
                    GraphicItem graphic = new GraphicItem();

                    UiTreeDataNode[] selectObject = selectWin.Selector.SelectionTreeDataNode.ToArray();

                    // Binding needs a focused node and at least one selection; only the first
                    // selected object's class id and id are used.
                    if (hitItem != null && selectWin.Selector.MainTreeView.FocusedNode != null &&
                        selectObject.Length > 0 && selectWin.DialogResult == DialogResult.OK)
                    {
                        //设置绑定对象
                        graphic.ChildClassID =(int) selectObject[0].ObjectInfo.ObjectClassId;
                        graphic.ChildID = selectObject[0].ObjectInfo.Id;

                        // An unbound item has no entry in the canvas index, so it only gets the
                        // new key and is redrawn.
                        if (hitItem.Key == null)
                        {
                            hitItem.Key = graphic.GetStringKey();
                            hitItem.ReDraw();
                        }
                        else
                        {
                            var canvas = m_Mapcontrol.GetMapCtrl().UiMapCanvas;
                            List<MapItem> sameKeyItems;
                            // DicUiClassMapItem lists the items sharing each key. For example, if
                            // [A, B] share a key, rebinding A leaves [B] and keeps the key.
                            // Rebinding B afterwards empties the list and removes the key.
                            if (canvas.DicUiClassMapItem.TryGetValue(hitItem.Key, out sameKeyItems))
                            {
                                //绑定对象未改变
                                if (hitItem.Key == graphic.GetStringKey())
                                {
                                    // If the key is unchanged, this returns from the callback, so
                                    // IsChange is not set either.
                                    return;
                                }
                                canvas.AddDeleteItem(hitItem);
                                sameKeyItems.Remove(hitItem);
                                if (sameKeyItems.Count == 0)
                                {
                                    canvas.DicUiClassMapItem.Remove(hitItem.Key);
                                }
                            }
                            else
                            {
                                // A keyed item missing from the index is still passed to
                                // AddDeleteItem before it is rekeyed.
                                canvas.AddDeleteItem(hitItem);
                            }
                            hitItem.Key = graphic.GetStringKey();
                            hitItem.ReDraw();
                        }

                        //修改之后置为真信息
                        hitItem.IsChange = true;
                    }

                }
            }
            );
         
           
        }
        /// <summary>
        /// 设置人员显示
        /// </summary>
        public void SetPersonItem()
        {
            if (m_Mapcontrol.MapItemIndex == -1)
            {
                m_HitItem = null;
            }
            else
            {
                // The lookup is the same as in SpecifyNode, but it reaches the canvas through the
                // mMapCtrl field instead of GetMapCtrl().
                m_HitItem =m_Mapcontrol.mMapCtrl.UiMapCanvas.Children[m_Mapcontrol.MapItemIndex] as MapItem;
            }

            //如果不是绑定区域图元则跳出
            MapMainPersonArea currentMapPerson = m_HitItem as MapMainPersonArea;
            // Any other item type, or no hit at all, ends the method without opening a dialog.
            if (currentMapPerson == null)
                return;

            //创建对话框并且赋值
            EditMainMapPerson editpesonwin = new EditMainMapPerson(currentMapPerson);

            // The dialog receives the area item itself. Only the changed flag is set here, and
            // only on OK.
            editpesonwin.ShowDialog(delegate(object obj, UiWindowStateChangedEventArgs even)
            {
                if (editpesonwin.DialogResult == DialogResult.OK)
                {
                    currentMapPerson.IsChange = true;
                }
            });
           
        }
        #endregion
    }
}
