/*
 * Stands in for the device's shell: each call is logged, then the command path and its arguments
 * are tested against a fixed chain of checks, and the first check that matches decides the reply.
 * Replies are canned ShellResult values, mostly texts from the project resources or literals built
 * by the private helper methods, one helper per tool. Because the chain stops at the first match,
 * a broad check placed early, such as a substring test on the path, shadows every later check for
 * the same command. The cancellable overload runs the same lookup on a background task and watches
 * a token. A command that no check matches gets the default ShellResult.
 */
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Transport.Models.Ezeep;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BriteLio.Config.Properties;

namespace BriteLio.Config.Hosting
{
	/// <summary>
	/// Answers shell commands with canned results so the tool runs without device hardware. openssl,
	/// mv and some CUPS commands are passed to the real shell, and anything not matched returns
	/// default.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class MockShell : ShellBase
	{
		/// <summary>
		/// Source of the firmware-update and factory-reset script paths that are compared against
		/// the command path.
		/// </summary>
		private readonly ISettings _settings;
		/// <summary>
		/// Real shell used for the commands that must actually touch the file system or CUPS.
		/// </summary>
		private readonly RealShell _shell;

		/// <summary>
		/// The base class receives the log service and exposes it as _log, which is used when each
		/// command is logged.
		/// </summary>
		public MockShell(ISettings settings, RealShell realShell, ILogService logSvc) : base(logSvc)
		{
			_settings = settings;
			_shell = realShell;
		}

		protected override ShellResult RunCommandIntern(string path, string[] args, string[] noLoggingArgs = null)
		{
			// argsQuoted is the form every later check matches against, so the checks depend on
			// the output of QuoteArg; null args become an empty string.
			var argsQuoted = string.Join(" ", (args ?? new string[] { }).Select(QuoteArg));
			// Each argument equal to an entry of noLoggingArgs is written to the log as ***
			// instead of its value. The matching still uses argsQuoted with the real values.
			var loggedArgs = noLoggingArgs == null
				? argsQuoted
				: string.Join(" ", (args ?? new string[] { }).Select(a => noLoggingArgs.Contains(a) ? "***" : QuoteArg(a)));
			_log.Information(new { path, argsQuoted = loggedArgs });
			// mv moves files the service wrote under the device root (the print client's config).
			if ("openssl".Equals(path) || "mv".Equals(path))
				return _shell.RunCommand(path, args);
			// Reboot, firmware update and factory reset are never run; they report exit code 1
			// with fake progress text in Errors.
			if ("reboot".Equals(path) | _settings.FirmwareUpdateScriptPath.Equals(path) | _settings.FactoryResetScriptPath.Equals(path))
				return new ShellResult { ExitCode = 1, Errors = $"({path})\r\nDoing stuff...\r\nDoing more stuff...\r\nDone doing stuff." };
			// A bash call without avahi-browse in any argument does not return here and goes on to
			// the later checks, for example the ippproxy test.
			if ("bash".Equals(path) && args != null)
			{
				if (args.Any(a => a.Contains("avahi-browse")))
				{
					// With -kpart the reply comes after a 100 ms pause; both variants return the
					// same two resource texts joined.
					if (args != null && args.Contains("-kpart"))
						Thread.Sleep(100);
					return new ShellResult { Output = Resources.CannedResultAvahiBrowse + Resources.CannedResultAvahiBrowseKatja };
				}
			}
			// For udevadm info, a sysfs USB path gets the card-reader text. Any other path starts
			// from the generic text and is replaced when the arguments end with one of the by-id
			// names below; for example, a path ending in usb-Canon_iP6220D_200751 selects LP_2.
			if ("udevadm".Equals(path) && argsQuoted.StartsWith("info"))
			{
				if (argsQuoted.Contains("/sys/bus/usb/devices/"))
					return new ShellResult { Output = Resources.CannedCardReaderDeviceInfo };
				var result = Resources.CannedResultUDevAdmInfoA;
				if (argsQuoted.EndsWith("usb-Hewlett-Packard_hp_LaserJet_1300_00CNCD558993"))
					result = Resources.CannedResultUDevAdmInfoA_LP_0;
				if (argsQuoted.EndsWith("usb-Canon_iP3600_series_1576E0"))
					result = Resources.CannedResultUDevAdmInfoA_LP_1;
				if (argsQuoted.EndsWith("usb-Canon_iP6220D_200751"))
					result = Resources.CannedResultUDevAdmInfoA_LP_2;
				if (argsQuoted.EndsWith("usb-HP_Inc._HP_Laser_MFP_135a_CNB2P14RFB"))
					result = Resources.CannedResultUDevAdmInfoA_LP_3;
				if (argsQuoted.EndsWith("usb-04f9_021c_000L1J718295"))
					result = Resources.CannedResultUDevAdmInfoA_LP_4;
				if (argsQuoted.EndsWith("usb-Lexmark_International_Lexmark_T644_79002CM"))
					result = Resources.CannedResultUDevAdmInfoA_LP_5;
				if (argsQuoted.EndsWith("usb-Samsung_Electronics_Co.__Ltd._CLP-770_Series_14HEB1BS700008W"))
					result = Resources.CannedResultUDevAdmInfoA_LP_6;
				if (argsQuoted.EndsWith("usb-Hewlett-Packard_HP_Color_LaserJet_CP4520_Series_JPDTDBC1L4I"))
					result = Resources.CannedResultUDevAdmInfoA_LP_7;
				if (argsQuoted.EndsWith("usb-Brother_HL-2170W_series_L7J207966"))
					result = Resources.CannedResultUDevAdmInfoA_LP_8;
				if (argsQuoted.EndsWith("usb-Kyocera_Kyocera_FS-C5150DN_Q522532444"))
					result = Resources.CannedResultUDevAdmInfoA_LP_9;
				if (argsQuoted.EndsWith("usb-Lexmark_Lexmark_MX611de_701643HH02Y15"))
					result = Resources.CannedResultUDevAdmInfoA_LP_10;
				// Carriage returns are stripped so the caller sees LF-only lines whatever line
				// endings the resource has.
				return new ShellResult { Output = result.Replace("\r", "") };
			}
			if ("dir".Equals(path))
			{
				// Only the exact listing of /dev/lp/by-id/ is answered; any other dir call returns
				// default here instead of reaching the later checks.
				if (string.Equals(argsQuoted, "-Q /dev/lp/by-id/"))
					return new ShellResult { Output = Resources.CannedResultDirQDevUsb };
				return default;
			}
			if ("ip".Equals(path))
				return MockIp(argsQuoted);
			// Only a bare hostname call, with no arguments, gets the fixed name; hostname with
			// arguments falls through to default.
			if ("hostname".Equals(path) && string.IsNullOrWhiteSpace(argsQuoted))
				return new ShellResult { Output = "MyTpbxDebugHostname" };
			if ("/etc/init.d/snmpd".Equals(path))
				return MockSnmpd(argsQuoted);
			if ("lsusb".Equals(path))
			{
				if (!argsQuoted.StartsWith("-t"))
					return new ShellResult { ExitCode = 0, Output = Resources.CannedResultLSUSB };
				return new ShellResult { ExitCode = 0, Output = Resources.CannedResultLSUSBT };
			}
			if (path.Contains("lpinfo"))
			{
				var canon = "direct usb://Canon/iP3600%20series?serial=1576E0\n" +
							"direct usb://Brother/MFC-9320CW?serial=000L1J718295\n" +
							"direct usb://Canon/iP6220D?serial=200751\n" +
							"direct usb://HP/LaserJet%201300?serial=00CNCD558993\n" +
							"direct usb://HP/Laser%20MFP%20131%20133%20135-138?serial=CNB2P14RFB&interface=1\n" +
							"direct usb://Kyocera/FS-C5150DN?serial=Q522532444\n" +
							"direct usb://Lexmark/T644?serial=79002CM\n" +
							"direct usb://Brother/HL-2170W%20series?serial=L7J207966\n" +
							"direct usb://Lexmark/MX610%20Series?serial=701643HH02Y15&interface=1\n" +
							"direct usb://HP/Color%20LaserJet%20CP4520%20Series?serial=JPDTDBC1L4\n" +
							"direct usb://Samsung/CLP-770%20Series?serial=14HEB1BS700008W";
				return new ShellResult { ExitCode = 0, Output = canon };
			}
			if ("dpkg".Equals(path) && argsQuoted.StartsWith("-s"))
				return new ShellResult { ExitCode = 0, Output = Resources.CannedDpkgSResult };
			if ("service".Equals(path))
				return MockService(args);
			if ("ezeep".Equals(path))
				return ezeepDebug(args);
			if ("gpio".Equals(path))
				return MockGpio(args);
			if (path.Contains("python"))
				return MockPython(args, argsQuoted);
			if ("lpinfo".Equals(path) || "lpstat".Equals(path) || "lpadmin".Equals(path))
				return _shell.RunCommand(path, args);
			if ("lpinfo".Equals(path))
				return GetCupModelDebug(args);
			if (path.Equals("nmcli"))
				return MockNmCli(args);
			if (path.Equals("cat"))
			{
				// With no arguments, cat returns exit code -1. A file other than /proc/cpuinfo
				// falls through to the remaining checks.
				if (args.Length == 0) return new ShellResult { ExitCode = -1 };
				if (args[0].Equals("/proc/cpuinfo"))
					return new ShellResult
					{
						Output = "model name      : ARMv7 Processor rev 5 (v7l)\n\n" +
								 "Hardware        : BCM2709\n" +
								 "Revision        : a02082\n" +
								 "Serial          : 000000007e044dae"
					};
			}
			if ("lpstat".Equals(path))
				return CupsLpstatDebug(args);
			// Matched on the arguments rather than the path, so a grep or bash call that mentions
			// ippproxy anywhere is routed to MockIppProxy by its path.
			if (argsQuoted.Contains("ippproxy"))
				return MockIppProxy(path);
			return default;
		}

		/// <summary>
		/// Checks run in this order, so an argument list holding both list and connection gets the
		/// list reply. An unmatched call reports exit 1 with "Debug not handled".
		/// </summary>
		private ShellResult MockNmCli(params string[] args)
		{
			if (args == null)
				return new ShellResult { ExitCode = 1, Errors = "nmcli with no parameters" };
			if (args.Contains("list"))
				return new ShellResult { ExitCode = 0, Output = Resources.CannedResultNmcliList };
			if (args.Contains("connection") && args.Contains("show"))
			{
				if (args.Contains("ap"))
					return new ShellResult { ExitCode = 0 };
				return new ShellResult { ExitCode = 0, Output = "nope" };
			}
			// The radio reads as off, and switching it succeeds.
			if (args.Contains("radio"))
				return new ShellResult { ExitCode = 0, Output = args.Length == 2 ? "disabled" : "" };
			if (args.Contains("rescan"))
				return new ShellResult { ExitCode = 0, Output = "ok" };
			// Any connect attempt fails with exit 1.
			if (args.Contains("connect"))
				return new ShellResult { ExitCode = 1, Errors = "failed to connect " };
			return new ShellResult { ExitCode = 1, Errors = "Debug not handled" };
		}


		/// <summary>
		/// Runs the lookup on a background task and polls it every 500 ms, so a cancellation is
		/// noticed up to half a second late. The token is not passed to the task, which keeps
		/// running after the method returns.
		/// </summary>
		protected override ShellResult RunCommandIntern(string path, CancellationToken ct, string[] args)
		{
			var task = Task.Factory.StartNew(() => RunCommandIntern(path, args));

			while (!ct.IsCancellationRequested && !task.IsCanceled && !task.IsFaulted && !task.IsCompleted)
			{
				Thread.Sleep(500);
			}

			// A task still running when the token fires yields a Timeout result with exit code -1
			// and the command line rebuilt from path and args. Otherwise task.Result is returned.
			return !task.IsCanceled && !task.IsFaulted && !task.IsCompleted
				? new ShellResult { Command = path + " " + string.Join(" ", args), Errors = "Timeout", ExitCode = -1 } : task.Result;
		}

		/// <summary>
		/// Only the first argument is looked at, so args must hold at least one element or First()
		/// throws. Options such as "-W completed" match only when passed as a single argument.
		/// </summary>
		private static ShellResult CupsLpstatDebug(string[] args)
		{
			var result = "";
			// Job-list options get two job lines; -p gets three printer status lines; anything
			// else returns empty output.
			if (args.First().Equals("-o") || args.First().Equals("-W completed") ||
				args.First().Equals("-W not-completed") || args.First().Equals("-R"))
				result = "Samsung-complete  Alice            6967296   Tue 08 Sep 2020 08:46:00 AM CEST\r\n" +
						 "Samsung-C48x-todo  Bob            899072   Thu 03 Sep 2020 01:25:32 PM CEST";
			else if (args.First().Equals("-p"))
				result = "printer Samsung-C48x-Series is idle.  enabled since Fri 14 Aug 2020 04:06:10 PM CEST\r\n" +
						 "printer Samsung-C48x-Series is idle.  enabled since Fri 14 Aug 2020 04:06:10 PM CEST\r\n" +
						 "printer Samsung-C48x-Series is idle.  enabled since Fri 14 Aug 2020 04:06:10 PM CEST";

			return new ShellResult { Output = result };
		}
		
		/// <summary>
		/// Every call fails with exit 1: a call whose arguments contain the PollToken method gets
		/// the invalid-pairing error, and any other call gets the network error text.
		/// </summary>
		private static ShellResult ezeepDebug(string[] args)
		{
			if (args != null && args.Contains(EzeepMethods.PollToken))
				return new ShellResult()
				{
					ExitCode = 1,
					Errors = BriteLio.Config.Data.Backend.ezeep.EzeepNetworkBackend.Error.invalidPairing
				};
			return new ShellResult()
			{
				ExitCode = 1,
				Command = "ezeep",
				Errors = BriteLio.Config.Data.Backend.ezeep.EzeepNetworkBackend.Error.pythonNetworkError3,
				Output = ""
			};
		}

		/// <summary>
		/// One argument yields a short model list; any other count yields a longer one. Each line
		/// is a PPD or driver name, a space, and a description, ended by CRLF.
		/// </summary>
		private static ShellResult GetCupModelDebug(string[] args)
		{
			if (args.Length == 1)
				return new ShellResult
				{
					Output = "gutenprint.5.3://brother-mfc-9600/expert" + " " + "Brother MFC-9600 - CUPS+Gutenprint v5.3.3" + "\r\n" +
							 "gutenprint/5.3/Global/stp-brother-mfc-9600.5.3.sim.ppd.gz" + " Brother MFC-9600 - CUPS+Gutenprint v5.3.3 Simplified" + "\r\n" +
							 "foomatic:Brother-MFC-9600-hl1250.ppd" + " " + "Brother MFC-9600 Foomatic/hl1250" + "\r\n" +
							 "foomatic:Brother-MFC-9600-ljet2p.ppd" + " " + "Brother MFC-9600 Foomatic/ljet2p" + "\r\n" +
							 "everywhere" + " " + "IPP Everywhere" + "\r\n"
				};
			return new ShellResult
			{
				Output = "foomatic:Xerox-Phaser_8860-cljet5.ppd Xerox Phaser 8860 Foomatic/cljet5\r\n" +
						 "foomatic:Xerox-Phaser_8860-hpijs-pcl5c.ppd Xerox Phaser 8860 Foomatic/hpijs-pcl5c\r\n" +
						 "foomatic:Xerox-Phaser_8860-Postscript.ppd Xerox Phaser 8860 Foomatic/Postscript\r\n" +
						 "foomatic:Xerox-WorkCentre_24-Postscript.ppd Xerox WorkCentre 24 Foomatic/Postscript\r\n" +
						 "foomatic:Xerox-WorkCentre_450cp-cdj550.ppd Xerox WorkCentre 450cp Foomatic/cdj550\r\n" +
						 "foomatic:Xerox-WorkCentre_470cx-lxm5700m.ppd Xerox WorkCentre 470cx Foomatic/lxm5700m\r\n" +
						 "drv:///splix-xerox.drv/wc3119.ppd Xerox WorkCentre 3119, 2.0.0\r\n" +
						 "foomatic:Xerox-WorkCentre_4118-Postscript.ppd Xerox WorkCentre 4118 Foomatic/Postscript\r\n" +
						 "foomatic:Xerox-WorkCentre_7228-Postscript.ppd Xerox WorkCentre 7228 Foomatic/Postscript\r\n" +
						 "foomatic:Xerox-WorkCentre_7232-Postscript.ppd Xerox WorkCentre 7232 Foomatic/Postscript\r\n" +
						 "foomatic:Xerox-WorkCentre_7242-Postscript.ppd Xerox WorkCentre 7242 Foomatic/Postscript\r\n" +
						 "foomatic:Xerox-WorkCentre_7328-Postscript.ppd Xerox WorkCentre 7328 Foomatic/Postscript\r\n" +
						 "foomatic:Xerox-WorkCentre_7335-Postscript.ppd Xerox WorkCentre 7335 Foomatic/Postscript\r\n" +
						 "gutenprint.5.3://xerox-workcentre_7345/expert" + " " + "Xerox WorkCentre 7345 - CUPS+Gutenprint v5.3.3\r\n",
			};
		}

		/// <summary>
		/// Only these three exact argument strings for eth0 are answered; any other ip call returns
		/// default.
		/// </summary>
		private ShellResult MockIp(string argsQuoted)
		{
			if (string.Equals(argsQuoted, "addr show dev eth0"))
				return new ShellResult { Output = Resources.CannedResultIpAddrShow };
			if (string.Equals(argsQuoted, "-6 route show dev eth0"))
				return new ShellResult { Output = "default via fe80::212:34ff:fe12:3450 dev eth0 proto kernel metric 1024 expires" };
			if (string.Equals(argsQuoted, "-4 route show dev eth0"))
				return new ShellResult { Output = "default via 192.168.147.252 dev eth0 proto kernel metric 1024 expires" };
			return default;
		}

		/// <summary>
		/// Expects at least two arguments, command and parameter; fewer throws
		/// IndexOutOfRangeException. Only the one command and test pair matched here fails, with
		/// exit 1; all others return default.
		/// </summary>
		private static ShellResult MockService(string[] args)
		{
			var command = args[0];
			var parameter = args[1];

			if ("stratodesk".Equals(command) && "test".Equals(parameter))
				return new ShellResult { ExitCode = 1, Output = "", Errors = "SOMETHING_WENT_WRONG" };
			return default;
		}

		private static ShellResult MockSnmpd(string argsQuoted)
		{
			// Called with no action, the init script prints its usage line.
			if (string.IsNullOrWhiteSpace(argsQuoted))
				return new ShellResult
				{
					Output = "Usage: /etc/init.d/snmpd {start|stop|restart|reload|force-reload|status}"
				};

			if (argsQuoted.Contains("start"))
				return new ShellResult
				{
					Output = "Starting snmpd (via systemctl): snmpd.service."
				};
			if (argsQuoted.Contains("restart"))
				return new ShellResult
				{
					Output = "Restarting snmpd (via systemctl): snmpd.service."
				};
			if (argsQuoted.Contains("stop"))
				return new ShellResult
				{
					Output = "Stopping snmpd(via systemctl): snmpd.service."
				};
			return default;
		}

		/// <summary>
		/// Only args[0] decides the branch, so args must not be empty. A first argument containing
		/// stratodesk succeeds only when tcmgr appears somewhere in the arguments.
		/// </summary>
		private ShellResult MockPython(string[] args, string argsQuoted)
		{
			if (args[0].Contains("stratodesk"))
			{
				if (argsQuoted.Contains("tcmgr"))
					return new ShellResult { ExitCode = 0, Output = "", Errors = "" };
				return new ShellResult { ExitCode = 1, Output = "error", Errors = "Error" };
			}
			return default;
		}

		/// <summary>
		/// grep gets the list of unit files and bash gets the process list; other paths return
		/// default.
		/// </summary>
		private ShellResult MockIppProxy(string path)
		{
			if (path.Equals("grep"))
				return MockIppProxyServiceFiles();
			if (path.Equals("bash"))
				return MockIppProxyProcess();
			return default;
		}

		public ShellResult MockIppProxyServiceFiles()
		{
			// Lines follow grep's file:match output, each a systemd unit path followed by the
			// matched word.
			var output =
				"/etc/systemd/system/P-1529794766-Carol@32775209-f6ee-4f40-8dce-81de1e6ab045.service:ippproxy\r\n" +
				"/etc/systemd/system/P-1529794666-Dave@32775209-f6ee-4f40-8dce-81de1e6ab046.service:ippproxy";
			return new ShellResult { ExitCode = 0, Output = output, Errors = "" };
		}

		public ShellResult MockIppProxyProcess()
		{
			// ps-style lines, with the grep process itself listed first, followed by one ippproxy
			// process per unit file returned by MockIppProxyServiceFiles.
			var bash =
				"5445 pts/0    S+     0:00 grep --color=auto ippproxy                                                                                                                            \r\n" +
				"13086 ?        Ssl    0:00 /usr/local/sbin/ippproxy -d ipp://localhost:631/printers/P-1529794766-Carol -n ipps://notification.print.microsoft.com:443/printers/32775209-f6ee-4f40-8dce-81de1e6ab045 ipps://print.print.microsoft.com:443/printers/32775209-f6ee-4f40-8dce-81de1e6ab045 -w -m application/pdf -N 54504875622D3730323461632D416E67656C61 -v -e\r\n" +
				"13087 ?        Ssl    0:00 /usr/local/sbin/ippproxy -d ipp://localhost:631/printers/P-1529794666-Dave -n ipps://notification.print.microsoft.com:443/printers/32775209-f6ee-4f40-8dce-81de1e6ab046 ipps://print.print.microsoft.com:443/printers/32775209-f6ee-4f40-8dce-81de1e6ab046 -w -m application/pdf -N 54504875622D3730323461632D416E67656C62 -v -e";
			return new ShellResult { Output = bash };
		}

		private ShellResult MockGpio(string[] args)
		{
			// Every gpio call blocks for one second and then reads back 0 with exit code 0,
			// whatever the arguments.
			Thread.Sleep(TimeSpan.FromSeconds(1));
			return new ShellResult() { ExitCode = 0, Output = "0" };
		}
	}
}
