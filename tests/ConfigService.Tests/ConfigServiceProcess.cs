/*
 * Starts the configuration service as a child dotnet process for an xUnit class fixture and tears
 * it down after that class's tests. The constructor copies the built device tree into a random
 * temp folder and picks a port by probing loopback. It then passes the URL, device root and
 * environment variables to the service and polls the collected output until the listen line
 * appears. Tests drive the service through Module, which runs PowerShell lines through Pwsh, read
 * device files with Device, and call the API through Http, whose base address is the service's
 * /api/v1/.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PowerShellModule.Tests;
using Xunit;

namespace ConfigService.Tests
{
    /// <summary>
    /// The configuration service started as the README starts it, on a free 127.0.0.1 port in
    /// 18400-18499, with a fresh copy of the shipped device tree as its device root. Its log (stdout,
    /// where MockShell writes each device command) is kept in Log. Module runs this script first with
    /// Set-MibeZaUri pointing at it.
    /// </summary>
    public sealed class ConfigServiceProcess : IDisposable
    {
        /// <summary>
        /// The test binaries sit five levels below the repository root, for example
        /// root/tests/ConfigService.Tests/bin/Debug/net10.0/, so the root is found by climbing five
        /// folders from the base directory.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
        /// <summary>
        /// The parent of the framework folder names the build configuration, for example Debug for
        /// bin/Debug/net10.0. The service is therefore taken from the same configuration as the
        /// tests.
        /// </summary>
        public static readonly string Configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
        static readonly string ServiceDir = Path.Combine(Root, "011_BriteLio", "bin", Configuration, "net10.0");
        /// <summary>
        /// This counter is shared by every fixture in the test run. Each port handed out is the
        /// value before the increment, so the first one is 18400.
        /// </summary>
        static int _nextPort = 18400;

        private readonly Process _process;
        private readonly StringBuilder _log = new StringBuilder();
        public readonly string Uri;
        public readonly string DeviceRoot = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        public readonly HttpClient Http = new HttpClient();

        public ConfigServiceProcess() : this(Array.Empty<string>())
        {
        }

        /// <summary>
        /// With environment variables NAME=value for the service: settings (Settings__SnmpPort=…)
        /// and others (SSL_CERT_FILE=…).
        /// </summary>
        internal ConfigServiceProcess(params string[] environment)
        {
            CopyTree(Path.Combine(ServiceDir, "device"), DeviceRoot);
            var port = FreePort();
            Uri = $"http://127.0.0.1:{port}";
            Http.BaseAddress = new System.Uri(Uri + "/api/v1/");
            var psi = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var a in new[] { Path.Combine(ServiceDir, "BriteLio.Config.dll"), "--urls", Uri, "--DeviceRoot", DeviceRoot })
                psi.ArgumentList.Add(a);
            // Only the first '=' separates the name from the value, so a value may itself contain
            // '=' or a URL.
            foreach (var variable in environment)
                psi.Environment[variable.Split('=')[0]] = variable.Substring(variable.IndexOf('=') + 1);
            _process = Process.Start(psi);
            // Both streams feed one buffer under a lock, because the handlers run on other threads
            // while tests read Log. At the end of a stream e.Data is null, which appends an empty
            // line.
            _process.OutputDataReceived += (s, e) => { lock (_log) _log.AppendLine(e.Data); };
            _process.ErrorDataReceived += (s, e) => { lock (_log) _log.AppendLine(e.Data); };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            // Waits at most 300 × 100 ms, about thirty seconds, for the host's listen message. If
            // the process exits first, the test fails at once with the log so far; if the message
            // never comes, the constructor returns without asserting.
            for (var i = 0; i < 300 && !Log.Contains("Now listening on"); i++)
            {
                Assert.False(_process.HasExited, "the service ended:\n" + Log);
                Thread.Sleep(100);
            }
        }

        public string Log { get { lock (_log) return _log.ToString(); } }

        /// <summary>
        /// The leading slash is trimmed because Path.Combine would otherwise discard DeviceRoot and
        /// return the absolute path unchanged.
        /// </summary>
        public string Device(string path) => File.ReadAllText(Path.Combine(DeviceRoot, path.TrimStart('/')));

        /// <summary>
        /// Set-MibeZaUri is put first so each script talks to this instance, and all lines are
        /// joined with newlines into a single script run.
        /// </summary>
        public Pwsh Module(params string[] lines) => Pwsh.Run($"Set-MibeZaUri {Uri}\n" + string.Join("\n", lines));

        private static int FreePort()
        {
            while (true)
            {
                // Interlocked keeps fixtures created in parallel from taking the same number.
                var port = Interlocked.Increment(ref _nextPort) - 1;
                Assert.True(port < 18500, "no free port in 18400-18499");
                try
                {
                    // Briefly binding and releasing loopback shows whether the port is free. A
                    // SocketException moves on to the next number, up to 18499.
                    var listener = new TcpListener(System.Net.IPAddress.Loopback, port);
                    listener.Start();
                    listener.Stop();
                    return port;
                }
                catch (SocketException)
                {
                }
            }
        }

        private static void CopyTree(string from, string to)
        {
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                // Keeps each file's path relative to the device folder, so device/etc/environment
                // becomes <DeviceRoot>/etc/environment.
                var target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }

        public void Dispose()
        {
            // Kill(true) also ends the service's child processes. The device root is deleted only
            // after the process has exited.
            if (!_process.HasExited)
                _process.Kill(true);
            _process.WaitForExit();
            Http.Dispose();
            Directory.Delete(DeviceRoot, true);
        }
    }
}
