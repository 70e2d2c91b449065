/*
 * A context menu for pie items on the map. Its constructor loads the "MapItemPieMenus" definition
 * in place of the inherited items, and Setting edits the selected pie through a dialog.
 */
using System.Windows.Controls;
using System.Windows;
using WelneTro.Tree;
using VCom.Windows;
using System.Windows.Media.Animation;
using WelneTro.Utility.MultiLanguage;
using WelneTro.MapCtrl;

namespace SyvoRo.MapControl
{
    public class MapItemPieMenu : MapCustomizeMenu {
        private UiTreeWithSearch uitree;
        public MapItemPieMenu(object baseControl) : base(baseControl) {
            this.Items.Clear();
            GetMenu("MapItemPieMenus", this.GetType());
        }
        public void Setting() {
            // Data[0] must be an EditeMapControl or the cast throws; a selection that is not a
            // MapItemPie makes the method do nothing.
            var pCurveView = (EditeMapControl)Data[0];
            var pMapCurveItem = pCurveView.SelectItem as MapItemPie;
            if (pMapCurveItem != null) {
                var curveView = new SetPieParameter(pMapCurveItem);
                curveView.Header = MultiLanguageHelper.GetMultiLanguage("MapItemPieMenu.SetPieParameter", this);
                curveView.Width = 300;
                curveView.Height = 180;
                curveView.ShowDialog((obj, even) => {
                    // Only a True result marks the item as changed; the dialog is closed either
                    // way.
                    if (curveView.DialogResult == VCom.Windows.DialogResult.True) {
                        pMapCurveItem.IsChange = true;
                    }
                    curveView.Close();
                });
            }
        }
        public static UiTreeNode FocusedNode;
    }
}
