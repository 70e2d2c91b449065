/*
 * Wraps a native CDeviceActInfo pointer held in m_pObject, and reads and writes its device and
 * action values through Module1 calls that convert between int and uint.
 */
using System;



namespace WelneTro.UiObject
{
    public partial class UiDeviceAct :IDisposable
    {
        protected unsafe CDeviceActInfo* m_pObject;
        public unsafe CDeviceActInfo* PCDeviceActInfo
        {
            get { return m_pObject; }
        }



        public unsafe int Device
        {
            // A native value above int.MaxValue comes back negative; for example, 4294967295 reads
            // as -1.
            get { return (int)global::Module1.CDeviceActInfo_GetDevice(m_pObject); }
            set { global::Module1.CDeviceActInfo_SetDevice(m_pObject, (uint)value); }
        }

        public unsafe int Action
        {
            get { return (int)global::Module1.CDeviceActInfo_GetAction(m_pObject); }
            set { global::Module1.CDeviceActInfo_SetAction(m_pObject, (uint)value); }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Suppressing finalization after Dispose(true) keeps any finalizer from running the
            // disposal path a second time.
            GC.SuppressFinalize(this);
        }
    }
}
