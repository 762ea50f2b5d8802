/*
 * Runs the hub once to completion and returns its exit code and both output streams. It also
 * builds temporary folders holding only a plugins config, which StartTests pass as the working
 * directory and as -c.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace HubService.Tests
{
    /// <summary>
    /// Runs the built hub service under Mono, as the README starts it.
    /// </summary>
    public sealed class HubProcess
    {
        /// <summary>
        /// The hub is found in the test build folder. Unlike RunningProcess, each call chooses its
        /// own working directory.
        /// </summary>
        public static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DalroTo.PersonalPrinting.HubService.exe");

        public int ExitCode;
        public string Out;
        public string Err;

        public static HubProcess Run(string workDir, params string[] args)
        {
            // Arguments are joined with spaces and not quoted, so an argument containing a space
            // would split into two.
            var psi = new ProcessStartInfo("mono", "\"" + Exe + "\" " + string.Join(" ", args))
            {
                WorkingDirectory = workDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
            };
            using (var p = Process.Start(psi))
            {
                // Closing stdin at once means a hub that reads input sees end of input instead of
                // waiting.
                p.StandardInput.Close();
                // stderr is read asynchronously while stdout is read to the end. A full pipe on
                // either stream therefore cannot stall the child.
                var err = p.StandardError.ReadToEndAsync();
                var output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return new HubProcess { ExitCode = p.ExitCode, Out = output, Err = err.Result };
            }
        }

        public static string ConfigFolder(params string[] pluginTypes)
        {
            // Each call makes a new random temp folder. The folder is not deleted afterwards.
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // Each assembly-qualified type name is wrapped in a <string> element in order, with no
            // XML escaping.
            var items = string.Concat(System.Array.ConvertAll(pluginTypes, t => "<string>" + t + "</string>"));
            File.WriteAllText(Path.Combine(dir, "DalroTo.Common.Execution.TypeConfigCollection-plugins.config"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><ArrayOfString>" + items + "</ArrayOfString>");
            return dir;
        }
    }
}
