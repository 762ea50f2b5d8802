/*
 * Stands in for the real shell when debugging. It matches the command path, and sometimes its
 * arguments, against a fixed list and returns canned ShellResult values, with short sleeps where
 * real commands would take time. A few commands are passed on to the RealShell given to the
 * constructor, and anything unmatched gets a default ShellResult. The cancellable overload runs
 * the plain overload on a task and polls it, turning cancellation or a failed task into a Timeout
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DalroTo.BriteLio.Common.Hosting;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Config.Properties;

namespace DalroTo.BriteLio.Config.Hosting
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class DebugShell : ShellBase
    {
        private readonly ISettings _settings;

        private readonly RealShell _shell;

        public DebugShell(ISettings settings, RealShell realShell, ILogService logSvc) : base(logSvc)
        {
            this._settings = settings;
            this._shell = realShell;
        }

        protected override ShellResult RunCommandIntern(string path, CancellationToken ct, params string[] args)
        {
            // The loop polls every 500 ms instead of waiting on the token, so cancellation is
            // noticed up to half a second late, and a cancelled run leaves the task running in the
            // background.
            var task = Task<ShellResult>.Factory.StartNew(() => RunCommandIntern(path, args));
            while (!ct.IsCancellationRequested && !task.IsCanceled && !task.IsFaulted && !task.IsCompleted)
            {
                Thread.Sleep(500);
            }

            // A faulted or cancelled task, or a token cancelled before completion, all give exit
            // code -1 with Timeout, so exceptions from the mock are not rethrown here.
            if (task.IsCanceled || task.IsFaulted || task.IsCompleted == false)
            {
                return new ShellResult
                {
                    Command = path + " " + string.Join(" ", args),
                    Errors = "Timeout",
                    ExitCode = -1
                };
            }

            return task.Result;
        }

        protected override ShellResult RunCommandIntern(string path, params string[] args)
        {
            // Most checks below compare against this joined, quoted argument text; exact matches
            // such as the dir and ip cases only hit when QuoteArg leaves those arguments
            // unchanged.
            var argsQuoted = string.Join(" ", (args ?? new string[0]).Select(QuoteArg));


            if ("openssl".Equals(path))
            {
                // openssl runs for real, with the original unquoted arguments.
                return _shell.RunCommand(path, args);
            }

            // Reboot, firmware update and factory reset never run; they report exit code 1 with a
            // fake progress text in Errors.
            if ("reboot".Equals(path) || _settings.FirmwareUpdateScriptPath.Equals(path) ||
                _settings.FactoryResetScriptPath.Equals(path))
            {
                return new ShellResult
                {
                    ExitCode = 1,
                    Errors =
                        $"({path})\r\nDoing stuff...\r\nDoing more stuff...\r\nDone doing stuff."
                };
            }

            if ("avahi-browse".Equals(path))
            {
                // Waits five seconds, as a real browse would take time, then returns five entries
                // built for i = 1 to 5.
                Thread.Sleep(5000);
                var res =Enumerable.Range(1, 5).Select((i, index) => BuildAvahiEntry(i, index));
                return new ShellResult { Output = string.Join("\n", res) };
            }

            if ("udevadm".Equals(path) && argsQuoted.StartsWith("info"))
            {
                // USB device paths return the card reader info; any other udevadm info call
                // returns the other canned device info.
                if (argsQuoted.Contains("/sys/bus/usb/devices/"))
                {
                    return new ShellResult()
                    {
                        Output = Resources.CannedCardReaderDeviceInfo
                    };
                }
                return new ShellResult()
                {
                    Output = Resources.CannedResultUDevAdmInfoA
                };
            }
            if ("dir".Equals(path)
                )
            {
                // Only this exact argument text lists the canned printer devices; other dir calls
                // return an empty result.
                if (!string.Equals(argsQuoted, @"-Q /dev/lp/by-id/"))
                {
                    return new ShellResult();
                }
                return new ShellResult
                {
                    Output = Resources.CannedResultDirQDevUsb
                };
            }
            if ("ip".Equals(path))
            {
                return MockIp(argsQuoted);
            }
            if ("hostname".Equals(path) && string.IsNullOrWhiteSpace(argsQuoted))
            {
                return new ShellResult
                {
                    Output = "MyTpbxDebugHostname"
                };
            }
            if ("/etc/init.d/snmpd".Equals(path))
            {
                return MockSnmpd(argsQuoted);
            }
            if ("lsusb".Equals(path))
            {
                // -t selects the tree-form listing, and any other arguments get the flat listing.
                if (!argsQuoted.StartsWith("-t"))
                {
                    return new ShellResult { ExitCode = 0, Output = Resources.CannedResultLSUSB };
                }
                return new ShellResult { ExitCode = 0, Output = Resources.CannedResultLSUSBT };
            }
            if ("dpkg".Equals(path) && argsQuoted.StartsWith("-s"))
            {
                return new ShellResult { ExitCode = 0, Output = Resources.CannedDpkgSResult };
            }
            if ("service".Equals(path))
            {
                return MockService(args);
            }
            if ("ezeep".Equals(path))
            {
                // This command is forwarded to a Windows script path through the real shell.
                return _shell.RunCommand(@"C:\tools\ezeep.cmd", args);
            }
            if ("gpio".Equals(path))
            {
                return MockGpio(args);
            }
            if (path.Contains("python"))
            {
                return MockPython(args, argsQuoted);
            }
            if (path.Equals("cat"))
            {
                // With no arguments cat fails with exit code -1; only /proc/cpuinfo has canned
                // content, and any other file falls through to the default result.
                if (args.Length == 0)
                {
                    return new ShellResult { ExitCode = -1 };
                }
                if (args[0].Equals("/proc/cpuinfo"))
                {
                    return new ShellResult
                    {
                        Output =
                            "model name      : ARMv7 Processor rev 5 (v7l)\n\nHardware        : BCM2709\nRevision        : a02082\nSerial          : 000000007e044dae"
                    };
                }
            }

            return new ShellResult();
        }

        public override bool Ping(ref string host)
        {
            // Every host counts as reachable, and host is left unchanged.
            return true;
        }

        private ShellResult MockIp(string argsQuoted)
        {
            // Only eth0 address and route queries with these exact arguments have canned output.
            if (string.Equals(argsQuoted, @"addr show dev eth0"))
            {
                return new ShellResult
                {
                    Output = Resources.CannedResultIpAddrShow
                };
            }
            if (string.Equals(argsQuoted, @"-6 route show dev eth0"))
            {
                return new ShellResult
                {
                    Output = "default via fe80::212:34ff:fe12:3450 dev eth0 proto kernel metric 1024 expires"
                };
            }
            if (string.Equals(argsQuoted, @"-4 route show dev eth0"))
                return new ShellResult
                {
                    Output = "default via 192.168.147.252 dev eth0 proto kernel metric 1024 expires"
                };
            return new ShellResult();
        }

        private static ShellResult MockService(string[] args)
        {
            // Expects at least two arguments, option then unit; one specific pair returns exit
            // code 1 with an error text, and any other pair gets a default result.
            var opt = args[0];
            var unit = args[1];
            if ("stratodesk".Equals(opt) && "test".Equals(unit))
            {
                return new ShellResult {ExitCode = 1, Output = "", Errors = "SOMETHING_WENT_WRONG"};
            }
            return new ShellResult();
        }

        private static ShellResult MockSnmpd(string argsQuoted)
        {
            // No action prints the usage text; actions are found by substring match, checked in
            // the order start, restart, stop, and unmatched text gets a default result.
            if (string.IsNullOrWhiteSpace(argsQuoted))
            {
                return new ShellResult
                {
                    Output = "Usage: /etc/init.d/snmpd {start|stop|restart|reload|force-reload|status}"
                };
            }
            if (argsQuoted.Contains("start"))
            {
                return new ShellResult
                {
                    Output = @"Starting snmpd (via systemctl): snmpd.service."
                };
            }
            if (argsQuoted.Contains("restart"))
            {
                return new ShellResult
                {
                    Output = @"Restarting snmpd (via systemctl): snmpd.service."
                }; ;
            }
            if (argsQuoted.Contains("stop"))
            {
                return new ShellResult
                {
                    Output = @"Stopping snmpd(via systemctl): snmpd.service."
                }; 
            }
            return new ShellResult();
        }

        private ShellResult MockPython(string[] args, string argsQuoted)
        {
            // Only calls whose first argument contains the name checked here are simulated: they
            // succeed when the arguments mention tcmgr and fail with exit code 1 otherwise.
            if (args[0].Contains("stratodesk"))
            {
                if (!argsQuoted.Contains("tcmgr"))
                {
                    return new ShellResult {ExitCode = 1, Output = "error", Errors = "Error"};
                }
                return new ShellResult {ExitCode = 0, Output = "", Errors = ""};
            }
            return new ShellResult();
        }

        private ShellResult MockGpio(string[] args)
        {
            // Reading the configured jumper pin with -p returns 1 after a 400 ms delay; every
            // other gpio call returns 0 at once.
            if (args != null && args.Contains("-p") && args.Contains(_settings.EzeepJumperPin.ToString()))
            {
                    Thread.Sleep(400);
                    return new ShellResult { ExitCode = 0, Output = "1" };
            }
            return new ShellResult { ExitCode = 0, Output = "0" };

        }


        public override IEnumerable<string> GetFileNames(string dirPath)
        {
            // Returns fixed device names regardless of dirPath.
            return new[] { "lp0", "lp1" };
        }

        public override string GetIeeeFromUsbPrinter(string devPath)
        {
            // Returns the same IEEE 1284 style device ID for every devPath.
            return
                @"MFG:DEBUG;CMD:SPLC,PCL6,PS3,URF,FWV,PIC,EXT,SPDS;MDL:DEBUG;CLS:PRINTER;CID:SA_SPLV5_COLOR;MODE:SCN,SPL5,R000102,SCP;";
        }

        private string GetIp(long value)
        {
            var bytes = new byte[4];
            bytes[0] = (byte)(value >> 24);
            bytes[1] = (byte)(value >> 16);
            bytes[2] = (byte)(value >> 8);
            bytes[3] = (byte)(value);
            return string.Format("{0}.{1}.{2}.{3}", bytes[0], bytes[1], bytes[2], bytes[3]);
        }

        private string BuildAvahiEntry(int i, int index)
        {
            // Builds one semicolon-separated resolved entry in the form avahi-browse prints, with
            // i in the names and GetIp(i) as the address, so entry 1 has address 0.0.0.1.
            return $"=;eth0;IPv4;HP\\032CP{i};_printer._tcp;local;HPCP{i}.local;{GetIp(i)};515;\"usb_MDL=HP Color LaserJet CP{i} Series\" \"usb_MFG=Hewlett-Packard\" \"product=(HP Color LaserJet CP{i} Series)\" \"ty=HP Color LaserJet CP{i} Series\" \"pdl=application/postscript\"";
        }
    }
}
