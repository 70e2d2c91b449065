/*
 * Writes a minidump of the current process on demand or when an unhandled exception is reported. A
 * single shared instance hooks both the WPF dispatcher and the AppDomain unhandled-exception
 * events, once. Neither handler sets Handled, so the crash continues after the dump. WriteDump
 * passes dbghelp's MiniDumpWriteDump the exception being handled on the calling thread, when there
 * is one, and reports the file name or an empty string.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;

namespace WelneTro.DumpHelper
{
    /// <summary>
    /// 程序崩溃时写转储文件：登记的程序出现未处理异常时，在程序目录的 Dump 文件夹下写
    /// "进程名_时间.dmp"（Windows），异常照常抛出
    /// </summary>
    public class DumpHelper
    {
        private static readonly DumpHelper s_instance = new DumpHelper();
        /// <summary>
        /// Used only as the registration flag.
        /// </summary>
        private Application m_application;

        private DumpHelper()
        {
        }

        public static DumpHelper GetDumpInstance()
        {
            return s_instance;
        }

        /// <summary>
        /// 登记程序，只登记一次
        /// </summary>
        public void RegisterApplication(Application application)
        {
            // A null application or a second registration is ignored, so the events are never
            // hooked twice.
            if (application == null || m_application != null)
            {
                return;
            }
            m_application = application;
            application.DispatcherUnhandledException += Application_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            WriteDump();
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            WriteDump();
        }

        /// <summary>
        /// 写当前进程的转储文件，返回文件名；失败时返回空字符串
        /// </summary>
        public string WriteDump()
        {
            try
            {
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dump");
                Directory.CreateDirectory(folder);
                using (Process process = Process.GetCurrentProcess())
                {
                    // The name is the process name plus local time to the second. FileMode.Create
                    // truncates, so two dumps in the same second overwrite each other.
                    string fileName = Path.Combine(folder, string.Format("{0}_{1:yyyyMMddHHmmss}.dmp", process.ProcessName, DateTime.Now));
                    using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                    {
                        MINIDUMP_EXCEPTION_INFORMATION info = new MINIDUMP_EXCEPTION_INFORMATION();
                        info.ThreadId = GetCurrentThreadId();
                        // Zero when the calling thread is not handling an exception.
                        info.ExceptionPointers = Marshal.GetExceptionPointers();
                        info.ClientPointers = false;
                        IntPtr exceptionParam = IntPtr.Zero;
                        bool written;
                        try
                        {
                            // Without exception pointers (no exception being handled) the dump has
                            // no exception record.
                            if (info.ExceptionPointers != IntPtr.Zero)
                            {
                                // The native call takes a pointer to the structure, so the
                                // structure is copied to unmanaged memory, which is freed in the
                                // finally block.
                                exceptionParam = Marshal.AllocHGlobal(Marshal.SizeOf(info));
                                Marshal.StructureToPtr(info, exceptionParam, false);
                            }
                            // The dump type combines data segments and handle data.
                            written = MiniDumpWriteDump(process.Handle, (uint)process.Id, stream.SafeFileHandle.DangerousGetHandle(),
                                MiniDumpWithDataSegs | MiniDumpWithHandleData, exceptionParam, IntPtr.Zero, IntPtr.Zero);
                        }
                        finally
                        {
                            if (exceptionParam != IntPtr.Zero)
                            {
                                Marshal.FreeHGlobal(exceptionParam);
                            }
                        }
                        // A failed write still leaves the created file behind.
                        return written ? fileName : string.Empty;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception gives an empty string, so the crash handlers never throw from
                // here.
                return string.Empty;
            }
        }

        private const uint MiniDumpWithDataSegs = 0x00000001;
        private const uint MiniDumpWithHandleData = 0x00000004;

        /// <summary>
        /// Pack = 4 matches the native structure's packing, and ClientPointers is marshaled as a
        /// 4-byte Win32 BOOL; false means the pointers refer to this process.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct MINIDUMP_EXCEPTION_INFORMATION
        {
            public uint ThreadId;
            public IntPtr ExceptionPointers;
            [MarshalAs(UnmanagedType.Bool)]
            public bool ClientPointers;
        }

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

        [DllImport("dbghelp.dll", SetLastError = true)]
        private static extern bool MiniDumpWriteDump(IntPtr hProcess, uint processId, IntPtr hFile, uint dumpType,
            IntPtr exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);
    }
}
