/*
 * Builds WPF context menus for items on a map editing canvas, picking either a dedicated menu
 * class or a hand-built ContextMenu from the item's runtime type, plus batch menus when several
 * items are selected. One shared instance comes from GetSingleObject. GetMapItemContextMenu stores
 * the editor's map control in m_mapCtrl, and the group-menu click handlers later read that field
 * and the canvas's current SelectItem, so they act on the control passed in most recently. Batch
 * menus gather cells and text items into lists that their click handlers capture; a settings
 * dialog then applies the same values to every gathered item on OK. Deletes of groups and multiple
 * items ask for confirmation before removing from the canvas.
 */
using System.Collections.Generic;
using System.Linq;
using WelneTro.MapCtrl;
using System.Windows.Controls;
using System.Windows.Media;

using WelneTro.Utility.MultiLanguage;
using VCom.Windows;
using System.Windows;

namespace SyvoRo.MapControl
{
    public class ManagerMapMenu
    {
        /// <summary>
        /// Holds the single shared instance; it is created on the first GetSingleObject call and
        /// reused afterwards.
        /// </summary>
        private static ManagerMapMenu s_ManagerMapMenu;
        /// <summary>
        /// Overwritten on every GetMapItemContextMenu call. The group handlers (delete, ungroup,
        /// export, set text cell) reach the canvas through it, so they depend on that method having
        /// run for the right editor first.
        /// </summary>
        private WelneTro.MapCtrl.MapCtrlEx m_mapCtrl;

        #region 单子模式
        /// <summary>
        /// Private so that instances can only be obtained through GetSingleObject.
        /// </summary>
        private ManagerMapMenu()
        { }

        /// <summary>
        /// Creates the instance on the first call; every later call returns that same object, so
        /// m_mapCtrl is shared by all callers.
        /// </summary>
        public static ManagerMapMenu GetSingleObject()
        {
            if (s_ManagerMapMenu == null)
            {
                s_ManagerMapMenu = new ManagerMapMenu();
            }

            return s_ManagerMapMenu;
        }
        #endregion 单子模式

