using System;

namespace WelneTro.Reporting
{
    /// <summary>
    /// Exception information occurring during report rendering.
    /// </summary>
    public class ExceptionEventArgs : EventArgs
    {
        /// <summary>
        /// The exception is stored unchanged and cannot be replaced afterwards; a null argument is
        /// accepted and stored as null.
        /// </summary>
        public ExceptionEventArgs(System.Exception ex)
        {
            ExceptionInfo = ex;
        }

        /// <summary>
        /// Exception information occurring during report rendering.
        /// </summary>
        public System.Exception ExceptionInfo { get; private set; }
    }
}
