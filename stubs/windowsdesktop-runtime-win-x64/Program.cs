// Stand-in for the .NET Windows Desktop Runtime installer (outside code that can't be had): 010's
// setup runs it from Resource\Runtime\ with /q before copying the programs. It installs nothing,
// since the programs it would serve run on the .NET runtime this stand-in already runs on, and
// reports success (exit code 0).
namespace WindowsDesktopRuntimeInstaller
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            return 0;
        }
    }
}