        /// <summary>
        /// Tests mapItem against types in a fixed order, and the first matching branch decides the
        /// menu, so the order matters. For example, MapCustomizeText is tested before the general
        /// image branch, and an image whose Parent is a MapAutoArrangementItem gets the delete-only
        /// menu. mapItem is ref because a MapCustomizeCell is replaced by its Parent, and the
        /// caller sees that replacement.
        /// </summary>
        public ContextMenu GetMapItemContextMenu(EditeMapControl editcontrol, ref MapItem mapItem)
        {
            // Saved so that the handlers attached in the group branch can still reach the canvas
            // when they are clicked later.
            m_mapCtrl = editcontrol.mMapCtrl;
            if (mapItem is MapCurveView)
            {
                return new MapCurveViewMenu(editcontrol);
            }
            else if (mapItem is MapCustomizeBaseCell || mapItem is MapCustomizeCell)
            {
                if (mapItem is MapCustomizeCell)
                {
                    // A child cell is swapped for its owning cell so the menu works on the parent.
                    // Because the parameter is ref, the caller's variable now refers to the parent
                    // as well.
                    mapItem = ((MapCustomizeCell)mapItem).Parent;
                }

                // If the parent is not a MapCustomizeBaseCell, the as-cast gives null, neither
                // branch returns, and the method falls through to return null.
                var _mapItem = mapItem as MapCustomizeBaseCell;
                // The choice rests on DefaultCell: a base cell without one gets MapCustomizeMenu,
                // and a base cell with one gets MapCharacterControlMenu.
                if (_mapItem != null && _mapItem.DefaultCell == null)
                {
                    return new MapCustomizeMenu(editcontrol);
                }
                else if (_mapItem != null)
                {
                    return new MapCharacterControlMenu(editcontrol);
                }
            }
            else if (mapItem is MapAutoArrangementItem || (mapItem is MapItemImage && ((MapItemImage)mapItem).Parent is  MapAutoArrangementItem))
            {
                // A ref parameter cannot be used inside a lambda, so the item is copied into a
                // local that the click handler captures. The handler then removes exactly this
                // item.
                MapItem deleteitem = mapItem;
                ContextMenu contextmenu = new ContextMenu();
                MenuItem deleteMenu = new MenuItem();
                deleteMenu.Header = MultiLanguageHelper.GetMultiLanguage("EditeMapControl.Delete", editcontrol);
                deleteMenu.Click += (obj, even) =>
                {
                    // Removes the item at once, with no confirmation dialog, unlike the group and
                    // multi-item deletes.
                    editcontrol.mMapCtrl.UiMapCanvas.RemoveItem(deleteitem);
                };
                contextmenu.Items.Add(deleteMenu);

                return contextmenu;
            }
            else if (mapItem is MapItemPie)
            {
                if (mapItem != null)
                {
                    return new MapItemPieMenu(editcontrol);
                }
            }
            else if (mapItem is MapMainPersonArea)
            {
                if (mapItem != null)
                {
                    return new MapPersonAreaMenu(editcontrol);
                }
            }
            else if (mapItem is MapItemArea)
            {
                if (mapItem != null)
                {
                    return new MapAreaCustomizeMenu(editcontrol);
                }
            }
            else if (mapItem is MapCustomizeText)
            {
                if (mapItem != null)
                {
                    return new MapCustomTextMenu(editcontrol);
                }
            }
            else if (mapItem != null && mapItem is MapItemImage && !(mapItem is MapCustomizeText) && ((MapItemImage)mapItem).Parent == null)
            {
                if (mapItem != null)
                {
                    return new MapItemImageCustomizeMenu(editcontrol);
                }
            }
            else if (mapItem is MapItemGroup)
            {
                // Group menu handlers are instance methods that do not capture mapItem. They look
                // the group up again through m_mapCtrl's SelectItem when clicked, so they act on
                // whatever is selected at that moment.
                ContextMenu contextmenu = new ContextMenu();
                MenuItem deleteMenu = new MenuItem();

                // The deleteMenu variable is reused for each entry. Each new MenuItem is a
                // separate entry, added to the menu before the variable is reassigned.
                deleteMenu.Header = MultiLanguageHelper.GetMultiLanguage("EditeMapControl.CancelMakeUp", editcontrol);
                deleteMenu.Click += menuUnCombination_Click;
                contextmenu.Items.Add(deleteMenu);

                deleteMenu = new MenuItem();
                deleteMenu.Header = MultiLanguageHelper.GetMultiLanguage("EditeMapControl.Export", editcontrol);
                deleteMenu.Click += menuExportCell_Click;
                contextmenu.Items.Add(deleteMenu);

                deleteMenu = new MenuItem();
                deleteMenu.Header = MultiLanguageHelper.GetMultiLanguage("EditeMapControl.Delete", editcontrol); ;

                deleteMenu.Click += menuDelete_Click;
                contextmenu.Items.Add(deleteMenu);
                // The set-text-cell entry is offered only when at least one direct child is a base
                // cell with a DefaultCell; the scan stops at the first such child.
                bool isStrCell = false;
                foreach (MapItem item in ((MapItemGroup)mapItem).ChildMapItem)
                {
                    if (item is MapCustomizeBaseCell && ((MapCustomizeBaseCell)item).DefaultCell != null)
                    {
                        isStrCell = true;
                        break;
                    }
                }

                if (isStrCell)
                {
                    deleteMenu = new MenuItem();
                    deleteMenu.Header = MultiLanguageHelper.GetMultiLanguage("EditeMapControl.SetTextCell", editcontrol);

                    deleteMenu.Click += menuSetGroupTextCell_Click;
                    contextmenu.Items.Add(deleteMenu);
                }
                return contextmenu;
            }
            else if (mapItem is MapTable)
            {
                return new MapTableMenu(editcontrol);
            }

            // Reached for null, for unmatched types, and for a customize cell whose parent is not
            // a base cell.
            return null;
        }

