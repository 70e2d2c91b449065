/*
 * Wraps a native social security record pointer in a disposable class. Type reads and writes it
 * through Module1, returning 0 and ignoring writes when the pointer is null. Release and Dispose
 * both reach Dispose(true), which calls DestroySocialSecurity.
 */
namespace WelneTro.UiObject
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public partial class UiSocialSecurity : IDisposable
    {
        /// <summary>
        /// A null pointer means no native record is attached.
        /// </summary>
        private unsafe CSocialSecurity* m_pSocialSecurity;

        public unsafe int Type
        {
            get
            {
                int type;
                if (this.m_pSocialSecurity == null)
                {
                    type = 0;
                }
                else
                {
                    type = Module1.CSocialSecurity_GetType(this.m_pSocialSecurity);
                }
                return type;
            }
            set
            {
                if (this.m_pSocialSecurity != null)
                {
                    Module1.CSocialSecurity_SetType(this.m_pSocialSecurity, value);
                }
            }
        }

        /// <summary>
        /// Goes through IDisposable, so it does the same work as calling Dispose directly.
        /// </summary>
        public void Release()
        {
            IDisposable disposable = this;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Only the explicit path destroys the native record. With disposing false, nothing is released
            // here.
            if (disposing)
            {
                this.DestroySocialSecurity();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Keeps any finalizer from running once the record has been destroyed explicitly.
            GC.SuppressFinalize(this);
        }
    }
}
