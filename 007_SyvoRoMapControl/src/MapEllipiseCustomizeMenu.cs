/*
 * Derives from UiBaseCustomizeMenu and adds no members or behavior of its own.
 */
using System.Windows.Controls;

namespace SyvoRo.MapControl
{
    public class MapEllipiseCustomizeMenu: UiBaseCustomizeMenu
    {
        public MapEllipiseCustomizeMenu() : base()
        {

        }

    }
}
