using System;
using System.Diagnostics;
using System.IO;
using CloudStandIns.SignIn;
using Xunit;

namespace LoginTool.Tests
{
    /// <summary>
    /// The sign-in stand-in on the port the tool's config names, and the built tool run under Mono
    /// from its own folder, as the README starts it, with its token cache under a temporary home.
    /// </summary>
    public sealed class SignInFixture : IDisposable
    {
        public static readonly string ToolDir = AppDomain.CurrentDomain.BaseDirectory.Replace(Path.Combine("tests", "LoginTool.Tests"), "007_dalralialoginwin");
        public static readonly string Browser = "mono \"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CloudStandIns.exe") + "\" open %1";

        public readonly SignInServer Server = new SignInServer(18300);

        public static string NewHome()
        {
            var home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(home);
            return home;
        }

        public static (int ExitCode, string Out, string Err) RunTool(string home, params string[] args)
        {
            var psi = new ProcessStartInfo("mono", "dalralia.login.win.exe " + string.Join(" ", args))
            {
                WorkingDirectory = ToolDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            psi.EnvironmentVariables["HOME"] = home;
            using (var p = Process.Start(psi))
            {
                var err = p.StandardError.ReadToEndAsync();
                var output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return (p.ExitCode, output, err.Result);
            }
        }

        public void Dispose() => Server.Dispose();
    }

    [CollectionDefinition("SignIn")]
    public class SignInCollection : ICollectionFixture<SignInFixture>
    {
    }
}
