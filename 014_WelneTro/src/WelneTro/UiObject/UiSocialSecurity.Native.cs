namespace WelneTro.UiObject
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The half of UiSocialSecurity that owns its native record.
    /// </summary>
    public partial class UiSocialSecurity
    {
        public unsafe UiSocialSecurity()
        {
            this.m_pSocialSecurity = (CSocialSecurity*) NativeMemory.AllocZeroed((nuint) sizeof(CSocialSecurity));
        }

        private unsafe void DestroySocialSecurity()
        {
            NativeMemory.Free(this.m_pSocialSecurity);
            this.m_pSocialSecurity = null;
        }
    }
}
