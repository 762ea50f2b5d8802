/*
 * Command-line entry point that builds the configuration and runs a login or a logout through the
 * identity handler. Success exits with 0; failure writes a message to standard error and exits
 * with 1.
 */
using System;
using System.Configuration;
using System.Linq;
using dalralia.login.common;

namespace dalralia.login.win
{
    /// <summary>
    /// The login tool: `--appid ID` names the client, `--output-token` prints {"access_token":…} once
    /// logged in, `-o` logs out. The sign-in settings come from the tool's .exe.config.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // The argument after the first "--appid" becomes the client id; with no flag or
            // nothing after it the id is null, and ClientId falls back to the base value.
            var configuration = new ToolConfiguration(args.SkipWhile(a => a != "--appid").Skip(1).FirstOrDefault());
            var handler = new DalrotiaIdentityHandler(configuration, new RegistryTokenCacheHelper(configuration), null, args.Contains("--output-token"));
            // .Result waits for the async call, so the process exits only after it ends; "-o" wins
            // when a login flag is also given.
            if (args.Contains("-o") ? handler.Logout().Result : handler.Login().Result)
            {
                return 0;
            }

            Console.Error.WriteLine("Login failed.");
            return 1;
        }

        private class ToolConfiguration : Configuration
        {
            private readonly string clientId_;

            public ToolConfiguration(string clientId)
            {
                clientId_ = clientId;
            }

            public override string ClientId => clientId_ ?? base.ClientId;
            public override string Authority => ConfigurationManager.AppSettings["Authority"] ?? base.Authority;
            /// <summary>
            /// A missing BrowserMode setting means Auto; text that names no BrowserLoginMode makes
            /// Enum.Parse throw.
            /// </summary>
            public override BrowserLoginMode BrowserMode => (BrowserLoginMode)Enum.Parse(typeof(BrowserLoginMode), ConfigurationManager.AppSettings["BrowserMode"] ?? "Auto");
            public override string ExternalBrowserOverride => ConfigurationManager.AppSettings["ExternalBrowserOverride"];
            public override string HardwareId => Environment.MachineName;
        }
    }
}
