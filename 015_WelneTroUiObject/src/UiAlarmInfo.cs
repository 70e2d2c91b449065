/*
 * Wraps a raw pointer to a native _AlarmInfo and chooses what to release by the disposing flag:
 * the public Dispose() takes the managed path and then suppresses finalization.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace WelneTro.UiObject
{
    public partial class UiAlarmInfo : IDisposable
    {
        protected unsafe _AlarmInfo* m_pAlarmInfo;

        public unsafe UiAlarmInfo(_AlarmInfo* pAlarmInfo)
        {
            // Stores the caller's pointer as given, with no null check.
            m_pAlarmInfo = pAlarmInfo;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // A true flag runs only ReleaseManaged and a false flag runs only ReleaseNative, so
            // each call releases just one side.
            if (disposing)
            {
                ReleaseManaged();
            }
            else
            {
                ReleaseNative();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Keeps the runtime from finalizing this object once it has been disposed explicitly.
            GC.SuppressFinalize(this);
        }
    }
}
