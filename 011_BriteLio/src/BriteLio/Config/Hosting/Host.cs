/*
 * Answers host-level questions and performs system actions by running Linux command-line tools
 * through IShell and parsing their text output with lazily built static regexes. The network
 * queries all inspect interface eth0 via ip. Printer discovery combines the /dev/lp/by-id and
 * /dev/lp/by-path links with udev property dumps and sysfs reads. Firmware updates map the update
 * script's exit code to error keys and throw FirmwareUpdateException. Other members set the clock,
 * reboot, check nginx config, query Bonjour printers via avahi-browse and run the Stratodesk
 * helper script.
 */
namespace BriteLio.Config.Hosting
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using BriteLio.Common.Extensions;
    using BriteLio.Common.Hosting;
    using BriteLio.Common.Logging;
    using BriteLio.Transport.Models.Maintenance;
    using BriteLio.Transport.Models.Network;
    using BriteLio.Transport.Models.Strato;
    using System.Net.NetworkInformation;

    public class Host : IHost
    {
        private readonly ISettings _settings;
        private readonly ILogHandler _logHandler;

        /// <summary>
        /// ExplicitCapture keeps only the named groups that the parsers read, and Compiled speeds
        /// up repeated matching. Only regexes built with these options get them; the two USB
        /// regexes do not.
        /// </summary>
        private const RegexOptions RegexOpts =
            RegexOptions.ExplicitCapture | RegexOptions.Compiled;

        public Host(IShell shell, IFileSystem filesystem, ISettings settings, ILogService logsvc)
        {
            this.FileSystem = filesystem;
            this._settings = settings;
            this.Shell = shell;
            this._logHandler = logsvc.GetHandler<Host>(this);
        }

        public IFileSystem FileSystem { get; }

        public IShell Shell { get; }

        public void ChangeHostname(string newHostname)
        {
            this.Shell.RunCommand("hostname", newHostname);
        }

        public string GetHostname()
        {
            // Trim drops the trailing newline that the command prints.
            return this.Shell.RunCommand("hostname").Output.Trim();
        }

        public ConfigIpV4 GetIpV4Addr()
        {
            string address, netmask;
            if (this.GetConfigIp(ExtractIpV4AddrRegexLazy.Value, out address, out netmask))
            {
                return new ConfigIpV4()
                {
                    Address = address,
                    Netmask = byte.Parse(netmask).ConvertToSubnetMask()
                };
            }

            return new ConfigIpV4();
        }

        /// <summary>
        /// Keeps CIDR notation for the first inet6 entry in the output, for example "fe80::1" and
        /// "64" become "fe80::1/64".
        /// </summary>
        public ConfigIpV6 GetIpV6Addr()
        {
            string address, netmask;
            if (this.GetConfigIp(ExtractIpV6AddrRegexLazy.Value, out address, out netmask))
            {
                return new ConfigIpV6()
                {
                    Address = address + "/" + netmask
                };
            }

            return new ConfigIpV6();
        }

        /// <summary>
        /// Runs ip on every call. If the regex does not match, both named groups report Success as
        /// false, so the out values are null and the method returns false.
        /// </summary>
        private bool GetConfigIp(Regex extractIpAddrRegexLazy, out string address, out string netmask)
        {
            var result = this.Shell.RunCommand("ip", "addr", "show", "dev", "eth0");
            var match = extractIpAddrRegexLazy.Match(result.Output);

            var addrGroup = match.Groups["addr"];
            var maskGroup = match.Groups["mask"];
            if (addrGroup.Success && maskGroup.Success)
            {
                address = addrGroup.Value;
                netmask = maskGroup.Value;
                return true;
            }

            address = null;
            netmask = null;
            return false;
        }
        /// <summary>
        /// Overload for the single-group MAC regex. It runs the same ip command, and mac is null
        /// when no match is found.
        /// </summary>
        private bool GetConfigIp(Regex extractIpAddrRegexLazy, out string mac)
        {
            var result = this.Shell.RunCommand("ip", "addr", "show", "dev", "eth0");
            var match = extractIpAddrRegexLazy.Match(result.Output);

            var macGroup = match.Groups["mac"];
            if (macGroup.Success)
            {
                mac = macGroup.Value;
                return true;
            }

            mac = null;
            return false;
        }

        public string GetIpV4Gateway()
        {
            var result = this.Shell.RunCommand("ip", "-4", "route", "show", "dev", "eth0");
            var ipV4GatewayGroup = ExtractIpV4GatewayRegexLazy.Value.Match(result.Output).Groups["gateway"];
            if (!ipV4GatewayGroup.Success)
            {
                return null;
            }

            return ipV4GatewayGroup.Value;
        }

        public string GetIpV6Gateway()
        {
            // Same as the IPv4 version, but on the -6 routing table and with a hex-and-colon
            // gateway pattern.
            var result = this.Shell.RunCommand("ip", "-6", "route", "show", "dev", "eth0");
            var ipV6GatewayGroup = ExtractIpV6GatewayRegexLazy.Value.Match(result.Output).Groups["gateway"];
            if (!ipV6GatewayGroup.Success)
            {
                return null;
            }

            return ipV6GatewayGroup.Value;
        }

        public string GetEnvironmentHttpProxy()
        {
            // The first non-null variable wins, checking HTTPS before HTTP. An empty value counts
            // as set and stops the search.
            return Environment.GetEnvironmentVariable("https_proxy") // Lowercase is more common
                   ?? Environment.GetEnvironmentVariable("HTTPS_PROXY")
                   ?? Environment.GetEnvironmentVariable("http_proxy")
                   ?? Environment.GetEnvironmentVariable("HTTP_PROXY");
        }

        /// <summary>
        /// Parses lsusb -t interface lines such as "Port 1: Dev 3, If 0, Class=Printer,
        /// Driver=usblp, 480M". Commas inside the character classes are literal, so those classes
        /// also accept commas.
        /// </summary>
        private static Lazy<Regex> ExtractUsbPortRegexLazy { get; } = new Lazy<Regex>(() => new Regex(
            "Port (?<port>[0-9]+): Dev (?<dev>[0-9]+), If (?<if>[0-9]+), Class=(?<class>[0-9,\\w,\\.\\\\,\\/]+), Driver=(?<driver>[0-9,\\w,\\.\\\\,\\/]+), (?<speed>[0-9,\\w,\\.]+)"));

        /// <summary>
        /// Matches only bus 001. The vendor group is the "vendor:product" pair, for example
        /// "04b8:0202", and nmbr is the device number.
        /// </summary>
        private static Lazy<Regex> ExtractUsbDeviceIdRegexLazy { get; } = new Lazy<Regex>(() => new Regex(
            "Bus 001 Device (?<nmbr>[0-9]+): ID (?<vendor>[a-f,0-9]+:[a-f,0-9]+) (?<vendorReadable>.+)"));

        /// <summary>
        /// Captures the ID_MODEL value up to a quote, a slash or the end of the line.
        /// </summary>
        private static Lazy<Regex> ExtractModelRegexLazy { get; }
            = new Lazy<Regex>(() => new Regex("ID_MODEL=(?<data>[^\"/\r\n]+)", RegexOpts));

        private static Lazy<Regex> ExtractManufacturerRegexLazy { get; }
            = new Lazy<Regex>(() => new Regex("ID_VENDOR=(?<data>[^\"/\r\n]+)", RegexOpts));

        private static Lazy<Regex> ExtractIpV6AddrRegexLazy { get; }
            = new Lazy<Regex>(() => new Regex(@"inet6 (?<addr>[a-f0-9\:]+)\/(?<mask>[0-9]+)", RegexOpts));

        private static Lazy<Regex> ExtractIpV4AddrRegexLazy { get; }
            = new Lazy<Regex>(() => new Regex(@"inet (?<addr>[a-f0-9\.]+)\/(?<mask>[0-9]+)", RegexOpts));

        private static Lazy<Regex> ExtractEth0MacAddrRegexLazy { get; }
            = new Lazy<Regex>(() => new Regex(@"link/ether (?<mac>[a-f0-9\:]+) brd ff:ff:ff:ff:ff:ff", RegexOpts));

        private static Lazy<Regex> ExtractIpV4GatewayRegexLazy { get; }
            = new Lazy<Regex>(() => new Regex(
                "default via (?<gateway>[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3})", RegexOpts));

        private static Lazy<Regex> ExtractIpV6GatewayRegexLazy { get; }
            = new Lazy<Regex>(() => new Regex("default via (?<gateway>[a-f\\:0-9]+)", RegexOpts));

        /// <summary>
        /// An empty dump gives a marker string. A dump without ID_VENDOR gives "", because a failed
        /// group's Value is empty. A whitespace-only dump reaches the regex, unlike in
        /// GetModelFromAttributeDump.
        /// </summary>
        public string GetManufacturerFromAttributeDump(string dump)
        {
            if (string.IsNullOrEmpty(dump))
            {
                return "(GetManufacturerFromAttributeDump)default";
            }
            var result = ExtractManufacturerRegexLazy.Value;
            var findResult = result.Match(dump);
            return findResult.Groups["data"].Value;
        }

        public string GetModelFromAttributeDump(string dump)
        {
            if (string.IsNullOrWhiteSpace(dump))
            {
                return "default";
            }
            var result = ExtractModelRegexLazy.Value;
            var findResult = result.Match(dump);
            return findResult.Groups["data"].Value;
        }

        /// <summary>
        /// Returns the udevadm key=value dump, or "" on a non-zero exit so that callers treat the
        /// device as having no properties.
        /// </summary>
        public string GetDevicePropertiesByName(string deviceName)
        {
            var dump = this.Shell.RunCommand("udevadm", "info", "--query=property", "--name", deviceName);
            if (dump.ExitCode != 0)
            {
                return "";
            }
            return dump.Output;
        }

        public string GetDevicePropertiesByPath(string devicePath)
        {
            var dump = this.Shell.RunCommand("udevadm", "info", "--query=property", "--path", devicePath);
            if (dump.ExitCode != 0)
            {
                return "";
            }
            return dump.Output;
        }

        public IEnumerable<string> GetPrinterDevicesOld()
        {
            return this.FileSystem.GetAbsoluteFilePaths("/dev/lp/by-id/");
        }

        /// <summary>
        /// Resolves each by-id link to its real target first. Then, for every by-path link: if udev
        /// reports a serial other than "0" and the link's real path equals some by-id link's real
        /// path, the by-id name is reported instead. A serial-less device that looks like a Beiyang
        /// status port is dropped. Anything else is reported under its by-path name. For example,
        /// by-path/p and by-id/q both resolving to /dev/usb/lp0 yield q.
        /// </summary>
        public IEnumerable<string> GetPrinterDevicesNew()
        {
            var byIdLinks = this.FileSystem.GetAbsoluteFilePaths("/dev/lp/by-id/")
                .Select(devicePath => new {DevicePath = devicePath, RealPath = this.GetRealPath(devicePath)})
                .Where(x => !string.IsNullOrEmpty(x.RealPath))
                .ToArray();

            // Because . does not match a newline, .* stops at the end of the ID_SERIAL_SHORT line.
            var serialRegexp = new Regex("ID_SERIAL_SHORT=(?<data>.*)");

            var result = new List<string>();

            var byPathLinks = this.FileSystem.GetAbsoluteFilePaths("/dev/lp/by-path/");
            foreach (var devicePath in byPathLinks)
            {
                var found = false;
                var dump = this.GetDevicePropertiesByName(devicePath);

                if (!string.IsNullOrEmpty(dump))
                {
                    // usb printer
                    var serial = serialRegexp.Match(dump).Groups["data"].Value;
                    if (!string.IsNullOrWhiteSpace(serial) && serial != "0")
                    {
                        var realPath = this.GetRealPath(devicePath);
                        if (!string.IsNullOrEmpty(realPath))
                        {
                            // If several by-id links share the real path, the first in listing
                            // order is used.
                            var found2 = byIdLinks.FirstOrDefault(x => x.RealPath == realPath);
                            if (found2 != null)
                            {
                                result.Add(found2.DevicePath);
                                found = true;
                            }
                        }
                    }
                    // usb beiyang printer
                    else if (this.looksLikeBeiyangStatusUsbLpDevice(dump))
                    {
                        continue;
                    }
                }

                // Covers devices with no udev dump, no usable serial or no by-id partner.
                if (!found)
                    result.Add(devicePath);
            }

            // Ordinal sorting keeps the order independent of the current culture.
            result.Sort(StringComparer.Ordinal);
            return result;
        }

        /// <summary>
        /// realpath -m resolves even when path components do not exist, and "--" stops a path that
        /// starts with "-" from being read as an option. Returns null for blank input or a failed
        /// command.
        /// </summary>
        public string GetRealPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }
            var result = this.Shell.RunCommand("realpath", "-m", "--", path);
            if (result.ExitCode != 0)
            {
                return null;
            }
            return result.Output?.Trim();
        }

        public void Reboot()
        {
            this.Shell.RunCommand(@"reboot");
        }

        public void FactoryReset()
        {
            this.Shell.RunCommand(this._settings.FactoryResetScriptPath);
        }

        public void SetTime(DateTime dateTime)
        {
            // The date is formatted with invariant culture and given a "+0" suffix so that date
            // reads it as offset zero rather than local time.
            this.Shell.RunCommand(
                "date",
                "--set",
                dateTime.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) + "+0");
            // Saves the new clock through fake-hwclock so that it persists after the system clock
            // has been set.
            this.Shell.RunCommand("/sbin/fake-hwclock", "save");
        }

        /// <summary>
        /// Exit code 0 succeeds only if no exception was caught; errors then stays null and nothing
        /// is thrown. Codes 1 to 6 map to their own keys. Code 1 and any unlisted code also carry
        /// the script's stderr text. Any caught exception becomes the inner exception, whose
        /// message FirmwareUpdateException appends again.
        /// </summary>
        public void UpdateFirmware(string imagePath)
        {
            var result = default(ShellResult);
            Exception exception = null;
            try
            {
                result = this.Shell.RunCommand(this._settings.FirmwareUpdateScriptPath, imagePath);
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            string[] errors;
            switch (result.ExitCode)
            {
                case 0:
                    errors = exception == null ? null : new[] {"ERROR_FIRMWARE_UPDATE_FAILED", exception.Message};
                    break;
                case 1:
                    errors = new[] {"ERROR_FIRMWARE_UPDATE_RC_1", result.Errors};
                    break;
                case 2:
                    errors = new[] {"ERROR_FIRMWARE_UPDATE_RC_2"};
                    break;
                case 3:
                    errors = new[] {"ERROR_FIRMWARE_UPDATE_RC_3"};
                    break;
                case 4:
                    errors = new[] {"ERROR_FIRMWARE_UPDATE_RC_4"};
                    break;
                case 5:
                    errors = new[] {"ERROR_FIRMWARE_UPDATE_RC_5"};
                    break;
                case 6:
                    errors = new[] {"ERROR_FIRMWARE_UPDATE_RC_6"};
                    break;
                default:
                    errors = new[] {"ERROR_FIRMWARE_UPDATE_FAILED", result.Errors};
                    break;
            }

            if (errors != null)
            {
                throw new FirmwareUpdateException(exception, errors);
            }
        }

        /// <summary>
        /// Returns the eth0 MAC from the "link/ether" line, which must be followed by the all-ones
        /// broadcast address, or null if none is found.
        /// </summary>
        public string GetEth0MAC()
        {
            string mac;
            if (!GetConfigIp(ExtractEth0MacAddrRegexLazy.Value, out mac))
            {
                return null;
            }

            return mac;
        }

        /// <summary>
        /// xargs -n1 runs avahi-browse once per service type. grep keeps only lines beginning with
        /// "=", which are resolved entries in avahi-browse's parsable output. The raw text is
        /// returned unparsed.
        /// </summary>
        public string GetBonjourPrinters()
        {
            var r = @"echo  '_printer._tcp _pdl-datastream._tcp _ipp._tcp _ipps._tcp' | xargs -n1  avahi-browse -cprt | grep '^='";
            return this.Shell.RunCommand("bash", "-c", r).Output;
        }

        /// <summary>
        /// Returns the sorted device numbers on bus 001 whose "vendor:product" string exactly
        /// matches an entry in vendors. For example, vendors {"04b8:0202"} and "Bus 001 Device 005:
        /// ID 04b8:0202 ..." gives [5].
        /// </summary>
        public IEnumerable<int> ExtractUsbDeviceId(string[] vendors)
        {
            var lsusbResult = this.Shell.RunCommand("lsusb");
            var ids = ExtractUsbDeviceIdRegexLazy.Value.Matches(lsusbResult.Output);

            var printerIds = from System.Text.RegularExpressions.Match match in ids
                where vendors.Contains(match.Groups["vendor"].Value)
                select match;

            var nmbrs = printerIds.Select(nmbr => ConvertToInt(nmbr.Groups["nmbr"].Value));

            return nmbrs.OrderBy(integer => integer).ToArray();
        }

        /// <summary>
        /// One interface line from lsusb -t. Id holds the Dev number, not the vendor ID.
        /// </summary>
        public class USbInfo
        {
            public int    Id;
            public int    Port;
            public int    Interface;
            public string Class;
            public string Driver;
            public string Speed;
        }

        /// <summary>
        /// The query is deferred, so lsusb output is filtered only when the result is enumerated,
        /// using UsbDev as it is at that moment. A device with several interfaces produces one
        /// entry per interface.
        /// </summary>
        public IEnumerable<USbInfo> ExtractUsbInfo(IEnumerable<int> UsbDev)
        {
            var getUSBTree = this.Shell.RunCommand("lsusb", "-t");
            var matches = ExtractUsbPortRegexLazy.Value.Matches(getUSBTree.Output);

            var usbPorts = from System.Text.RegularExpressions.Match m in matches
                where UsbDev.Contains(ConvertToInt(m.Groups["dev"].Value))
                select m;

            var rval = usbPorts.Select(
                r => new USbInfo()
                {
                    Port = ConvertToInt(r.Groups["port"].Value),
                    Id = ConvertToInt(r.Groups["dev"].Value),
                    Interface = ConvertToInt(r.Groups["if"].Value),
                    Class = r.Groups["class"].Value,
                    Driver = r.Groups["driver"].Value,
                    Speed = r.Groups["speed"].Value
                });

            return rval;
        }

        /// <summary>
        /// Returns 0 both for the text "0" and for unparsable or out-of-range text.
        /// </summary>
        private static int ConvertToInt(string text)
        {
            var result = 0;
            if (!int.TryParse(text, out result))
            {
                return 0;
            }

            return result;
        }

        public void RestartStratodeskService()
        {
        }

        public bool CheckStratodesk(StratoConfig config, NetworkConfig ipConfig, SystemStatus status)
        {
            // Each value may be null. Concatenating null yields bare flags such as "-a".
            var firmware = status?.Firmware?.Trim();
            var mac = ipConfig?.Desc?.MAC?.Trim();
            var ip = ipConfig?.IpV4?.Address?.Trim();

            var stratoArgs = new[]
            {
                "/usr/bin/stratodesk.py",
                "-u" + config?.Server,
                "-a" + ip,
                "-i" + firmware,
                "-m" + mac,
                "-t",
                "-q",
                "-o",
            };
            this._logHandler.Information(
                new {Firmware = firmware, Mac = mac, Ip = ip, ConfigServer = config?.Server});

            var result = this.Shell.RunCommand("/usr/bin/python", stratoArgs);
            this._logHandler.Information(new {Errors = result.Errors, Output = result.Output, result.ExitCode});
            var isOutputError = result.Output?.Contains("error") ?? false;
            // ReSharper disable once IdentifierTypo
            var isErrors = result.Errors?.Contains("error") ?? false;

            // Success needs exit code 0 and no "error" in either stream. The check is
            // case-sensitive, so "Error" does not count.
            return (result.ExitCode == 0) && !isErrors && !isOutputError;
        }

        public void AcknowledgeStratodesk(int ack)
        {
            // Passes the ack number as decimal text to the Stratodesk shell script.
            var input = this.Shell.RunCommand("/bin/bash", "/etc/stratodesk/stratodesk", "ack", $"{ack}");
        }

        public bool NginxConfigCheck()
        {
            // nginx -t validates the configuration without applying it. Both streams are logged
            // only when the check fails.
            var result = this.Shell.RunCommand("nginx", "-t");
            if (result.ExitCode != 0)
                this._logHandler.Debug($"nginx config check failed\n\t{result.Errors}\n\t{result.Output}");
            return result.ExitCode == 0;
        }

        /// <summary>
        /// Returns false only when some active TCP connection has exactly this remote address
        /// string and port. The address must match IPAddress.ToString formatting.
        /// </summary>
        public bool IsPortAvailable(string address, int port)
        {
            var activeTcpConnections = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections();
            foreach (var tcpi in activeTcpConnections)
            {
                if (tcpi.RemoteEndPoint.Address.ToString().Equals(address) && tcpi.RemoteEndPoint.Port == port)
                {
                    return false;
                }
            }

            return true;
        }

        public string GetIeeeFromUsbPrinter(string devpath)
        {
            try
            {
                // Carriage returns are removed because the DEVPATH capture can keep a trailing
                // "\r" from the dump.
                devpath = devpath
                    .Replace("\r",""); 
                return
                    this.FileSystem.ReadAllText(
                        ("/sys/" + devpath + "/device/ieee1284_id"));
            }
            catch (Exception)
            {
                // On any read failure, the attempted path itself is returned.
                // looksLikeBeiyangStatusUsbLpDevice recognizes that case by its "/sys/" prefix.
                return
                    ("/sys/" + devpath + "/device/ieee1284_id");
            }
        }

        /// <summary>
        /// True only when the udev vendor is exactly "BEIYANG" or starts with "SNBC", and the sysfs
        /// IEEE 1284 ID is blank or could not be read. GetPrinterDevicesNew skips such devices
        /// entirely.
        /// </summary>
        private bool looksLikeBeiyangStatusUsbLpDevice(string dump)
        {
            var serialRegexp = new Regex("DEVPATH=(?<data>.*)");
            var devpath =
                serialRegexp.Match(dump).Groups["data"].Value;
            if (devpath != null)
            {
                var manufact = this.GetManufacturerFromAttributeDump(dump);
                var ieeeFromUsb = this.GetIeeeFromUsbPrinter(devpath);
                if (manufact != null)
                {
                    if (manufact == "BEIYANG" || manufact.StartsWith("SNBC"))
                    {
                        if (ieeeFromUsb == null ||
                            ieeeFromUsb.Trim().Length == 0 ||
                            ieeeFromUsb.StartsWith("/sys/"))
                        {
                            // printers not supporting that property might return path if file missing
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
