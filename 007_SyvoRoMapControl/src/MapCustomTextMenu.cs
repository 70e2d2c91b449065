/*
 * Builds the custom text menu by clearing inherited items and passing the "MapCustomText" key and
 * this type to GetMenu.
 */
using System.Windows.Controls;
using System.Windows;
using WelneTro.Tree;
using VCom.Windows;
using System.Windows.Media.Animation;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.MapControl
{
    public class MapCustomTextMenu : MapCustomizeMenu {
        public MapCustomTextMenu(object baseControl) : base(baseControl) {
            this.Items.Clear();
            GetMenu("MapCustomText", this.GetType());
        }
    }
}
