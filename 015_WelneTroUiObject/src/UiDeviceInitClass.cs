/*
 * Registers a creator for each of the listed device, point, alarm, linkage and related wrapper
 * classes through InitDllAllClass. An instance also tracks in m_bExit whether it has been
 * disposed: IsExit reports that flag, and only Dispose(true) sets it.
 */
using System;
using System.Runtime.InteropServices;

namespace WelneTro.UiObject
{
    /// <summary>
    /// Registers the device, point, alarm-class and linkage wrappers, as the other object
    /// assemblies' init classes do (called by the DllInit loader).
    /// </summary>
    public class UiDeviceInitClass : IDisposable
    {
        /// <summary>
        /// Starts false in the constructor and becomes true only through Dispose(true).
        /// </summary>
        protected bool m_bExit;

        /// <summary>
        /// The bool is marshalled as a single byte when called from native code.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsExit()
        {
            return m_bExit;
        }

        /// <summary>
        /// Protected, so only a derived class can create an instance.
        /// </summary>
        protected UiDeviceInitClass()
        {
            m_bExit = false;
        }

        /// <summary>
        /// Each call adds a creator keyed by that class's ClassId.
        /// </summary>
        public static void InitDllAllClass()
        {
            UiDeviceBase.Init_NameObject();
            UiVirtualDevice.Init_NameObject();
            UiDeviceChannel.Init_NameObject();
            UiComChannel.Init_NameObject();
            UiDevicePoint.Init_NameObject();
            UiAnalogPoint.Init_NameObject();
            UiNumericPoint.Init_NameObject();
            UiDigitalPoint.Init_NameObject();
            UiBinaryPoint.Init_NameObject();
            UiFloatPoint.Init_NameObject();
            UiMultiStatePoint.Init_NameObject();
            UiStringPoint.Init_NameObject();
            UiDateTimePoint.Init_NameObject();
            UiCardNumberPoint.Init_NameObject();
            UiAlarmClass.Init_NameObject();
            UiLinkageClass.Init_NameObject();
            UiLinkageTemplate.Init_NameObject();
            UiDeviceScheduledTask.Init_NameObject();
            UiDevicePointClass.Init_NameObject();
            UiAlarmCondition.Init_NameObject();
            UiDevicePointAlarmCondition.Init_NameObject();
            UiAlarmTemplate.Init_NameObject();
            UiAlarmFilterWay.Init_NameObject();
            UiLinkage.Init_NameObject();
        }

        /// <summary>
        /// Dispose(false) leaves m_bExit unchanged.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                m_bExit = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Dispose(true) has already done the work, so the finalizer need not run.
            GC.SuppressFinalize(this);
        }
    }
}