        /// <summary>
        /// Builds the multi-selection menu for an editor. A combination entry is created first, but
        /// when one item or none is selected the method returns null and that entry is discarded.
        /// </summary>
        public ContextMenu GetBatchSetMapitemMenu(EditeMapControl editcontrol)
        {
            ContextMenu contextmenu = new ContextMenu();
            MenuItem deleteMenu;
            MenuItem combinationMenu = new MenuItem();
            combinationMenu.Header = MultiLanguageHelper.GetMultiLanguage("组合", this);

            combinationMenu.Click += (sender, even) =>
            {
                // Groups the selected items and redraws everything, then resets each item's
                // main-select and delete flags.
                editcontrol.mMapCtrl.UiMapCanvas.Combination(editcontrol.mMapCtrl.UiMapCanvas.SelectMapItems);
                editcontrol.mMapCtrl.UiMapCanvas.UseDrawMethods(ShowModel.SHOW_ALL);

                foreach (var item in editcontrol.mMapCtrl.UiMapCanvas.SelectMapItems)
                {
                    item.IsMainSelect = false;
                    item.IsDelete = false;
                }

                // The selection is cleared only after the loop, because clearing inside it would
                // change the collection being enumerated.
                editcontrol.mMapCtrl.UiMapCanvas.SelectMapItems.Clear();
            };
            contextmenu.Items.Add(combinationMenu);

            // The batch, delete and combination entries are returned only for two or more selected
            // items.
            if (editcontrol.mMapCtrl.UiMapCanvas.SelectMapItems.Count > 1)
            {
                // Both locals start as null, so each ?? in the Click registrations below assigns
                // the lambda and attaches it once to its menu item.
                RoutedEventHandler simpletextOne = null;
                RoutedEventHandler simpletextMany = null;
                var btnclass = new MenuItem();
                btnclass.Header = "批量设置图元";

                // The lists are filled while the menu is built, and the handlers capture them. A
                // click therefore applies to the items selected when the menu was opened, even if
                // the selection has changed since.
                List<MapCustomizeBaseCell> lstcell = new List<MapCustomizeBaseCell>();
                List<MapCustomizeText> lsttext = new List<MapCustomizeText>();
                foreach (var item in editcontrol.mMapCtrl.UiMapCanvas.SelectMapItems)
                {
                    if (item is MapCustomizeBaseCell || item is MapCustomizeCell)
                    {
                        var cellitem =item;
                        if (item is MapCustomizeCell)
                        {
                            cellitem = ((MapCustomizeCell)cellitem).Parent;
                        }
                        MapCustomizeBaseCell mapcharacterControl = cellitem as MapCustomizeBaseCell;
                        // Only base cells with a DefaultCell are kept, and a child cell counts
                        // through its parent. Two selected children of one parent P give lstcell
                        // [P, P], so P receives the settings twice.
                        if (mapcharacterControl != null && mapcharacterControl.DefaultCell != null)
                        {
                            lstcell.Add(mapcharacterControl);
                        }                       
                    }
                    else if (item is MapCustomizeText && item != null)
                    {
                        lsttext.Add((MapCustomizeText)item);
                    }
                }

                
                if (lstcell.Count > 0)
                {
                    var batchsetcellMenu = new MenuItem();
                    batchsetcellMenu.Header = "设置字符串参数";

                    // The dialog starts from fixed preset values, not from the selected cells. On
                    // OK every listed cell receives the same font, color, size, accuracy, unit,
                    // offsets and description.
                    batchsetcellMenu.Click += simpletextOne ?? (simpletextOne = (sender, even) =>
                     {
                         SetCharacterControl setCharacter = new SetCharacterControl();
                         setCharacter.Header = MultiLanguageHelper.GetMultiLanguage("MapCharacterControlMenu.SetCharacterHeader", typeof(MapCharacterControlMenu));
                         setCharacter.Width = 300;
                         setCharacter.MinWidth = 300;
                         setCharacter.MaxWidth = 300;
                         setCharacter.Height = 310;
                         setCharacter.Font = "宋体";
                         setCharacter.FontSize = 36;
                         setCharacter.FontColor = Brushes.Black;
                         setCharacter.AccuracyMedian = -1;
                         setCharacter.StartLeft = 0;
                         setCharacter.StartTop = 0;

                         // Finish fires with the dialog's result. Values are copied only when isOk
                         // is true, but the dialog is closed in both cases.
                         setCharacter.Finish += (isOk) =>
                         {
                             if (isOk == true)
                             {
                                 foreach (MapCustomizeBaseCell mapcharacterControl in lstcell)
                                 {
                                     // All fields are assigned before ReDraw, so each cell is
                                     // drawn once with the complete new settings.
                                     mapcharacterControl.IsChange = true;
                                     mapcharacterControl.DefaultCell.FontStyle.Fontfamily = setCharacter.Font;
                                     mapcharacterControl.DefaultCell.FontStyle.FontColor = setCharacter.FontColor;
                                     mapcharacterControl.DefaultCell.FontStyle.FontSize = setCharacter.FontSize;
                                     mapcharacterControl.DefaultCell.ValueAccuracy = setCharacter.AccuracyMedian;
                                     mapcharacterControl.DefaultCell.ValueUnit = setCharacter.UnitValue;
                                     
                                     mapcharacterControl.StartLeft = setCharacter.StartLeft;
                                     mapcharacterControl.StartTop = setCharacter.StartTop;
                                     mapcharacterControl.Description = setCharacter.Description;
                                     mapcharacterControl.ReDraw();
                                 }
                             }
                             setCharacter.Close();
                         };
                         setCharacter.ShowDialog(null, false, false);
                     });
                    btnclass.Items.Add(batchsetcellMenu);
                }

                if (lsttext.Count > 0)
                {
                    var batchsetcellMenu = new MenuItem();
                    batchsetcellMenu.Header = "设置文本参数";
                    batchsetcellMenu.Click += simpletextMany ?? (simpletextMany = (sender, even) =>
                    {
                        SimpleMapTextSetWin simpletext = new SimpleMapTextSetWin();
                        simpletext.Header = "设置文本参数";
                        // The callback checks DialogResult, so closing without OK leaves every
                        // text item unchanged.
                        simpletext.ShowDialog((obj, e) =>
                        {                          
                            if (simpletext.DialogResult == DialogResult.OK)
                            {
                                foreach (MapCustomizeText mapcustomtest in lsttext)
                                {
                                    mapcustomtest.FontColor = simpletext.FontColor;
                                    mapcustomtest.FontItalic = simpletext.FontItalic;
                                    mapcustomtest.FontThick = simpletext.FontThick;
                                    mapcustomtest.FontFamily = simpletext.FontStyle;
                                    mapcustomtest.IsChange = true;
                                    // FontSize arrives as text and goes through int.Parse. Text
                                    // such as "12.5" or an empty string throws FormatException at
                                    // this point, after the earlier font fields of that item were
                                    // already set.
                                    mapcustomtest.FontSize = int.Parse(simpletext.FontSize);
                                }
                            }
                        }, false, false);
                    });
                    btnclass.Items.Add(batchsetcellMenu);
                }              

                // The batch submenu appears only if it got a cell or text entry. A selection of
                // two plain images yields no submenu, leaving only combination and delete.
                if (btnclass.Items.Count > 0)
                {
                    contextmenu.Items.Add(btnclass);
                }

                //批量删除
                deleteMenu = new MenuItem();
                deleteMenu.Header = "删除多个";

                // After confirmation, every item in the canvas selection is removed.
                deleteMenu.Click += delegate (object sender, RoutedEventArgs even)
                {
                    UiMessageBox.ShowDialog("是否删除?",
                        "提示",
                        UiMessageButtons.OKAndCanel,
                        new UiMessageBox.OKAndCanelEvenTreatment(dialog =>
                        {

                            if (dialog == DialogResult.OK)
                            {
                                // Reads the selection when the user confirms, not the lists built
                                // when the menu was opened.
                                foreach (MapItem mapitem in editcontrol.mMapCtrl.UiMapCanvas.SelectMapItems)
                                {
                                    editcontrol.mMapCtrl.UiMapCanvas.RemoveItem(mapitem);
                                }
                            }
                        }));
                };
                contextmenu.Items.Add(deleteMenu);
            }
            else
            {
                return null;
            }

            return contextmenu;
        }

