/*
 * Pairs a device and point index with a HashSet of custom alarm items; the set is null until
 * assigned through the property.
 */
using System.Collections.Generic;
using WelneTro.UiObject;
namespace WelneTro.UiObject
{
    public partial class UiDevicePointCustomAlarm
    {
        public int Device;
        public int PointIndex;
        HashSet<UiDevicePointCustomAlarmItem> m_CustomAlarmItemSet;
        public HashSet<UiDevicePointCustomAlarmItem> CustomAlarmItemSet
        { get { return m_CustomAlarmItemSet; } set { m_CustomAlarmItemSet = value; } }
    }
}
