// Stand-in for a hub on the LAN as the device finder (010) and Find-MibeZaDevices /
// Set-MibeZaTemporaryNetworkConfig (019) see it; a device can't be had here. It speaks the
// discovery library's own message format (CommandHelper): it answers a discover request with its
// address, netmask, MAC, hostname and gateway, takes a configure request for its MAC (the address,
// netmask and gateway it then reports), and logs an identify request for its MAC on stdout.
// It listens on the multicast group and on broadcast, so several can run at once. Run it only
// inside the loopback-only network namespace (README).
//   mono HubDevice.exe [--mac M] [--address A] [--netmask N] [--gateway G] [--hostname H]
//                      [--group 239.255.18.201] [--port 18201]
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using DalroTo.LorriVel.Discovery.Backend.Command;

namespace HubDevice
{
    public static class Program
    {
        static readonly Dictionary<string, string> Settings = new Dictionary<string, string>
        {
            ["--mac"] = "AA-BB-CC-DD-EE-01", ["--address"] = "127.0.0.11", ["--netmask"] = "255.0.0.0",
            ["--gateway"] = "127.0.0.254", ["--hostname"] = "HUB1", ["--group"] = "239.255.18.201", ["--port"] = "18201",
        };

        public static void Main(string[] args)
        {
            for (var i = 0; i + 1 < args.Length; i += 2)
                Settings[args[i]] = args[i + 1];

            var group = IPAddress.Parse(Settings["--group"]);
            var port = int.Parse(Settings["--port"]);
            var listeners = new[] { Listen(group, port, group), Listen(IPAddress.Broadcast, port, null) };
            Log($"listening on {group}:{port} and broadcast as {Settings["--mac"]} {Settings["--address"]}");
            Task.WaitAll(Array.ConvertAll(listeners, Serve));
        }

        static UdpClient Listen(IPAddress local, int port, IPAddress group)
        {
            var client = new UdpClient(AddressFamily.InterNetwork);
            client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            client.Client.Bind(new IPEndPoint(local, port));
            if (group != null)
                client.JoinMulticastGroup(group);
            return client;
        }

        static async Task Serve(UdpClient client)
        {
            while (true)
            {
                var received = await client.ReceiveAsync();
                var request = CommandHelper.Parse(received.Buffer);
                if (request == null || (request.MsgTypeValue & (ushort)ComType.Server) == 0)
                    continue;
                var reply = Answer((MsgType)request.MsgTypeValue, request.MsgText.Split(','));
                if (reply == null)
                    continue;
                var bytes = reply.GetBytes();
                client.Send(bytes, bytes.Length, received.RemoteEndPoint);
            }
        }

        static CommandHelper Answer(MsgType type, string[] fields)
        {
            lock (Settings)
            {
                if (type == MsgType.GetServerList)
                    return new CommandHelper((MsgType)ClientMsg.AnsGetMac, Settings["--address"], Settings["--netmask"], Settings["--mac"], Settings["--hostname"], Settings["--gateway"]);
                if (Normalise(fields[0]) != Normalise(Settings["--mac"]))
                    return null;
                if (type == MsgType.SetParameter && fields.Length >= 4)
                {
                    Settings["--address"] = fields[1];
                    Settings["--netmask"] = fields[2];
                    Settings["--gateway"] = fields[3];
                    Log($"configured {fields[1]} {fields[2]} {fields[3]}");
                    return new CommandHelper((MsgType)ClientMsg.AnsSetIp4, ((ushort)AnsSetResult.Success).ToString());
                }
                if (type == MsgType.IdentifyDevice)
                    Log("identify");
                return null;
            }
        }

        static string Normalise(string mac) => mac.Replace(":", "").Replace("-", "").ToUpperInvariant();

        static void Log(string line) => Console.Out.WriteLine($"{Settings["--mac"]}: {line}");
    }
}
