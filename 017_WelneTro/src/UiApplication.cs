/*
 * Gives the application's base directory without a trailing separator, and pumps the current
 * thread's WPF dispatcher queue.
 */
using System;
using System.IO;
using System.Windows.Threading;

namespace WelneTro
{
    /// <summary>
    /// 应用程序辅助
    /// </summary>
    public static class UiApplication
    {
        /// <summary>
        /// 程序启动目录
        /// </summary>
        public static string StartUpPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); }
        }

        /// <summary>
        /// 处理当前线程消息队列中的所有消息
        /// </summary>
        public static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            // A callback at Background priority runs only after queued work of higher priority. It
            // then ends the nested frame, so PushFrame returns.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new DispatcherOperationCallback(delegate(object f) { ((DispatcherFrame)f).Continue = false; return null; }), frame);
            Dispatcher.PushFrame(frame);
        }
    }
}
