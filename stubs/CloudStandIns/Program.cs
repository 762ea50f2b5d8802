// Stand-in start: runs the sign-in service or the connector API stand-in on 127.0.0.1, or acts as
// the browser the login tool opens.
//   CloudStandIns.exe signin [--port 18300] [--refuse]
//   CloudStandIns.exe connectors [--port 18301] [--data connectors.json] [--expire-once]
//   CloudStandIns.exe open URL
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using CloudStandIns.Connectors;
using CloudStandIns.SignIn;

namespace CloudStandIns
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string Option(string name, string fallback) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault() ?? fallback;
            var port = int.Parse(Option("--port", args.FirstOrDefault() == "connectors" ? "18301" : "18300"));
            StandInServer server;
            switch (args.FirstOrDefault())
            {
                case "signin":
                    server = new SignInServer(port) { Refuse = args.Contains("--refuse") };
                    break;
                case "connectors":
                    server = new ConnectorApiServer(port, Option("--data", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "connectors.json"))) { ExpireOnce = args.Contains("--expire-once") };
                    break;
                case "open" when args.Length == 2:
                    // The browser: opening the login page is signing in there. It prints nothing, since
                    // the login tool's output is its caller's token.
                    using (var client = new WebClient())
                    {
                        client.DownloadString(args[1]);
                    }

                    return 0;
                default:
                    Console.Error.WriteLine("usage: CloudStandIns.exe signin [--port N] [--refuse] | connectors [--port N] [--data FILE] [--expire-once] | open URL");
                    return 2;
            }

            Console.WriteLine("Listening on " + server.BaseUrl);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
