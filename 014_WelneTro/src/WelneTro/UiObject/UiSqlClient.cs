namespace WelneTro.UiObject
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;

    /// <summary>
    /// Finds the SQL Server instances on this machine and the local network, through the SQL
    /// Server Browser service (UDP port 1434): a broadcast request is answered by each host with
    /// "ServerName;host;InstanceName;name;...;;" records.
    /// </summary>
    public class UiSqlClient
    {
        private const int BrowserPort = 1434;
        private const int WaitMilliseconds = 1500;

        /// <summary>
        /// Instance names as "host" for a default instance, else "host\instance"; the local ones
        /// first. Empty when nothing answers.
        /// </summary>
        public List<string> GetLocalAndLANSqlServerList()
        {
            List<string> servers = new List<string>();
            using (UdpClient client = new UdpClient())
            {
                client.EnableBroadcast = true;
                client.Client.ReceiveTimeout = WaitMilliseconds;
                byte[] request = new byte[] { 0x02 };
                client.Send(request, request.Length, new IPEndPoint(IPAddress.Loopback, BrowserPort));
                client.Send(request, request.Length, new IPEndPoint(IPAddress.Broadcast, BrowserPort));
                DateTime end = DateTime.Now.AddMilliseconds(WaitMilliseconds);
                while (DateTime.Now < end)
                {
                    byte[] answer;
                    try
                    {
                        IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                        answer = client.Receive(ref from);
                    }
                    catch (SocketException)
                    {
                        break;
                    }
                    // 0x05, a two-byte length, then the records.
                    if (answer.Length > 3 && answer[0] == 0x05)
                    {
                        AddInstances(Encoding.ASCII.GetString(answer, 3, answer.Length - 3), servers);
                    }
                }
            }
            return servers;
        }

        private static void AddInstances(string records, List<string> servers)
        {
            foreach (string record in records.Split(new string[] { ";;" }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fields = record.Split(';');
                string host = null;
                string instance = null;
                for (int i = 0; i + 1 < fields.Length; i += 2)
                {
                    if (fields[i] == "ServerName")
                    {
                        host = fields[i + 1];
                    }
                    else if (fields[i] == "InstanceName")
                    {
                        instance = fields[i + 1];
                    }
                }
                if (string.IsNullOrEmpty(host))
                {
                    continue;
                }
                string name = (string.IsNullOrEmpty(instance) || instance == "MSSQLSERVER") ? host : host + "\\" + instance;
                if (!servers.Contains(name))
                {
                    servers.Add(name);
                }
            }
        }
    }
}
