// Stands in for the platform server: a console program on 127.0.0.1 that speaks 042's protocol.
using System;
using System.Collections.Generic;
using System.Threading;
using WelneTro.UiMessage;

namespace WelneTro.UiServer
{
    /// <summary>
    /// WelneTro.UiServer [port] [user:password ...]
    /// Port defaults to 22110; without users, admin:admin may log in.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = UiServerStandIn.DEFAULT_PORT;
            Dictionary<string, string> users = new Dictionary<string, string>();
            foreach (string arg in args)
            {
                int value;
                int colon = arg.IndexOf(':');
                if (colon > 0)
                {
                    users[arg.Substring(0, colon)] = arg.Substring(colon + 1);
                }
                else if (int.TryParse(arg, out value))
                {
                    port = value;
                }
            }
            if (users.Count == 0)
            {
                users["admin"] = "admin";
            }
            UiServerStandIn server = new UiServerStandIn(port, users);
            server.Start();
            Console.WriteLine("WelneTro.UiServer stand-in listening on port {0}; press Ctrl+C to stop", port);
            // 采集服务的机器码须与服务器的相同, 监听端口设置才能找到它
            Console.WriteLine("machine code (give it to the collection server added in the device manager): {0}", server.MachineCode.ConvertMachineCodeToString());
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
