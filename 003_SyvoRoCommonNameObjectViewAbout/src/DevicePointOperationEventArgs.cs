/*
 * Event data holding one UiDevicePoint, which is set through the DevicePoint property after
 * construction, for events about an operation on a device point.
 */
using System;
using WelneTro.UiObject;

namespace SyvoRo.Common.NameObjectViewAbout
{
    public class DevicePointOperationEventArgs : EventArgs
    {
        private UiDevicePoint m_DevicePoint;
        public DevicePointOperationEventArgs()
        {
        }

        public UiDevicePoint DevicePoint
        {
            get { return m_DevicePoint; }
            set { m_DevicePoint = value; }
        }
    }
}
