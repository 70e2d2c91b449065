namespace WelneTro.UiObject
{
    using System.Runtime.InteropServices;
    using UiAccess;

    /// <summary>
    /// The half of UiDeviceAct that owns its native action record.
    /// </summary>
    public partial class UiDeviceAct
    {
        public unsafe UiDeviceAct()
        {
            m_pObject = (CDeviceActInfo*) NativeMemory.AllocZeroed((nuint) sizeof(CDeviceActInfo));
        }

        ~UiDeviceAct()
        {
            Dispose(false);
        }

        protected virtual unsafe void Dispose(bool disposing)
        {
            NativeMemory.Free(m_pObject);
            m_pObject = null;
        }
    }
}
