using System;
using System.Windows;
using WelneTro.UiObject;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// Editor of a binary point, and of a string point with the output choice shown; shown in a
    /// popup dialog, OK/Cancel raise Finshed.
    /// </summary>
    public class BinaryDevicePoint : DevicePointEditControl
    {
        public event Action<bool> Finshed;

        public BinaryDevicePoint(UiDevicePoint devicePoint = null)
        {
            OutputVisibility = Visibility.Collapsed;
            DevicePointObject = devicePoint;
            ShowPoint(devicePoint);
            AddOkCancel(ok =>
            {
                if (Finshed != null)
                {
                    Finshed(ok);
                }
            });
        }

        /// <summary>
        /// The point being edited; null when a new one is made.
        /// </summary>
        public UiDevicePoint DevicePointObject { get; private set; }
    }
}
