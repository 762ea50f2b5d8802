using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;

namespace Discovery.Tests
{
    /// <summary>
    /// Runs the hub stand-in (stubs/HubDevice) under Mono, as the README starts it, and collects
    /// what it logs. The module's tests use it too.
    /// </summary>
    public sealed class HubDeviceProcess : IDisposable
    {
        static readonly DirectoryInfo Output = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        static readonly string Exe = Path.Combine(Output.FullName, "../../../../../stubs/HubDevice/bin", Output.Parent.Name, "net48/HubDevice.exe");

        readonly Process process;
        readonly List<string> lines = new List<string>();

        public HubDeviceProcess(string mac, string address, string hostname, int port = 18201)
        {
            // Discovery sends to broadcast and to a multicast group: only where nothing but
            // loopback is up, as in the namespace .ci/test makes.
            if (NetworkInterface.GetAllNetworkInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses).Any(a => !IPAddress.IsLoopback(a.Address)))
                throw new InvalidOperationException("Run the discovery tests inside the loopback-only network namespace (.ci/test).");

            var psi = new ProcessStartInfo("mono", $"\"{Exe}\" --mac {mac} --address {address} --hostname {hostname} --port {port}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            process = Process.Start(psi);
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
            process.BeginOutputReadLine();
            if (!WaitFor("listening"))
                throw new InvalidOperationException("The hub stand-in did not start.");
        }

        public bool Logged(string text)
        {
            lock (lines)
                return lines.Any(l => l.Contains(text));
        }

        public bool WaitFor(string text)
        {
            for (var i = 0; i < 100 && !Logged(text); i++)
                Thread.Sleep(100);
            return Logged(text);
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.Dispose();
        }
    }
}
