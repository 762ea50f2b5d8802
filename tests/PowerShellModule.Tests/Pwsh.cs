/*
 * Starts the pwsh executable from the repository's .tools folder, imports the built module DLL and
 * runs the given script, returning its standard output and error. The repository root and build
 * configuration are worked out from where the test assembly runs. Each call gets its own empty
 * home folder and environment, so runs share no settings.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace PowerShellModule.Tests
{
    /// <summary>
    /// Runs a script in the pwsh that the README installs (.tools/pwsh), after importing the built
    /// module as the README does. HOME points at a fresh folder, so nothing lands in the user's profile.
    /// </summary>
    public sealed class Pwsh
    {
        /// <summary>
        /// For a base directory such as root/tests/PowerShellModule.Tests/bin/Debug/tfm/, the five
        /// ".." steps climb back to root.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
        /// <summary>
        /// The parent of the output folder is the configuration name (for example Debug), so the
        /// module is taken from the net48 output of the same configuration.
        /// </summary>
        static readonly string Configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
        public static readonly string Module = Path.Combine(Root, "019_DalroTo", "bin", Configuration, "net48", "BriteLio.Powershell.dll");

        public string Out;
        public string Err;

        public static Pwsh Run(string script)
        {
            var exe = Path.Combine(Root, ".tools", "pwsh");
            Assert.True(File.Exists(exe), "pwsh is missing: dotnet tool install --tool-path .tools PowerShell --version 7.6.10");
            // A random name gives each run a new home, so settings saved by one script can't leak
            // into the next.
            var home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(home);
            var psi = new ProcessStartInfo(exe) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = home };
            foreach (var a in new[] { "-NoProfile", "-NonInteractive", "-Command", $"Import-Module '{Module}'; {script}" })
                psi.ArgumentList.Add(a);
            psi.Environment["HOME"] = home;
            // Set to null so these variables don't send pwsh's config, data or cache lookups
            // outside the new HOME.
            psi.Environment["XDG_CONFIG_HOME"] = psi.Environment["XDG_DATA_HOME"] = psi.Environment["XDG_CACHE_HOME"] = null;
            psi.Environment["POWERSHELL_TELEMETRY_OPTOUT"] = "1";
            psi.Environment["POWERSHELL_UPDATECHECK"] = "Off";
            psi.Environment["NO_COLOR"] = "1";
            using (var p = Process.Start(psi))
            {
                // Standard error is read in the background while standard output is read here, so
                // neither pipe can fill up and stall pwsh.
                var err = p.StandardError.ReadToEndAsync();
                var output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                // Carriage returns are removed so the tests can split on \n and match lines ending
                // in "\n".
                return new Pwsh { Out = output.Replace("\r", ""), Err = err.Result };
            }
        }
    }
}
