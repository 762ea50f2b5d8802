/*
 * Runs an external program as a windowless child process and captures its standard output and
 * standard error as UTF-8. It returns the exit code, the output, the errors and the command as a
 * ShellResult. One RunCommandIntern overload waits up to six minutes and kills the process on
 * timeout. The other polls until a cancellation token fires or the process exits. Both overloads
 * build their start settings through CreateStartInfo and write debug entries through _log.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Threading;
using BriteLio.Common.Logging;

namespace BriteLio.Common.Hosting
{
    [ExcludeFromCodeCoverage]
    public class RealShell : ShellBase
    {
        public RealShell(ILogService logSvc) : base(logSvc)
        {

        }
        private ProcessStartInfo CreateStartInfo(string path, string[] args)
        {
            // A null argument list is treated as empty, which gives an empty argument string.
            args = args ?? new string[0];

            // Each argument passes through QuoteArg and is then joined with single spaces into one
            // command-line string.
            string strArgs = string.Join(" ", args.Select(QuoteArg));

            // The same BOM-less UTF-8 encoding is used for this process's console and for decoding
            // the child's redirected streams.
            var outputEnc = new UTF8Encoding(false /*do not produce BOM*/);
            // Any exception while changing the console encoding is swallowed, so starting the
            // process goes on regardless.
            try
            {
                Console.InputEncoding = outputEnc;
                Console.OutputEncoding = outputEnc;
            }
            catch
            {
            }

            // Standard input is not redirected, so the child inherits it. The three locale
            // variables set to en_US.UTF-8 push the child toward UTF-8 text that matches the
            // stream decoding.
            return new ProcessStartInfo()
            {
                FileName = path,
                UseShellExecute = false,
                CreateNoWindow = true,

                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = false,

                StandardErrorEncoding = outputEnc,
                StandardOutputEncoding = outputEnc,

                Arguments = strArgs,

                EnvironmentVariables =
                {
                    ["LANG"] = "en_US.UTF-8",
                    ["LANGUAGE"] = "en_US.UTF-8",
                    ["LC_ALL"] = "en_US.UTF-8"
                }
            };
        }


        /// <summary>
        /// Blocks until both output streams reach their end and then waits for exit for at most six
        /// minutes.
        /// </summary>
        protected override ShellResult RunCommandIntern(string path, string[] args, string[] noLoggingArgs = null)
        {
            var info = CreateStartInfo(path, args);
            using (var process = Run(info))
            {
                if (noLoggingArgs == null)
                {
                    _log.Debug(new { hdr = "start", pid = process.Id, path, args = string.Join(" ", args ?? new string[] { string.Empty }) });
                }
                else
                {
                    // Any argument exactly equal to an entry in noLoggingArgs is logged as
                    // <hidden>. The process still receives the real value.
                    _log.Debug(new { hdr = "start", pid = process.Id, path, args = string.Join(" ", (args ?? new string[] { string.Empty }).Select(str => noLoggingArgs.Contains(str) ? "<hidden>" : str)) });
                }

                // Standard error is drained in the background while standard output is read to the
                // end on this thread. Reading both pipes one after the other could stall if the
                // child fills the unread one.
                var stderrTask = process.StandardError.ReadToEndAsync();
                var stdout = process.StandardOutput.ReadToEnd();
                var stderr = stderrTask.Result;
                // Six minutes is 360000 milliseconds, which fits the int that WaitForExit takes.
                var timeout = TimeSpan.FromMinutes(6).TotalMilliseconds;
                bool finishedInTime = process.WaitForExit((int)timeout);
                if (!finishedInTime)
                {
                    _log.Debug(new { hdr = "fail", pid = process.Id, timeout = (int)timeout, reason = "did not finish in time" });
                    // The process is killed here and reported with exit code -1.
                    process.Kill();
                    // Command holds only the path here, without the arguments.
                    return new ShellResult() { ExitCode = -1, Output = stdout, Errors = stderr, Command = path };
                }

                _log.Debug(new { hdr = "end", pid = process.Id, path, exit = process.ExitCode });

                return new ShellResult()
                {
                    ExitCode = process.ExitCode,
                    Output = stdout,
                    Errors = stderr,
                    Command = path
                };
            }
        }

        /// <summary>
        /// Wraps any start exception in an ApplicationException that names the file. A null result
        /// from Process.Start raises the same exception without an inner one.
        /// </summary>
        private static Process Run(ProcessStartInfo info)
        {
            Process process;
            try
            {
                process = Process.Start(info);
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Unable to start process " + info?.FileName, ex);
            }
            if (process == null) throw new ApplicationException("Unable to start process " + info?.FileName);

            return process;
        }

        /// <summary>
        /// Checks every 500 ms until the token is cancelled or the process exits. A process still
        /// running at that point is killed and reported with exit code -1.
        /// </summary>
        protected override ShellResult RunCommandIntern(string path, CancellationToken cancellationToken, string[] args)
        {
            var info = CreateStartInfo(path, args);
            var stderr = new StringBuilder();

            ShellResult res;

            using (var process = new Process { StartInfo = info })
            {
                // Error lines arrive through events and are appended with no separator, so lines
                // "a" and "b" end up as "ab". The final event at end of stream carries null Data
                // and appends nothing.
                process.ErrorDataReceived += (sender, a) => stderr.Append(a?.Data);
                try
                {
                    process.Start();
                    process.BeginErrorReadLine();
                }
                catch (Exception ex)
                {
                    throw new ApplicationException("Unable to start process " + info?.FileName, ex);
                }

                var pid = process.Id;
                var stdoutTask = process.StandardOutput.ReadToEndAsync();
                _log.Debug(new { L.Start, proc = new { pid, path, args = string.Join(" ", new[] { info.Arguments }) } });

                while (!cancellationToken.IsCancellationRequested && !process.HasExited) Thread.Sleep(500);

                _log.Debug(new { L.Stop, proc = new { pid, path, args = info.Arguments } });

                var killed = false;
                if (!process.HasExited)
                {
                    killed = true;
                    _log.Debug(new { L.Kill, proc = new { pid, path, args = info.Arguments } });
                    process.Kill();
                    // Waiting after Kill makes sure the process has ended before its state is read
                    // for the result.
                    process.WaitForExit();
                }

                // Unlike the other overload, Command here includes the argument string.
                // stdoutTask.Result blocks until the output stream closes.
                res = new ShellResult
                {
                    ExitCode = killed ? -1 : process.ExitCode,
                    Output = stdoutTask.Result,
                    Errors = stderr.ToString(),
                    Command = path + " " + info.Arguments
                };

                _log.Debug(new { L.Stop, res });
            }

            return res;
        }
    }
}
