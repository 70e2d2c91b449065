/*
 * Context menu for map text: the constructor adds the passed control to the inherited Data list,
 * then calls GetMenu with the key "MapTextMenu" and this type.
 */
using System.Windows.Controls;
using WelneTro.MapCtrl;
using System.Windows;
using VCom.Windows;
using WelneTro.UiMessage;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.MapControl.MapUtility
{
    public class MapTextMenu : UiBaseCustomizeMenu
    {
        private MapItem m_HitItem;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="baseControl"></param>
        public MapTextMenu(object baseControl)
        {
            this.Data.Add(baseControl);
            GetMenu("MapTextMenu", this.GetType());
        }
    }
}
