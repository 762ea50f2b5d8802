using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace ConfigService.Tests
{
    /// <summary>
    /// A stand-in from stubs/ (a net10.0 program) started as the README starts it; its output is
    /// kept in Log.
    /// </summary>
    public sealed class StandInProcess : IDisposable
    {
        static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
        static readonly string Configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;

        private readonly Process _process;
        private readonly StringBuilder _log = new StringBuilder();

        /// <summary>
        /// Starts stubs/{name} and waits for its first line, which it prints once it listens.
        /// </summary>
        public StandInProcess(string name, params string[] args)
        {
            var psi = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            psi.ArgumentList.Add(Path.Combine(Root, "stubs", name, "bin", Configuration, "net10.0", name + ".dll"));
            foreach (var a in args)
                psi.ArgumentList.Add(a);
            _process = Process.Start(psi);
            _process.OutputDataReceived += (s, e) => { lock (_log) _log.AppendLine(e.Data); };
            _process.ErrorDataReceived += (s, e) => { lock (_log) _log.AppendLine(e.Data); };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            for (var i = 0; i < 300 && Log.Length == 0; i++)
            {
                Assert.False(_process.HasExited, $"{name} ended:\n{Log}");
                Thread.Sleep(100);
            }
        }

        public string Log { get { lock (_log) return _log.ToString(); } }

        public void Dispose()
        {
            if (!_process.HasExited)
                _process.Kill(true);
            _process.WaitForExit();
        }
    }
}
