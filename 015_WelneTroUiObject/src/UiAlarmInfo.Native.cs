namespace WelneTro.UiObject
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The half of UiAlarmInfo that reads and owns its native alarm record.
    /// </summary>
    public partial class UiAlarmInfo
    {
        ~UiAlarmInfo()
        {
            Dispose(false);
        }

        /// <summary>
        /// A copy of the alarm's parameters.
        /// </summary>
        public unsafe int[] Param
        {
            get
            {
                int[] param = new int[8];
                for (int i = 0; i < param.Length; i++)
                {
                    param[i] = m_pAlarmInfo->Param[i];
                }
                return param;
            }
        }

        private void ReleaseManaged()
        {
            ReleaseNative();
        }

        private unsafe void ReleaseNative()
        {
            NativeMemory.Free(m_pAlarmInfo);
            m_pAlarmInfo = null;
        }
    }
}