        /// <summary>
        /// Works like GetBatchSetMapitemMenu but takes the map control directly, uses localized
        /// headers and has no combination entry. It returns null before building anything when one
        /// item or none is selected.
        /// </summary>
        public ContextMenu GetBatchSetCustomSimpleMapitemMenu(MapCtrlEx mactrl)
        {
            if (mactrl.UiMapCanvas.SelectMapItems.Count <= 1)
            {
                return null;
            }

            ContextMenu contextmenu = new ContextMenu();
            MenuItem batchMenu = new MenuItem();
            batchMenu.Header = MultiLanguageHelper.GetMultiLanguage("ManagerMapitem.BathSetCell", this);

            List<MapCustomizeBaseCell> cellList = new List<MapCustomizeBaseCell>();
            List<MapCustomizeText> textList = new List<MapCustomizeText>();
            foreach (MapItem item in mactrl.UiMapCanvas.SelectMapItems)
            {
                if (item is MapCustomizeBaseCell || item is MapCustomizeCell)
                {
                    // A child cell stands for its parent, so a parent reached through several
                    // selected children is listed once per child.
                    MapItem owner = item is MapCustomizeCell ? ((MapCustomizeCell)item).Parent : item;
                    MapCustomizeBaseCell baseCell = owner as MapCustomizeBaseCell;
                    if (baseCell != null && baseCell.DefaultCell != null)
                    {
                        cellList.Add(baseCell);
                    }
                }
                else if (item is MapCustomizeText)
                {
                    textList.Add((MapCustomizeText)item);
                }
            }

            if (cellList.Count > 0)
            {
                MenuItem cellMenu = new MenuItem();
                cellMenu.Header = MultiLanguageHelper.GetMultiLanguage("ManagerMapitem.SetChartCell", this);
                // Presets the dialog the same way as the editor batch menu. On OK it copies the
                // entered values into every collected cell's DefaultCell and position, then
                // redraws each cell.
                cellMenu.Click += (sender, even) =>
                {
                    SetCharacterControl setCharacter = new SetCharacterControl();
                    setCharacter.Header = MultiLanguageHelper.GetMultiLanguage("MapCharacterControlMenu.SetCharacterHeader", typeof(MapCharacterControlMenu));
                    setCharacter.Width = 300;
                    setCharacter.MinWidth = 300;
                    setCharacter.MaxWidth = 300;
                    setCharacter.Height = 295;
                    setCharacter.Font = "宋体";
                    setCharacter.FontSize = 36;
                    setCharacter.FontColor = Brushes.Black;
                    setCharacter.AccuracyMedian = -1;
                    setCharacter.StartLeft = 0;
                    setCharacter.StartTop = 0;
                    setCharacter.Finish += (isOk) =>
                    {
                        // Closing without OK still closes the dialog but changes no cell.
                        if (isOk)
                        {
                            foreach (MapCustomizeBaseCell cell in cellList)
                            {
                                cell.IsChange = true;
                                cell.DefaultCell.FontStyle.Fontfamily = setCharacter.Font;
                                cell.DefaultCell.FontStyle.FontColor = setCharacter.FontColor;
                                cell.DefaultCell.FontStyle.FontSize = setCharacter.FontSize;
                                cell.DefaultCell.ValueAccuracy = setCharacter.AccuracyMedian;
                                cell.DefaultCell.ValueUnit = setCharacter.UnitValue;
                                cell.StartLeft = setCharacter.StartLeft;
                                cell.StartTop = setCharacter.StartTop;
                                cell.Description = setCharacter.Description;
                                cell.ReDraw();
                            }
                        }
                        setCharacter.Close();
                    };
                    setCharacter.ShowDialog(null, false, false);
                };
                batchMenu.Items.Add(cellMenu);
            }

            if (textList.Count > 0)
            {
                MenuItem textMenu = new MenuItem();
                textMenu.Header = MultiLanguageHelper.GetMultiLanguage("ManagerMapitem.SetTextCell", this);
                textMenu.Click += (sender, even) =>
                {
                    SimpleMapTextSetWin simpletext = new SimpleMapTextSetWin();
                    simpletext.Title = MultiLanguageHelper.GetMultiLanguage("ManagerMapitem.SetTextCell", this);
                    // Applies color, italic, weight, family and size to each captured text item
                    // only when the dialog result is OK.
                    simpletext.ShowDialog((obj, args) =>
                    {
                        if (simpletext.DialogResult == DialogResult.OK)
                        {
                            foreach (MapCustomizeText text in textList)
                            {
                                text.FontColor = simpletext.FontColor;
                                text.FontItalic = simpletext.FontItalic;
                                text.FontThick = simpletext.FontThick;
                                text.FontFamily = simpletext.FontStyle;
                                text.IsChange = true;
                                // int.Parse throws on font-size text that is not an integer, which
                                // stops the loop partway through.
                                text.FontSize = int.Parse(simpletext.FontSize);
                            }
                        }
                    }, false, false);
                };
                batchMenu.Items.Add(textMenu);
            }

            if (batchMenu.Items.Count > 0)
            {
                contextmenu.Items.Add(batchMenu);
            }

            // Always added, since at least two items are selected here, so the returned menu has
            // at least this entry.
            MenuItem deleteMultiMenu = new MenuItem();
            deleteMultiMenu.Header = MultiLanguageHelper.GetMultiLanguage("ManagerMapitem.DeleteMulti", this);
            deleteMultiMenu.Click += (sender, even) =>
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ManagerMapitem.IsDelete", this),
                    MultiLanguageHelper.GetMultiLanguage("ManagerMapitem.Tips", this),
                    UiMessageButtons.OKAndCanel,
                    new UiMessageBox.OKAndCanelEvenTreatment(dialog =>
                    {
                        if (dialog == DialogResult.OK)
                        {
                            // Uses the selection current at confirmation, which may differ from
                            // the lists captured for the batch entries.
                            foreach (MapItem mapitem in mactrl.UiMapCanvas.SelectMapItems)
                            {
                                mactrl.UiMapCanvas.RemoveItem(mapitem);
                            }
                        }
                    }));
            };
            contextmenu.Items.Add(deleteMultiMenu);

