/*
 * Makes the watcher program impossible to start and checks that StartPWatcher's start loop then
 * clears m_isStart within ten seconds, rather than the failure ending the test process.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using WelneTro;
using WelneTro.ProcessWatcher.Dispatch;
using Xunit;

namespace Process.Tests
{
    public class WatcherConnectorTests
    {
        [Fact]
        public void WatcherFileThatCannotBeStartedEndsTheStartLoopWithoutKillingTheProgram()
        {
            // a watcher file whose start throws: a script whose interpreter is missing
            string file = Path.Combine(UiApplication.StartUpPath, "WelneTro.ProcessWatcher.exe");
            // The first line names an interpreter that does not exist, so starting this file
            // throws.
            File.WriteAllText(file, "#!/nonexistent/interpreter\n");
            if (!OperatingSystem.IsWindows())
            {
                // On Unix the file is marked executable so the start reaches the missing
                // interpreter.
                File.SetUnixFileMode(file, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            }
            try
            {
                PWatcherConnector connector = PWatcherConnector.SingleInstance;
                FieldInfo isStart = typeof(PWatcherConnector).GetField("m_isStart", BindingFlags.Instance | BindingFlags.NonPublic);
                typeof(PWatcherConnector).GetMethod("StartPWatcher", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(connector, new object[] { "server", "client" });
                Assert.True(SpinWait.SpinUntil(() => !(bool)isStart.GetValue(connector), 10000));
            }
            finally
            {
                // The file sits in the startup folder, so it is removed even when the wait fails.
                File.Delete(file);
            }
        }
    }
}
