using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BriteLio.Config.Data.Backend;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Maintenance;

namespace BriteLio.Config.Data.Backend.Logs
{
    /// <summary>
    /// Reads recent log lines from the active syslog file and its rotated ".1" file. SaveData
    /// replaces the log contents by rotating, truncating and logging each line again.
    /// </summary>
    public class ExternLogLinesDataBackend : IExternLogLinesBackend
    {
        public const string LOG_TEAR_OFF = "log tear off";

        /// <summary>
        /// Upper bound on the number of bytes pulled out of the syslog by the
        /// tail-based load path. Picked so that even a pathologically verbose
        /// syslog cannot balloon the response payload or memory footprint.
        /// </summary>
        private const int MaxTailBytes = 10 * 1024 * 1024; // 10 MB

        private IHost _host;
        private string _internalLogFile;
        private string _externalLogFile;
        private readonly BriteLio.Config.Hosting.ISettings _settings;

        public ExternLogLinesDataBackend(IHost host, ISettings settings)
        {
            if (host == null)
            {
                throw new ArgumentNullException(nameof(host));
            }

            _host = host;
            // A null settings leaves both paths null, so ResolveLogFilePath then returns null.
            _internalLogFile = settings?.SyslogFilePath;
            _externalLogFile = settings?.ExternalSyslogFilePath;
            _settings = settings;
        }

        public LogLines LoadData()
        {
            // Lines from the rotated ".1" file come before those of the active file. ReadFile is
            // an iterator, so neither file is opened until Lines is enumerated.
            string logFilePath = this.ResolveLogFilePath();

            //Hack: Workaround for wrong lines delete order after loading. Correct the sorting later in the gui.
            var result = this.ReadFile(logFilePath + ".1").Concat(this.ReadFile(logFilePath));

            return new LogLines { Lines = result };
        }

        /// <summary>
        /// The external path wins only when it is set and the file exists; otherwise the internal
        /// path is returned.
        /// </summary>
        public string ResolveLogFilePath()
        {
            //Only use the external log file, if it actually exists on the device.
            //If not, pretend we don't have an external one.
            if (!string.IsNullOrEmpty(_externalLogFile) && _host.FileSystem.FileExists(_externalLogFile))
            {
                return _externalLogFile;
            }

            return _internalLogFile;
        }

        /// <summary>
        /// Returns the most recent <paramref name="lineCount"/> log lines from
        /// the active syslog file (rotated or not), in chronological order.
        /// </summary>
        /// <remarks>
        /// Implementation delegates the bulk read to the device's <c>tail</c>
        /// binary via sh so that only the requested chunk is loaded into
        /// memory instead of allocating a string array of all of the log's
        /// lines just to hand the front end a small window.
        ///
        /// If the requested count cannot be satisfied from the active log
        /// file alone, the function falls back to the rotated <c>.1</c>
        /// file with whatever remainder is still needed.
        /// </remarks>
        public LogLines LoadTail(int lineCount)
        {
            string logFilePath = this.ResolveLogFilePath();

            string[] tail = this.TailFile(logFilePath, lineCount);

            // When the active file covers the count, the ".1" file is never touched.
            if (tail.Length >= lineCount)
            {
                return new LogLines { Lines = tail };
            }

            // Example: lineCount 100 and 60 lines from the active file means 40 are asked from
            // ".1" and placed before the newer 60.
            int remaining = lineCount - tail.Length;
            string[] olderTail = this.TailFile(logFilePath + ".1", remaining);

            return new LogLines { Lines = olderTail.Concat(tail) };
        }

        /// <summary>
        /// Reads the last <paramref name="lineCount"/> lines of <paramref name="path"/>
        /// by streaming the file's tail through sh's <c>tail</c> binary.
        /// Bounded number of bytes are read first
        /// (<see cref="ExternLogLinesDataBackend.MaxTailBytes"/>) to keep the
        /// allocation predictable for pathologically verbose syslogs.
        /// </summary>
        private string[] TailFile(string path, int lineCount)
        {
            // A zero or negative count, or a missing file, gives an empty array without starting a
            // shell.
            if (lineCount <= 0 || !this._host.FileSystem.FileExists(path))
            {
                return Array.Empty<string>();
            }

            // Example: a'b becomes a'"'"'b. This closes the single quote, adds a double-quoted
            // quote and reopens, so the path stays one literal word. The "--" keeps a path
            // starting with "-" from being read as an option.
            string safePath = EscapeForSingleQuotedShell(path);
            string command = $"tail -c {ExternLogLinesDataBackend.MaxTailBytes} -- '{safePath}' | tail -n {lineCount}";

            var result = this._host.Shell.RunCommand("sh", new[] { "-c", command });
            // A failed command and empty output both give an empty array, so LoadTail treats a
            // failing read like an empty file.
            if (result.ExitCode != 0 || string.IsNullOrEmpty(result.Output))
            {
                return Array.Empty<string>();
            }

            // The trailing newline is trimmed first so Split yields no empty last entry. "\r\n" is
            // listed before "\n" so CRLF lines keep no stray "\r".
            return result.Output
                .TrimEnd('\r', '\n')
                .Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
        }

        private static string EscapeForSingleQuotedShell(string path)
        {
            return path?.Replace("'", "'\"'\"'");
        }

        protected IEnumerable<string> ReadFile(string path)
        {
            using (TextReader rdr = this._host.FileSystem.ReadText(path))
            {
                // A null reader yields no lines instead of failing.
                if (rdr == null) yield break;

                string line;
                while ((line = rdr.ReadLine()) != null) yield return line;
            }
        }

        /// <summary>
        /// The order is: marker line, forced rotation, truncation of both files, then the new
        /// lines. An IOException on either truncation is ignored so the rewrite still runs.
        /// </summary>
        public void SaveData(LogLines data)
        {
            this._host.Shell.RunCommand("logger", new[] { LOG_TEAR_OFF });
            this._host.Shell.RunCommand("logrotate", new[] { "-f", this._settings.LogRotateConfPath }); // Double execution to be sure!
            this._host.Shell.RunCommand("logrotate", new[] { "-f", this._settings.LogRotateConfPath });

            try
            {
                this._host.FileSystem.TruncateFile(this.ResolveLogFilePath() + ".1");
            }
            catch (IOException)
            {
                //Ignore
            }

            try
            {
                this._host.FileSystem.TruncateFile(this.ResolveLogFilePath());
            }
            catch (IOException)
            {
                //Ignore	
            }

            foreach (string line in data.Lines)
            {
                // The "--" makes a line that begins with "-" get logged as text, not parsed as a
                // logger option.
                this._host.Shell.RunCommand("logger", new[] { "--", line });
            }
        }
    }


}