            return contextmenu;
        }

        /// <summary>
        /// 单个删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuDelete_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing, not even open a dialog, unless m_mapCtrl is set and the canvas's
            // current SelectItem is a MapItemGroup.
            if (m_mapCtrl != null)
            {
                {
                    MapItemGroup mapgroup = m_mapCtrl.UiMapCanvas.SelectItem as MapItemGroup;
                    if (mapgroup != null)
                    {
                        UiMessageBox.ShowDialog("是否删除?",
                                    "提示",
                                    UiMessageButtons.OKAndCanel,
                                    new UiMessageBox.OKAndCanelEvenTreatment(dialog =>
                                    {
                                     
                                        if (dialog == DialogResult.OK)
                                        {
                                            // Removes each child from the canvas first, then
                                            // dissolves the group object itself.
                                            foreach (MapItem mapitem in mapgroup.ChildMapItem)
                                            {
                                                m_mapCtrl.UiMapCanvas.RemoveItem(mapitem);
                                            }
                                            mapgroup.UnCombination();
                                        }
                                    })
                                    );
                    }
                }
            }
        }

        /// <summary>
        /// After confirmation, dissolves the currently selected group and redraws the canvas. The
        /// group is looked up only after OK, so a non-group selection makes the confirmation do
        /// nothing.
        /// </summary>
        private void menuUnCombination_Click(object sender, RoutedEventArgs e)
        {
            UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("EditeMapControl.IsUngroup", typeof(EditeMapControl)), 
                MultiLanguageHelper.GetMultiLanguage("EditeMapControl.Tips", typeof(EditeMapControl)),
                UiMessageButtons.OKAndCanel,
                new UiMessageBox.OKAndCanelEvenTreatment(obj =>
                {
                    if(obj== DialogResult.OK)
                    {
                        MapItemGroup mapitemgroup = m_mapCtrl.UiMapCanvas.SelectItem as MapItemGroup;
                        if (mapitemgroup != null)
                        {
                            mapitemgroup.UnCombination();
                            m_mapCtrl.UiMapCanvas.UseDrawMethods(ShowModel.SHOW_ALL);
                        }
                    }
                })
                );

        }

        /// <summary>
        /// Asks for a file name and exports a group template from the canvas. A cancelled dialog
        /// returns false, so nothing is written.
        /// </summary>
        private void menuExportCell_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog mapdialog = new Microsoft.Win32.SaveFileDialog();
            mapdialog.AddExtension = true;
            mapdialog.DefaultExt = ".MapTemeplate";
            mapdialog.Filter = MultiLanguageHelper.GetMultiLanguage("EditeMapControl.MapTemeplateFile", typeof(EditeMapControl)) + "|*.SubMapTemeplate";
            // ShowDialog returns a nullable bool here; the empty-name check skips export when no
            // file name was chosen.
            if (mapdialog.ShowDialog().Value && mapdialog.FileName != "")
            {
                var exporttpl = new ExportMapTemeplate();
                // Passes the whole canvas rather than the group; the export call works out what to
                // write from it.
                exporttpl.SaveMapGroupTemplateFile(m_mapCtrl.UiMapCanvas, mapdialog.FileName, null);
                m_mapCtrl.UiMapCanvas.UseDrawMethods(ShowModel.SHOW_ALL);
            }
        }

        /// <summary>
        /// Opens the character settings dialog with its own presets. On OK it applies the values to
        /// the base-cell children of the group selected at that moment.
        /// </summary>
        private void menuSetGroupTextCell_Click(object sender, RoutedEventArgs e)
        {
            SetCharacterControl setCharacter = new SetCharacterControl();
            setCharacter.Header = MultiLanguageHelper.GetMultiLanguage("MapCharacterControlMenu.SetCharacterHeader", typeof(MapCharacterControlMenu));
            setCharacter.Width = 300;
            setCharacter.MinWidth = 300;
            setCharacter.MaxWidth = 300;
            setCharacter.Height = 295;
            setCharacter.Font = "微软雅黑";
            setCharacter.FontColor = Brushes.Black;
            setCharacter.FontSize = 20;
            setCharacter.AccuracyMedian = -1;
            setCharacter.UnitValue = "";
            setCharacter.StartLeft = 0;
            setCharacter.StartTop = 0;
            setCharacter.Description = "";
            setCharacter.Finish += (isOk) =>
            {
                if (isOk == true)
                {
                    // The group is read from the selection when OK is pressed; if the selection is
                    // no longer a group, nothing is changed and the dialog still closes.
                    MapItemGroup mapitemgroup = m_mapCtrl.UiMapCanvas.SelectItem as MapItemGroup;
                    if (mapitemgroup != null)
                    {
                        foreach (MapItem item in mapitemgroup.ChildMapItem)
                        {
                            // Only direct children that are base cells with a DefaultCell are
                            // updated. Child cells are not mapped to their parents here, unlike in
                            // the batch menus.
                            if (item is MapCustomizeBaseCell && ((MapCustomizeBaseCell)item).DefaultCell != null)
                            {
                                MapCustomizeBaseCell mapcharacterControl = (MapCustomizeBaseCell)item;
                                mapcharacterControl.IsChange = true;
                                mapcharacterControl.DefaultCell.FontStyle.Fontfamily = setCharacter.Font;
                                mapcharacterControl.DefaultCell.FontStyle.FontColor = setCharacter.FontColor;
                                mapcharacterControl.DefaultCell.FontStyle.FontSize = setCharacter.FontSize;
                                mapcharacterControl.DefaultCell.ValueAccuracy = setCharacter.AccuracyMedian;
                                mapcharacterControl.DefaultCell.ValueUnit = setCharacter.UnitValue;
                                mapcharacterControl.StartLeft = setCharacter.StartLeft;
                                mapcharacterControl.StartTop = setCharacter.StartTop;
                                mapcharacterControl.Description = setCharacter.Description;
                                mapcharacterControl.ReDraw();
                            }
                        }
                    }

                }
                setCharacter.Close();
            };
            setCharacter.ShowDialog(null, false, false);
        }
    }
}
