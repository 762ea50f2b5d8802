/*
 * Runs external processes with stdout and stderr captured as UTF-8 and returns their exit code and
 * text. One runner blocks until exit; the other polls a cancellation token and kills the process
 * when it fires. Both build the same start info, with arguments quoted by the base QuoteArg and a
 * UTF-8 locale set for the child. The class also pings hosts, lists a directory's file names and
 * reads a printer identifier from sysfs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using DalroTo.BriteLio.Common.Extensions;
using DalroTo.BriteLio.Common.Logging;

namespace DalroTo.BriteLio.Common.Hosting
{
    [ExcludeFromCodeCoverage]
    internal class RealShell : ShellBase
    {
        // ctor

        public RealShell(ILogService logSvc) : base(logSvc)
        {
        }


        // shell

        protected override ShellResult RunCommandIntern(string path, string[] args)
        {
            var process = CreateStartInfo(path, args);

            var stderr = new StringBuilder();

            using (var p = new Process
                           {
                               StartInfo = process
                           })
            {
                // Stderr is collected by event: each received line is appended without a line
                // break, and the null Data that marks end of stream appends nothing.
                p.ErrorDataReceived += (sender, evt) => stderr.Append(evt?.Data);

                try
                {
                    p.Start();
                    p.BeginErrorReadLine();
                }
                catch (Exception e)
                {
                    // A start failure, such as a missing executable, is rethrown as
                    // ApplicationException naming the file, with the original as inner exception.
                    throw new ApplicationException(string.Format("Unable to start process {0}",
                                                                 process?.FileName),
                                                   e);
                }

                Log.Write(L.Start, new {PID = p.Id, path, args = process.Arguments});

                // Blocks until the child exits; stdout is drained meanwhile, so a child that
                // writes a lot of output cannot fill the pipe buffer and stall here.
                var output = p.StandardOutput.ReadToEndAsync();
                // The parameterless WaitForExit also waits for the asynchronous stderr events to
                // finish, so the error text is complete when the result is built.
                p.WaitForExit();

                var result = new ShellResult
                             {
                                 ExitCode = p.ExitCode,
                                 Output = output.Result,
                                 Errors = stderr.ToString(),
                                 Command = $"{path} {process.Arguments}"
                             };

                Log.Write(L.Stop, result);

                return result;
            }
        }

        protected override ShellResult RunCommandIntern(string path, CancellationToken cancellationToken, string[] args)
        {
            var process = CreateStartInfo(path, args);

            var stderr = new StringBuilder();

            using (var p = new Process
                           {
                               StartInfo = process
                           })
            {
                p.ErrorDataReceived += (sender, evt) => stderr.Append(evt?.Data);

                try
                {
                    p.Start();
                    p.BeginErrorReadLine();
                }
                catch (Exception e)
                {
                    throw new ApplicationException(string.Format("Unable to start process {0}",
                                                                 process?.FileName),
                                                   e);
                }

                var pid = p.Id;
                // Stdout is drained in the background from the start, for the same reason as in
                // the blocking runner.
                var output = p.StandardOutput.ReadToEndAsync();
                Log.Write(L.Start, new { PID = pid, path, args = process.Arguments });

                // Polls every 500 ms, so a cancellation or an exit is noticed up to half a second
                // late. A token that is already cancelled skips the loop.
                while (!cancellationToken.IsCancellationRequested && !p.HasExited)
                {
                    // wait in some way for exit
                    Thread.Sleep(500);
                }

                Log.Write(L.Stop, new {PID = pid, path, args = process.Arguments});

                var timeout = false;
                // If the process is still running here, the token fired. The process is killed and
                // awaited, and the result reports ExitCode -1 whatever the real code was.
                if (!p.HasExited)
                {
                    timeout = true;
                    Log.Write(L.Kill, new {PID = pid, path, args = process.Arguments});

                    // process has to be killed!
                    p.Kill();
                    p.WaitForExit();
                }

                var result = new ShellResult
                             {
                                 ExitCode = timeout ? -1 : p.ExitCode,
                                 Output = output.Result,
                                 Errors = stderr.ToString(),
                                 Command = $"{path} {process.Arguments}",
                             };

                Log.Write(L.Stop, result);

                return result;
            }
        }

        private ProcessStartInfo CreateStartInfo(string path, string[] args)
        {
            // Null args become an empty list; the rest are quoted one by one and joined with
            // spaces, so -c and a b give: -c "a b".
            args = args ?? new string[0];

            var arguments = string.Join(" ", args.Select(QuoteArg));
            // UTF-8 without a byte order mark, used for both redirected streams and for this
            // process's own console.
            var encoding = new UTF8Encoding(false);


            try
            {
                Console.InputEncoding = encoding;
                Console.OutputEncoding = encoding;
            }
            catch
            {
                // ignoring console errors, which happen in case of another console. The outputs form our pings and commands are redirected anyway.
            }

            // The child runs without a shell or window, with stdout and stderr redirected and
            // stdin not. LANG, LANGUAGE and LC_ALL are set to en_US.UTF-8 so that locale-aware
            // tools write text matching the decoding above.
            return new ProcessStartInfo
                   {
                       FileName = path,
                       UseShellExecute = false,
                       CreateNoWindow = true,
                       RedirectStandardOutput = true,
                       RedirectStandardError = true,
                       RedirectStandardInput = false,
                       StandardErrorEncoding = encoding,
                       StandardOutputEncoding = encoding,
                       Arguments = arguments,
                       EnvironmentVariables =
                       {
                           ["LANG"] = "en_US.UTF-8",
                           ["LANGUAGE"] = "en_US.UTF-8",
                           ["LC_ALL"] = "en_US.UTF-8"
                       }
                   };
        }


        // network

        public override bool Ping(ref string host)
        {
            try
            {
                var pingSender = new Ping();
                // Waits at most 1000 ms for a reply; any exception, such as a name that cannot be
                // resolved, returns false.
                var reply = pingSender.Send(host, 1000);

                // When the reply carries an IPv4 address, the caller's host is replaced by that
                // address in dotted form. Otherwise host is left as passed.
                host = (reply?.Address?.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork
                            ? reply.Address.ToString()
                            : null) ?? host;


                return reply?.Status == IPStatus.Success;
            }
            catch (Exception)
            {
                return false;
            }
        }


        // operating system

        public override IEnumerable<string> GetFileNames(string dirPath)
        {
            // Keeps only the text after the last '/', so only POSIX separators are stripped. A
            // missing directory yields an empty sequence; the listing is read eagerly and the
            // names are extracted lazily.
            var rex = new Regex(@"[^\/]*$");

            return (Directory.Exists(dirPath) ? Directory.EnumerateFiles(dirPath).ToArray() : new string[] {})
               .Select(line => rex.Match(line).Value);
        }


        // printer usb hardware

        public override string GetIeeeFromUsbPrinter(string devPath)
        {
            try
            {
                // devPath is like "usb/lp0"
                devPath = devPath.Replace("\r", "");
                // The identifier is read from the device's ieee1284_id file under /sys, after
                // carriage returns are removed from devPath.
                return File.ReadAllText($"/sys/{devPath}/device/ieee1284_id");
            }
            catch (Exception e)
            {
                // Failures, including a null devPath or a missing file, are logged with the path
                // and message rather than thrown.
                Log.Write(L.Error, $"GetIeeeFromUsbPrinter - {devPath} - {e.Message}");
                return $"/sys/{devPath}/device/ieee1284_id";
            }
        }
    }
}
