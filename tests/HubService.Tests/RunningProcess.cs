using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace HubService.Tests
{
    /// <summary>
    /// A program a test starts under Mono and kills when done: the hub service or the print-server
    /// stand-in. Its output lines are kept as they come.
    /// </summary>
    public sealed class RunningProcess : IDisposable
    {
        public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;

        readonly Process _process;
        readonly List<string> _lines = new List<string>();
        readonly List<string> _out = new List<string>();

        public RunningProcess(string exe, params string[] args)
        {
            _process = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Dir, exe) + "\" " + string.Join(" ", args))
            {
                WorkingDirectory = Dir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
            });
            _process.OutputDataReceived += (s, e) => Keep(e.Data, _out);
            _process.ErrorDataReceived += (s, e) => Keep(e.Data, null);
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
        }

        /// <summary>
        /// The print-server stand-in on port 18080 with PIN 0000, as the shipped FollowMe config
        /// expects; each argument is USER=JOB,JOB.
        /// </summary>
        public static RunningProcess PrintServer(params string[] userJobs)
        {
            var server = new RunningProcess("PrintServer.exe", new[] { "18080", "0000" }.Concat(userJobs).ToArray());
            server.WaitFor(l => l.StartsWith("Listening"));
            return server;
        }

        public bool HasExited => _process.HasExited;

        /// <summary>
        /// The stdout lines so far.
        /// </summary>
        public string[] Out
        {
            get { lock (_lines) return _out.ToArray(); }
        }

        public void WriteLine(string line)
        {
            _process.StandardInput.WriteLine(line);
            _process.StandardInput.Flush();
        }

        /// <summary>
        /// Waits up to 30 s until count lines of stdout or stderr match.
        /// </summary>
        public bool WaitFor(Func<string, bool> match, int count = 1)
        {
            return Until(() => { lock (_lines) return _lines.Count(match) >= count; });
        }

        public bool WaitFor(string text) => WaitFor(l => l.Contains(text));

        public static bool Until(Func<bool> done)
        {
            for (var end = DateTime.Now.AddSeconds(30); DateTime.Now < end; Thread.Sleep(100))
                if (done())
                    return true;
            return false;
        }

        void Keep(string line, List<string> stream)
        {
            if (line == null)
                return;
            lock (_lines)
            {
                _lines.Add(line);
                stream?.Add(line);
            }
        }

        public void Dispose()
        {
            if (!_process.HasExited)
                _process.Kill();
            _process.WaitForExit();
        }
    }
}
