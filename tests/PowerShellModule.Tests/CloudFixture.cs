using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace PowerShellModule.Tests
{
    /// <summary>
    /// The remote mode's world on the test ports: the sign-in stand-in (18500), a copy of the built login
    /// tool whose config names it, started by a copy of the module's login script as the module starts
    /// it, and the configuration service (18502, on a copy of its device tree) that the connectors'
    /// management_url points at. Each test starts its own connector API stand-in on a port of its own.
    /// </summary>
    public sealed class CloudFixture : IDisposable
    {
        static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
        static readonly string Configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
        static readonly string StandIns = Path.Combine(Root, "stubs/CloudStandIns/bin", Configuration, "net48/CloudStandIns.exe");
        public const string Hub = "http://127.0.0.1:18502";

        readonly List<Process> processes = new List<Process>();
        readonly string copy = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly string loginScript;
        int nextPort = 18510;

        public CloudFixture()
        {
            Start(18500, "mono", StandIns, "signin", "--port", "18500");
            var tool = Directory.CreateDirectory(Path.Combine(copy, "007_dalralialoginwin/bin", Configuration, "net48")).FullName;
            foreach (var file in Directory.GetFiles(Path.Combine(Root, "007_dalralialoginwin/bin", Configuration, "net48")))
                File.Copy(file, Path.Combine(tool, Path.GetFileName(file)));
            var config = Path.Combine(tool, "dalralia.login.win.exe.config");
            File.WriteAllText(config, File.ReadAllText(config).Replace("127.0.0.1:18300", "127.0.0.1:18500").Replace("../../../../stubs", Root + "/stubs"));
            loginScript = Path.Combine(Directory.CreateDirectory(Path.Combine(copy, "019_DalroTo/bin", Configuration, "net48")).FullName, "dalralia-login.sh");
            File.Copy(Path.Combine(Path.GetDirectoryName(Pwsh.Module), "dalralia-login.sh"), loginScript);
            var service = Path.Combine(Root, "011_BriteLio/bin", Configuration, "net10.0");
            foreach (var file in Directory.GetFiles(Path.Combine(service, "device"), "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(copy, "hub", Path.GetRelativePath(Path.Combine(service, "device"), file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }

            Start(18502, "dotnet", Path.Combine(service, "BriteLio.Config.dll"), "--urls", Hub, "--DeviceRoot", Path.Combine(copy, "hub"));
        }

        /// <summary>
        /// Starts a connector API stand-in with hub1–hub3 (serials SN-1–SN-3, ids ending in 1–3) and
        /// the given options; returns the pwsh lines that point the module's settings at it and at
        /// the login tool.
        /// </summary>
        public string Connectors(string connectorsJson = null, params string[] options)
        {
            var port = nextPort++;
            var data = Path.Combine(copy, $"connectors-{port}.json");
            File.WriteAllText(data, connectorsJson ?? "[" + string.Join(",", new[] { 1, 2, 3 }.Select(i =>
                $"{{\"id\":\"{Id(i)}\",\"readable_name\":\"hub{i}\",\"serial_string\":\"SN-{i}\",\"management_url\":\"{Hub}\"}}")) + "]");
            Start(port, "mono", new[] { StandIns, "connectors", "--port", port.ToString(), "--data", data }.Concat(options).ToArray());
            return string.Join("\n",
                "$settings = (Get-Module BriteLio.Powershell).ImplementingAssembly.GetType('BriteLio.Powershell.Properties.Settings')::Default",
                $"$settings.EzpConnectorApi = 'http://127.0.0.1:{port}/connectors/'",
                $"$settings.EzpLoginToolPath = '{loginScript}'",
                "");
        }

        public static string Id(int i) => "6f1c2e0a-4b7d-4c1e-9a55-1d2f3a4b5c0" + i;

        /// <summary>
        /// Starts a server and waits until its port takes connections.
        /// </summary>
        void Start(int port, string file, params string[] args)
        {
            var psi = new ProcessStartInfo(file) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var a in args)
                psi.ArgumentList.Add(a);
            var process = Process.Start(psi);
            processes.Add(process);
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            for (var i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        return;
                }
                catch (SocketException) when (i < 300 && !process.HasExited)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            foreach (var p in processes)
            {
                if (!p.HasExited)
                    p.Kill(true);
                p.Dispose();
            }

            Directory.Delete(copy, true);
        }
    }
}
