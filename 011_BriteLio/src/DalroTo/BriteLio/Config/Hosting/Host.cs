/*
 * Runs Linux commands through the injected IShell (ip, udevadm, lsusb, avahi-browse, service,
 * date, a GPIO tool and configured scripts) and turns their exit codes and text output into values
 * and model objects. Network queries run `ip` against eth0 and pick fields out with static regexes
 * that are each built once, on first use. Service control goes through ServiceAction, which maps
 * enum names to service names and throws on any failed action except stop. Bonjour browsing keeps
 * a per-instance failure counter that restarts avahi after repeated timeouts. Firmware updates
 * turn the update script's exit code into translation keys thrown inside a
 * FirmwareUpdateException.
 */
namespace DalroTo.BriteLio.Config.Hosting
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;

    using Common;
    using Common.Extensions;
    using Common.Hosting;
    using Common.Logging;
    using Common.Sections;

    using Transport.Models.Maintenance;
    using Transport.Models.Network;
    using Transport.Models.Strato;
    using Transport.Translation;

    public class Host : IHost
    {
        /// <summary>
        /// ExplicitCapture makes only the named groups capture, so each pattern below exposes just
        /// the groups the parsing code reads.
        /// </summary>
        private const RegexOptions RegexOpts = RegexOptions.ExplicitCapture | RegexOptions.Compiled;

        /// <summary>
        /// Obtained from the log service in the constructor and used for the Write calls tagged
        /// with LogRegions values.
        /// </summary>
        private ILogHandler _logHandler;

        /// <summary>
        /// Supplies the interface name, script paths, avahi timeout and GPIO base path used by the
        /// commands below.
        /// </summary>
        private readonly ISettings _settings;

        /// <summary>
        /// Counts avahi-browse runs that ended with exit code -1; GetBonjourPrinter never lowers it
        /// on success and resets it to zero only when it triggers an avahi restart.
        /// </summary>
        private long avahiBrowseErrorCount = 0;

        public Host(
            IShell shell,
            IFileSystem filesystem,
            ISettings settings,
            ILogService logsvc)
        {
            this.FileSystem = filesystem;
            _settings = settings;
            this.Shell = shell;
            _logHandler = logsvc.GetHandler(this);
        }

        /// <summary>
        /// Region tags passed to _logHandler.Write so log entries can be grouped by the operation
        /// that produced them.
        /// </summary>
        private enum LogRegions
        {
            StratodeskServerCheck,
            gpio,
            ReadPin,
            TryRun
        }

        /// <summary>
        /// One row of `lsusb -t` output: an interface of a device, so a device with several
        /// interfaces yields several entries.
        /// </summary>
        public class USbInfo
        {
            public int Port;
            public int Id;
            public int Interface;
            public string Class;
            public string Driver;
            public string Speed;
        }

        public IFileSystem FileSystem { get; private set; }

        public IShell Shell { get; private set; }

        /// <summary>
        /// Sets the running hostname through the hostname command; the command's result is not
        /// checked.
        /// </summary>
        public void ChangeHostname(string newHostname)
        {
            this.Shell.RunCommand("hostname", newHostname);
        }

        public string GetHostname()
        {
            // Trim removes the newline the command prints after the name.
            return this.Shell.RunCommand("hostname").Output.Trim();
        }

        public ConfigIpV4 GetIpV4Addr()
        {
            string ipv4Address;
            string ipv4Netmask;
            if (this.GetConfigIp(ExtractIpV4AddrRegexLazy.Value, out ipv4Address, out ipv4Netmask))
            {
                return new ConfigIpV4
                           {
                               Address = ipv4Address, Netmask = byte.Parse(ipv4Netmask).ConvertToSubnetMask()
                           };
            }

            return new ConfigIpV4();
        }

        public ConfigIpV6 GetIpV6Addr()
        {
            string ipv6Address;
            string ipv6Prefix;
            if (this.GetConfigIp(ExtractIpV6AddrRegexLazy.Value, out ipv6Address, out ipv6Prefix))
            {
                // Only the first inet6 line in the output is used, e.g. "inet6 fe80::1/64" gives
                // "fe80::1/64", keeping the prefix in CIDR form rather than converting it to a
                // mask.
                return new ConfigIpV6 { Address = $"{ipv6Address}/{ipv6Prefix}" };
            }

            return new ConfigIpV6();
        }

        /// <summary>
        /// Reads eth0 only, whatever _settings.NetworkInterface says; succeeds only when the
        /// pattern yields both an "addr" and a "mask" group, otherwise both outputs are null.
        /// </summary>
        private bool GetConfigIp(Regex extractIpAddrRegexLazy, out string address, out string netmask)
        {
            string unsortedOutput = this.Shell.RunCommand("ip", "addr", "show", "dev", "eth0").Output;
            Match match = extractIpAddrRegexLazy.Match(unsortedOutput);

            Group addr = match.Groups["addr"];
            Group mask = match.Groups["mask"];

            if (addr.Success && mask.Success)
            {
                address = addr.Value;
                netmask = mask.Value;
                return true;
            }

            address = null;
            netmask = null;
            return false;
        }

        /// <summary>
        /// Same eth0 query as above but reads only the "mac" group, so it serves the MAC pattern.
        /// </summary>
        private bool GetConfigIp(Regex extractIpAddrRegexLazy, out string mac)
        {
            string unsortedOutput = this.Shell.RunCommand("ip", "addr", "show", "dev", "eth0").Output;
            Match match = extractIpAddrRegexLazy.Match(unsortedOutput);

            Group m = match.Groups["mac"];

            if (m.Success)
            {
                mac = m.Value;
                return true;
            }

            mac = null;
            return false;
        }

        public string GetIpV4Gateway()
        {
            string info = this.Shell.RunCommand("ip", "-4", "route", "show", "dev", "eth0").Output;
            Match match = ExtractIpV4GatewayRegexLazy.Value.Match(info);

            Group gateway = match.Groups["gateway"];

            if (!gateway.Success)
            {
                return null;
            }

            return gateway.Value;
        }

        public string GetIpV6Gateway()
        {
            // IPv6 counterpart: "default via fe80::1 dev eth0" yields "fe80::1", and no default
            // route yields null.
            string info = this.Shell.RunCommand("ip", "-6", "route", "show", "dev", "eth0").Output;
            Match match = ExtractIpV6GatewayRegexLazy.Value.Match(info);

            Group gateway = match.Groups["gateway"];

            if (!gateway.Success)
            {
                return null;
            }

            return gateway.Value;
        }

        public string GetManufacturerFromAttributeDump(string dump)
        {
            // A failed match has an empty "data" group, so a dump without ID_VENDOR gives an empty
            // string rather than null.
            return ExtractManufacturerRegexLazy.Value.Match(dump).Groups["data"].Value;
        }

        public string GetModelFromAttributeDump(string dump)
        {
            // Same as the manufacturer lookup but reads ID_MODEL; the value stops at a quote,
            // slash or line break.
            return ExtractModelRegexLazy.Value.Match(dump).Groups["data"].Value;
        }

        public string GetDevicePropertiesByName(string deviceName)
        {
            // Any non-zero udevadm exit code becomes an empty string, so callers cannot tell an
            // unknown device from a device with no properties.
            var result = this.Shell.RunCommand("udevadm", "info", "--query=property", "--name", deviceName);
            if (result.ExitCode != 0)
            {
                return "";
            }

            return result.Output;
        }

        public string GetDevicePropertiesByPath(string devicePath)
        {
            var result = this.Shell.RunCommand("udevadm", "info", "--query=property", "--path", devicePath);
            if (result.ExitCode != 0)
            {
                return "";
            }

            return result.Output;
        }

        public IEnumerable<string> GetPrinterDevices()
        {
            // Lists the entries under /dev/lp/by-id/ through the shell abstraction.
            return this.Shell.GetFileNames("/dev/lp/by-id/");
        }

        public void Reboot()
        {
            this.Shell.RunCommand("reboot");
        }

        public void RestartNetwork()
        {
            // The toggle section gets the stop and start actions for the networking service, and
            // the address flush on the configured interface runs inside it.
            using (new ToggleSection<DebianService.Names>(
                DebianService.Names.networking,
                s => this.ServiceAction(s, DebianServiceAction.Stop),
                s => this.ServiceAction(s, DebianServiceAction.Start),
                true))
            {
                this.Shell.RunCommand("ip", "addr", "flush", _settings.NetworkInterface);
            }

            // Warm up avahi...
            CancellationTokenSource cancellationToken = new CancellationTokenSource(TimeSpan.FromSeconds(30));
            // The browse is bounded by the 30-second token, and -t makes avahi-browse exit once it
            // has dumped what it found.
            this.Shell.RunCommand(
                "avahi-browse",
                cancellationToken.Token,
                "-t",
                "_printer._tcp");
        }

        public void FactoryReset()
        {
            // Runs the configured script; its exit code and output are not checked.
            this.Shell.RunCommand(_settings.FactoryResetScriptPath);
        }

        public void ServiceAction(DebianService.Names name, DebianServiceAction action)
        {
            // Names without an entry in DebianService.Mapping are rejected before any command
            // runs.
            if (!DebianService.Mapping.ContainsKey(name))
            {
                throw new NotImplementedException($"{name}not known");
            }

            string serviceAction;
            switch (action)
            {
                case DebianServiceAction.Start:
                    serviceAction = "start";
                    break;
                case DebianServiceAction.Stop:
                    serviceAction = "stop";
                    break;
                case DebianServiceAction.Status:
                    serviceAction = "status";
                    break;
                case DebianServiceAction.TryRestart:
                    serviceAction = "try-restart";
                    break;
                case DebianServiceAction.Restart:
                    serviceAction = "restart";
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(action), action, null);
            }

            // Runs e.g. "service <mapped name> restart"; a non-zero exit code throws, except for
            // Stop, whose failure is tolerated so a stop can precede a start regardless of the
            // current state.
            ShellResult result = this.Shell.RunCommand("service", DebianService.Mapping[name], serviceAction);
            if (result.ExitCode != 0 && action != DebianServiceAction.Stop)
            {
                throw new SelroliaException(TranslationKey.MAINTENANCE_SERVICE_ACT_FAILED, action, name, result.ExitCode);
            }
        }

        public void SetTime(DateTime dateTime)
        {
            // The time is formatted with invariant culture and given a "+0" offset, so the
            // caller's DateTime is taken as UTC without conversion; fake-hwclock save then stores
            // the new time.
            this.Shell.RunCommand(
                "date",
                "--set",
                $"{dateTime.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)}+0");

            this.Shell.RunCommand("/sbin/fake-hwclock", "save");
        }

        public void UpdateFirmware(string imagePath)
        {
            // Kept as the constructed default when the script call throws, so the switch below
            // still runs.
            ShellResult imageResult = new ShellResult();

            Exception e = null;
            try
            {
                imageResult = this.Shell.RunCommand(_settings.FirmwareUpdateScriptPath, imagePath);
            }
            catch (Exception ex)
            {
                e = ex;
            }

            string[] err;
            // Exit code 0 is success unless the call threw, in which case the exception message is
            // reported as FIRMWAREUPDATE_FAILED; codes 1 to 5 map to specific keys, and 1 and
            // unknown codes also carry the script's stderr.
            switch (imageResult.ExitCode)
            {
                case 0:
                    err = e == null
                              ? null
                              : new[] { TranslationKey.FIRMWAREUPDATE_FAILED.ToString(), e.Message };
                    break;
                case 1:
                    err = new[] { TranslationKey.FIRMWAREUPDATE_NOBOOT.ToString(), imageResult.Errors };
                    break;
                case 2:
                    err = new[] { TranslationKey.FIRMWAREUPDATE_NOLAST.ToString() };
                    break;
                case 3:
                    err = new[] { TranslationKey.FIRMWAREUPDATE_WRONGDB.ToString() };
                    break;
                case 4:
                    err = new[] { TranslationKey.FIRMWAREUPDATE_NEWVER.ToString() };
                    break;
                case 5:
                    err = new[] { TranslationKey.FIRMWAREUPDATE_WRONG_ISO.ToString() };
                    break;
                default:
                    err = new[] { TranslationKey.FIRMWAREUPDATE_FAILED.ToString(), imageResult.Errors };
                    break;
            }

            if (err != null)
            {
                // The caught exception, null when the script ran, becomes the inner exception next
                // to the key and detail strings.
                throw new FirmwareUpdateException(e, err);
            }
        }
        
        public string GetEth0MAC()
        {
            string mac;
            // Matches the "link/ether <mac> brd ff:ff:ff:ff:ff:ff" line of eth0; returns null when
            // no such line exists.
            if (!GetConfigIp(ExtractEth0MacAddrRegexLazy.Value, out mac))
            {
                return null;
            }

            return mac;
        }
        
        public string GetBonjourPrinter(bool useCache)
        {
            // avahi-browse flags: f no-fail, a all services, k no database lookup, p parsable, r
            // resolve, then either c for the cache only or t to terminate after a fresh browse;
            // both runs are bounded by AvahiTimeout seconds.
            CancellationTokenSource cancellationToken = new CancellationTokenSource(TimeSpan.FromSeconds(_settings.AvahiTimeout));
            ShellResult result;
            if(useCache)
            {
                result = this.Shell.RunCommand(
                    "avahi-browse",
                    cancellationToken.Token,
                    "-fakprc");
            }
            else
            {
                result = this.Shell.RunCommand(
                    "avahi-browse",
                    cancellationToken.Token,
                    "-fakprt");
            }

            // Exit code -1 is counted as a failed browse; the output is returned in both cases.
            if (result.ExitCode != -1)
            {
                return result.Output;
            }
            else
            {
                avahiBrowseErrorCount++;
                // For example, with the counter at 5 a further failure makes it 6, which resets it
                // to 0 and restarts avahi; if that restart exits non-zero, ServiceAction throws
                // and the warm-up browse is skipped.
                if (avahiBrowseErrorCount > 5)
                {
                    avahiBrowseErrorCount = 0;
                    ServiceAction(DebianService.Names.avahi, DebianServiceAction.Restart);

                    // Warm up avahi...
                    cancellationToken = new CancellationTokenSource(TimeSpan.FromSeconds(30));
                    this.Shell.RunCommand(
                        "avahi-browse",
                        cancellationToken.Token,
                        "-t",
                        "_printer._tcp");
                }
            }
            return result.Output;
        }
        
        public IEnumerable<int> ExtractUsbDeviceId(string[] vendors)
        {
            // Only bus 001 lines match, e.g. "Bus 001 Device 004: ID abcd:0123 Some Device" gives
            // vendor "abcd:0123" and number 4, so vendors must hold full vendor:product pairs.
            var result = this.Shell.RunCommand("lsusb");

            var matches = ExtractUsbDeviceIdRegexLazy.Value.Matches(result.Output);

            // Device numbers come back sorted ascending in an array, so the lsusb output is parsed
            // once here.
            return matches.Cast<Match>()
                   .Where(match => vendors.Contains(match.Groups["vendor"].Value))
                   .Select(nmbr => ConvertToInt(nmbr.Groups["nmbr"].Value))
                   .OrderBy(integer => integer)
                   .ToArray();
        }
        
        public IEnumerable<USbInfo> ExtractUsbInfo(IEnumerable<int> UsbDev)
        {
            // Tree lines such as "Port 2: Dev 4, If 0, Class=Printer, Driver=usblp, 480M" yield
            // Port 2, Id 4, Interface 0, Class "Printer", Driver "usblp" and Speed "480M".
            var result = this.Shell.RunCommand("lsusb", "-t");

            var matches = ExtractUsbPortRegexLazy.Value.Matches(result.Output);

            // The filter and projection are deferred: UsbDev is checked only when the result is
            // enumerated, and each enumeration reruns the filter over the same matches.
            return matches.Cast<Match>()
                   .Where(m => UsbDev.Contains(ConvertToInt(m.Groups["dev"].Value)))
                   .Select(r => new USbInfo
                   {
                       Port = ConvertToInt(r.Groups["port"].Value),
                       Id = ConvertToInt(r.Groups["dev"].Value),
                       Interface = ConvertToInt(r.Groups["if"].Value),
                       Class = r.Groups["class"].Value,
                       Driver = r.Groups["driver"].Value,
                       Speed = r.Groups["speed"].Value
            });
        }

        /// <summary>
        /// Text that does not parse as an Int32 becomes 0; "004" becomes 4.
        /// </summary>
        private static int ConvertToInt(string text)
        {
            int parsedInt = 0;
            if (!Int32.TryParse(text, out parsedInt))
            {
                return 0;
            }
            return parsedInt;
        }

        /// <summary>
        /// A stop failure is ignored by ServiceAction, while a failed start throws.
        /// </summary>
        public void RestartStratodeskService()
        {
            this.ServiceAction(DebianService.Names.stratodesk, DebianServiceAction.Stop);
            this.ServiceAction(DebianService.Names.stratodesk, DebianServiceAction.Start);
        }

        public bool Ping(ref string host)
        {
            // The host is passed by reference so any change Shell.Ping makes to it reaches the
            // caller.
            return Shell.Ping(ref host);
        }

        public bool CheckStratodesk(StratoConfig config, NetworkConfig ipconf, SystemStatus status)
        {
            string path = @"/usr/bin/python";

            var firmware = status?.Firmware?.Trim();
            var mac = ipconf?.Desc?.MAC?.Trim();
            var ip = ipconf?.IpV4?.Address?.Trim();

            // Null-conditional access turns missing config, firmware, MAC or IP into an empty
            // value after its flag, e.g. "-a" with no address.
            string[] args =
            {
                @"/usr/bin/stratodesk.py",
                $"-u{config?.Server}",
                $"-a{ip}",
                $"-i{firmware}",
                $"-m{mac}",
                "-t",
                "-q",
                "-o"
            };

            _logHandler.Write(LogRegions.StratodeskServerCheck, new { firmware, mac, ip, server = config?.Server });

            var result = Shell.RunCommand(path, args);

            _logHandler.Write(LogRegions.StratodeskServerCheck, new { result.Errors, result.Output, result.ExitCode });

            // Contains is case-sensitive, so only lowercase "error" counts; null output or stderr
            // counts as no error.
            bool outputcheck = result.Output?.Contains("error") ?? false; // english only, because we dont have the locale here
            bool errorcheck = result.Errors?.Contains("error") ?? false; // english only, because we dont have the locale here

            // if all fails, we are using the exitcode as the result..
            return (result.ExitCode == 0) && !errorcheck && !outputcheck;
        }

        public void AcknowledgeStratodesk(int ack)
        {
            // The Mapping indexer is used directly, and the service command's exit code is not
            // checked.
            Shell.RunCommand(@"service", DebianService.Mapping[DebianService.Names.stratodesk], "ack", $"{ack}");
        }

        public bool ReadPin(int pinNumber)
        {
            // For pin 17 the path is "<GpioBasePath>/gpio17/value".
            var path = Path.Combine(this._settings.GpioBasePath, $"gpio{pinNumber}/value");

            if (FileSystem.FileExists(path))
            {
                var fileContent = FileSystem.ReadAllText(path);
                _logHandler.Write(LogRegions.ReadPin, new { path, fileContent });

                // True only when the trimmed file content is exactly "1", so "1\n" is true and "0"
                // or an empty file is false; a failed read here is not caught.
                return !string.IsNullOrWhiteSpace(fileContent) && "1".Equals(fileContent.Trim());
            }
            else
            {
                try
                {
                    // Fallback when the value file is absent: the GPIO tool is asked for the pin's
                    // value, and any non-zero exit or any stderr text counts as a low reading.
                    var result = Shell.RunCommand(@"/sbin/gpio", @"-p", $"{pinNumber}", @"-e", @"-i", @"-r");
                    if (result.ExitCode != 0 || !string.IsNullOrWhiteSpace(result.Errors))
                    {
                        _logHandler.Write(LogRegions.gpio, $"Error reading gpio pin '{pinNumber}'.");
                        return false;
                    }
                    else
                    { 
                        _logHandler.Write(LogRegions.gpio, $"Success reading gpio pin '{pinNumber}'.");
                        return !string.IsNullOrWhiteSpace(result.Output) && "1".Equals(result.Output.Trim());
                    }
                }
                catch (Exception ex)
                {
                    _logHandler.Write(LogRegions.gpio, ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Passes the cancellation source and timeout, in milliseconds by default 30000, to
        /// RunnCommandAsync; an exception is logged with the command line and replaced by a result
        /// with ExitCode 1 and the message as Errors.
        /// </summary>
        private async Task<ShellResult> TryRunAsync(string path, CancellationTokenSource ct, int timeout = 30000, params string[] args)
        {
            try
            {
                return await this.Shell.RunnCommandAsync(path, ct, timeout, args);
            }
            catch (Exception e)
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.AppendLine($"'{path} {string.Join(" ", args)}' - failed with:");
                stringBuilder.AppendLine(e.Message);
                _logHandler.Write(LogRegions.TryRun, stringBuilder.ToString());

                return new ShellResult { Errors = e.Message, ExitCode = 1 };
            }
        }

        /// <summary>
        /// Synchronous counterpart of TryRunAsync: exceptions become a logged ShellResult with
        /// ExitCode 1 instead of propagating.
        /// </summary>
        private ShellResult TryRun(string path, params string[] args)
        {
            try
            {
                return this.Shell.RunCommand(path, args);
            }
            catch (Exception e)
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.AppendLine($"'{path} {string.Join(" ", args)}' - failed with:");
                stringBuilder.AppendLine(e.Message);
                _logHandler.Write(LogRegions.TryRun, stringBuilder.ToString());

                return new ShellResult { Errors = e.Message, ExitCode = 1 };
            }
        }

        /// <summary>
        /// Returns false when any active TCP connection has that remote address and port; only
        /// outgoing connections are checked, not listeners.
        /// </summary>
        public bool IsPortAvailable(string address, int port)
        {
            var connections = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections();

            foreach (var con in connections)
            {
                if (con.RemoteEndPoint.Address.ToString().Equals(address) &&
                    con.RemoteEndPoint.Port == port)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Each Lazy&lt;Regex&gt; below is static and builds its Regex on first Value access, with
        /// the default thread-safe Lazy mode, so every Host instance shares one instance per
        /// pattern.
        /// </summary>
        private static Lazy<Regex> ExtractUsbPortRegexLazy { get; } = new Lazy<Regex>(
                                                                          () => new Regex(
                                                                              "Port (?<port>[0-9]+): Dev " +
                                                                              "(?<dev>[0-9]+), If (?<if>[0-9]+), Class=(?<class>[0-9,\\w,\\.\\\\,\\/]+), " +
                                                                              "Driver=(?<driver>[0-9,\\w,\\.\\\\,\\/]+), (?<speed>[0-9,\\w,\\.]+)"));

        /// <summary>
        /// The bus number is fixed in the pattern, so devices on other buses never match.
        /// </summary>
        private static Lazy<Regex> ExtractUsbDeviceIdRegexLazy { get; } = new Lazy<Regex>(
                                                                                () => new Regex(
                                                                                    "Bus 001 Device (?<nmbr>[0-9]+): ID" +
                                                                                    " (?<vendor>[a-f,0-9]+:[a-f,0-9]+) (?<vendorReadable>.+)"));

        /// <summary>
        /// Captures the text inside a double-quoted string that has at least one non-whitespace
        /// character: "\"Front Desk\"" gives "Front Desk", while a quoted run of blanks does not
        /// match.
        /// </summary>
        private static Lazy<Regex> ExtractDeviceLabelsRegexLazy { get; } = new Lazy<Regex>(
                                                                               () => new Regex(
                                                                                   "\"(?<name>[^\"]*[^\\s\"][^\"]*)\"",
                                                                                   RegexOptions.Compiled | RegexOptions.ExplicitCapture));

        /// <summary>
        /// DNS-SD service types for printer discovery over avahi.
        /// </summary>
        public static List<string> avahiPrinter = new List<string> { "_printer._tcp", "_pdl-datastream._tcp", "_ipp._tcp", "_ipps._tcp" };

        private static Lazy<Regex> ExtractModelRegexLazy { get; } = new Lazy<Regex>(
                                                                        () => new Regex(
                                                                            "ID_MODEL=(?<data>[^\"/\r\n]+)",
                                                                            RegexOpts));

        private static Lazy<Regex> ExtractManufacturerRegexLazy { get; } = new Lazy<Regex>(
                                                                               () => new Regex(
                                                                                   "ID_VENDOR=(?<data>[^\"/\r\n]+)",
                                                                                   RegexOpts));

        /// <summary>
        /// The address class allows hex digits and colons only, so a scoped address with "%" does
        /// not match.
        /// </summary>
        private static Lazy<Regex> ExtractIpV6AddrRegexLazy { get; } = new Lazy<Regex>(
                                                                           () => new Regex(
                                                                               @"inet6 (?<addr>[a-f0-9\:]+)\/(?<mask>[0-9]+)",
                                                                               RegexOpts));

        /// <summary>
        /// Captures the dotted address and the prefix length after the slash.
        /// </summary>
        private static Lazy<Regex> ExtractIpV4AddrRegexLazy { get; } = new Lazy<Regex>(
                                                                           () => new Regex(
                                                                               @"inet (?<addr>[a-f0-9\.]+)\/(?<mask>[0-9]+)",
                                                                               RegexOpts));

        private static Lazy<Regex> ExtractEth0MacAddrRegexLazy { get; } = new Lazy<Regex>(
                                                                               () => new Regex(
                                                                                   @"link/ether (?<mac>[a-f0-9\:]+) brd " +
                                                                                   @"ff:ff:ff:ff:ff:ff",
                                                                                   RegexOpts));

        /// <summary>
        /// Accepts four dot-separated groups of one to three digits; no range check is done on each
        /// group.
        /// </summary>
        private static Lazy<Regex> ExtractIpV4GatewayRegexLazy { get; } = new Lazy<Regex>(
                                                                              () => new Regex(
                                                                                  @"default via (?<gateway>[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3})",
                                                                                  RegexOpts));

        /// <summary>
        /// Takes the first run of hex digits and colons after "default via".
        /// </summary>
        private static Lazy<Regex> ExtractIpV6GatewayRegexLazy { get; } = new Lazy<Regex>(
                                                                              () => new Regex(
                                                                                  @"default via (?<gateway>[a-f\:0-9]+)",
                                                                                  RegexOpts));
    }
}
