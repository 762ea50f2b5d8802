using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Transport.Translation;

namespace BriteLio.Config.Hosting
{
    /// <summary>
    /// Provides methods for dealing with a Debian Linux Service via Dotnet
    /// Shell-commands.
    /// </summary>
    public static class DebianService
    {
        /// <summary>
        /// Map of all service names which can be called with service actions
        /// </summary>
        public static readonly Dictionary<DebianServiceName, string> Names = new Dictionary<DebianServiceName, string>
        {
            {DebianServiceName.avahi, "avahi-daemon"},
            {DebianServiceName.nginx, "nginx"},
            {DebianServiceName.ntp, "ntpsec"},
            {DebianServiceName.pcscd, "pcscd"},
            {DebianServiceName.rsyslog, "rsyslog"},
            {DebianServiceName.promtail, "promtail"},
            {DebianServiceName.snmpd, "snmpd"},
            {DebianServiceName.tpconfigfiles, "tpconfigfiles"},
            {DebianServiceName.tphubpp, "tphubpp"},
            {DebianServiceName.tpzerod, "tpzerod"},
            {DebianServiceName.systemdconfig, ""},
            {DebianServiceName.networking, "networking"},
            {DebianServiceName.NetworkManager, "NetworkManager"},
            {DebianServiceName.ezhubgwclient, "ezhubgwclient"}
        };

        /// <summary>
        /// Values are passed as the systemctl verb, so Reload runs "daemon-reload" rather than
        /// "reload".
        /// </summary>
        public static readonly Dictionary<DebianServiceAction, string> Actions = new Dictionary<DebianServiceAction, string>
        {
            { DebianServiceAction.Start, "start" },
            { DebianServiceAction.Stop, "stop" },
            { DebianServiceAction.Status, "status" },
            { DebianServiceAction.TryRestart, "try-restart" },
            { DebianServiceAction.Restart, "restart" },
            { DebianServiceAction.Reload, "daemon-reload" },
            { DebianServiceAction.Enable, "enable" },
            { DebianServiceAction.Disable, "disable" },
        };

        /// <summary>
        /// Does a service action passed in action on all services passed in
        /// name
        /// </summary>
        /// <param name="shell">The shell.</param>
        /// <param name="name"></param>
        /// <param name="action"></param>
        /// <param name="log"></param>
        /// <returns></returns>
        /// <exception cref="System.NotImplementedException"></exception>
        /// <exception cref="SelroliaException">
        /// </exception>
        /// 
        /// Might throw, but only when trying to restart or start a service and
        /// the exit code was not 0.
        public static async Task ServiceAction(this IShell shell,
            DebianServiceName name, DebianServiceAction action, ILogHandler log = null)
        {
            // An enum value missing from either map fails here with NotImplementedException,
            // before any command runs.
            if (!Names.ContainsKey(name))
            {
                throw new NotImplementedException("Unknown DebianServiceName: " + name.ToString());
            }

            if (!Actions.ContainsKey(action))
            {
                throw new NotImplementedException("Unknown DebianServiceAction: " + action.ToString());
            }

            // The condition i++ <= 10 allows 11 attempts with i = 1..11, each failure followed by
            // a one-second delay. After the loop i is 12, which is the number the final message
            // reports.
            int i = 1;
            ShellResult result;
            do
            {
                // RunCommand is synchronous; StartNew moves it off the calling thread so the await
                // does not block it.
                result = await Task.Factory.StartNew(
                       () => shell.RunCommand("systemctl", Actions[action], Names[name])
                    );

                // Exit code 0 returns at once. Stop returns after the first attempt whatever its
                // exit code, so it never retries or throws.
                if (result.ExitCode == 0)
                    return;
                //Trying to stop a not running service doesn't need to be considered
                if (action == DebianServiceAction.Stop)
                    return;

                log?.Debug($"Systemctl-error. Retry {i} in one second. Errortext: "+result.Errors);
                await Task.Delay(TimeSpan.FromSeconds(1));
            } while (i++ <= 10);
            log?.Debug($"Shellcommand 'systemctl {Actions[action]} {Names[name]}' failed permanently after {i} seconds.");
            // Reached only after every attempt failed; the context carries the action, the name
            // and the last exit code.
            throw new SelroliaException(TranslationKey.SERVICE_ACTION_FAILED, action, name, result.ExitCode);
        }

        public static async Task RestartNetwork(this IShell shell, ISettings settings, ILogHandler log = null)
        {
            // Addresses on the configured interface are flushed before the restarts, and the flush
            // result is not checked. The two restarts run in order, and a SelroliaException from
            // networking means NetworkManager is never restarted.
            shell.RunCommand("ip", "addr", "flush", "dev", settings.SysNetworkInterface);
            await ServiceAction(shell, DebianServiceName.networking, DebianServiceAction.Restart, log);
            await ServiceAction(shell, DebianServiceName.NetworkManager, DebianServiceAction.Restart, log);
        }

        public static async Task RestartStratodeskService(this IShell shell, ILogHandler log = null)
        {
        }
    }
}
