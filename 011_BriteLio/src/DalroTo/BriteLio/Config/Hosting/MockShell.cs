/*
 * Answers shell commands with fixed results instead of executing them, except openssl, which is
 * sent to the injected real shell. Arguments are quoted with QuoteArg and joined with spaces, and
 * that string is compared against fixed patterns for udevadm, dir, ip, hostname and the snmpd init
 * script. The firmware update and factory reset script paths from settings and reboot all return
 * exit code 1 with a fake progress log. Any command that matches nothing gets an empty
 * ShellResult.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DalroTo.BriteLio.Common.Hosting;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Config.Properties;

namespace DalroTo.BriteLio.Config.Hosting
{
    [ExcludeFromCodeCoverage]
    public class MockShell : ShellBase
    {
        private readonly ISettings _settings;
        private readonly RealShell _shell;

        public MockShell(ISettings settings, RealShell realShell, ILogService logsvc) : base(logsvc)
        {
            _settings = settings;
            _shell = realShell;
        }

        /// <summary>
        /// Returns a canned <see cref="ShellResult"/> for known commands; openssl runs on the real shell.
        /// </summary>
        protected override ShellResult RunCommandIntern(string path, string[] args)
        {
            // openssl receives the original, unquoted argument array.
            if ("openssl".Equals(path))
                return _shell.RunCommand(path, args);

            // A null argument array is treated as empty; the comparisons below are against this
            // quoted, space-joined form.
            var arguments = string.Join(" ", (args ?? new string[]{}).Select(QuoteArg));

            // This is a prefix match, so any udevadm call starting with "info -a" gets the same
            // canned device info.
            if ("udevadm".Equals(path) && arguments.StartsWith("info -a"))
            {
                return new ShellResult
                {
                    Output = Resources.CannedResultUDevAdmInfoA
                };
            }
            if ("dir".Equals(path) && string.Equals(arguments, "-Q /dev/usb/"))
            {
                return new ShellResult
                {
                    Output = Resources.CannedResultDirQDevUsb
                };
            }
            // Other ip argument combinations fall through to the empty result at the end.
            if ("ip".Equals(path))
            {
                if (string.Equals(arguments, "addr show dev eth0"))
                {
                    return new ShellResult
                    {
                        Output = Resources.CannedResultIpAddrShow
                    };
                }
                if (string.Equals(arguments, "-6 route show dev eth0"))
                {
                    return new ShellResult
                    {
                        Output = @"default via fe80::212:34ff:fe12:3450 dev eth0 proto kernel metric 1024 expires"
                    };
                }
                if (string.Equals(arguments, "-4 route show dev eth0"))
                {
                    return new ShellResult
                    {
                        Output = @"default via 192.168.147.252 dev eth0 proto kernel metric 1024 expires"
                    };
                }
            }
            // These three commands report exit code 1 with their path and progress text in Errors.
            if (_settings.FirmwareUpdateScriptPath.Equals(path) |
                _settings.FactoryResetScriptPath.Equals(path) |
                "reboot".Equals(path))
            {
                return new ShellResult
                {
                    ExitCode = 1,
                    Errors = "(" + path + ")\r\nDoing stuff...\r\nDoing more stuff...\r\nDone doing stuff."
                };
            }
            // hostname answers only when called without arguments; a call that sets a name falls
            // through to the empty result.
            if (@"hostname".Equals(path) && string.IsNullOrWhiteSpace(arguments))
            {
                return new ShellResult
                {
                    Output = "MyTpbxDebugHostname"
                };
            }
            // Without arguments the init script returns its usage text; start, restart and stop
            // get fixed messages, and other verbs such as status fall through to the empty result.
            if ("/etc/init.d/snmpd".Equals(path))
            {
                if (string.IsNullOrWhiteSpace(arguments))
                    return new ShellResult { Output = @"Usage: /etc/init.d/snmpd {start|stop|restart|reload|force-reload|status}" };

                if ("start".Equals(args[0]))
                    return new ShellResult { Output = "Starting snmpd (via systemctl): snmpd.service." };

                if ("restart".Equals(args[0]))
                    return new ShellResult { Output = "Restarting snmpd (via systemctl): snmpd.service." };

                if ("stop".Equals(args[0]))
                    return new ShellResult { Output = "Stopping snmpd(via systemctl): snmpd.service." };
            }

            // Unknown commands succeed with an empty result instead of failing.
            return new ShellResult();
        }
    }
}
