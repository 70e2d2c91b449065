/*
 * Sends debug messages to the Trace listeners, with an optional local-time prefix to the
 * millisecond. The error and stack-trace variants pass through OutputMsg(msg, withTime).
 */
using System;
using System.Diagnostics;

namespace WelneTro
{
    /// <summary>
    /// 调试输出
    /// </summary>
    public static class TestHelper
    {
        public static void OutputMsg(string msg)
        {
            OutputMsg(msg, false);
        }

        public static void OutputMsg(string msg, bool withTime)
        {
            Trace.WriteLine(withTime ? string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}", DateTime.Now, msg) : msg);
        }

        public static void OutputErrorMsg(string msg, bool withTime)
        {
            OutputMsg("Error: " + msg, withTime);
        }

        public static void OutputStackTraceMsg(string msg, bool withTime)
        {
            // StackTrace(1, true) leaves out this method's own frame and adds file and line
            // details where symbols allow.
            OutputMsg(msg + Environment.NewLine + new StackTrace(1, true), withTime);
        }
    }
}
