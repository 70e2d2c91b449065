/*
 * Grid row wrapper that holds a filter type together with the name copied from it for display.
 */
using WelneTro.UiObject;

namespace SyvoRo.WorkStation.DeviceMonitor
{
    public class UiFilterTypeData
    {
        public UiFilterType FilterTypeData
        {
            get;
            set;
        }
        public string StrName
        {
            get;
            set;
        }
    }
}
