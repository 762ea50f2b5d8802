/*
 * Finds network printers in the Bonjour browse output that the host returns, and turns each
 * resolved service line into a DiscoveredPrinter. GetData reads the shared cache and runs the host
 * query. It parses lines with the field regex and the TXT-key regexes, keeps IPv4 entries and
 * collapses duplicates per IP. It then copies cached dates onto known printers, adds new ones and
 * writes the cache back. GetDataNoCache instead hands the raw output to AvahiPrinterFilter and
 * passes that result to the cache. The cache reference and the broadcast timestamp are static, so
 * all instances share them, and each constructed instance overwrites the cache reference.
 */
using BriteLio.Common.Extensions;
using BriteLio.Common.Logging;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.DiscoverPrinter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace BriteLio.Config.Data.Backend.FindPrinter
{
    public class DiscoverExternalPrinter :
DataBackendBase<DiscoverConfig>,
IFindExternalPrinter
    {
        /// <summary>
        /// Shared across instances. GetData resets it to now once AvahicacheMaximumUsetime minutes
        /// have passed since it was last set, and MakePrintercacheBeOutdated sets it to the current
        /// time.
        /// </summary>
        private static DateTime _lastBroadcastTime = DateTime.UtcNow;
        /// <summary>
        /// Static, so the cache passed to the most recently constructed instance is the one every
        /// instance reads and updates.
        /// </summary>
        private static IPrinterCache _cache;
        private readonly IHost _host;
        private readonly ILogHandler _log;

        private readonly ISettings _settings;

        private static Lazy<Regex> ExtractAvahiPrinterRegexLazy { get; } =
new Lazy<Regex>(() =>
{
    // Matches one resolved line in semicolon-separated form: the literal "=;" followed by eight
    // fields that each stop at the next semicolon, with details taking the rest of the line, which
    // holds the quoted TXT records. Text without "=;" and that many fields yields no match and is
    // dropped.
    return new Regex(@"=;(?<if>[^\;]+);(?<ipt>[^\;]+);(?<name>[^\;]+);(?<type>[^\;]+);(?<domain>[^\;]+);(?<fqdn>[^\;]+);(?<ip>[^\;]+);(?<port>[^\;]+);(?<details>.+)", RegexOptions.ExplicitCapture | RegexOptions.Compiled);
});

        private static Lazy<Regex> ExtractMdlLazy { get; } =
new Lazy<Regex>(() =>
{
    // Each TXT regex captures the value of one quoted key=value record up to its closing quote, so
    // details containing "MDL=M1" give data M1. A missing key leaves Groups["data"].Value empty,
    // and the fallback chains below rely on that. The leading quote keeps MDL= from matching
    // inside "usb_MDL=".
    return new Regex(@".*""MDL=(?<data>[^""]+).*", RegexOptions.ExplicitCapture | RegexOptions.Compiled);
});

        private static Lazy<Regex> ExtractMfgLazy { get; } =
new Lazy<Regex>(() =>
{
    return new Regex(@".*""MFG=(?<data>[^""]+).*", RegexOptions.ExplicitCapture | RegexOptions.Compiled);
});

        private static Lazy<Regex> ExtractCmdLazy { get; } =
new Lazy<Regex>(() =>
{
    return new Regex(@".*""CMD=(?<data>[^""]+).*", RegexOptions.ExplicitCapture | RegexOptions.Compiled);
});

        private static Lazy<Regex> ExtractUsbMdlLazy { get; } =
new Lazy<Regex>(() =>
{
    return new Regex(@".*""usb_MDL=(?<data>[^""]+).*", RegexOptions.ExplicitCapture | RegexOptions.Compiled);
});

        private static Lazy<Regex> ExtractUsbMfgLazy { get; } =
new Lazy<Regex>(() =>
{
    return new Regex(@".*""usb_MFG=(?<data>[^""]+).*", RegexOptions.ExplicitCapture | RegexOptions.Compiled);
});

        private static Lazy<Regex> ExtractIeee1284Lazy { get; } =
new Lazy<Regex>(() =>
{
    return new Regex(@".*""usb_CMD=(?<data>[^""]+).*", RegexOptions.ExplicitCapture | RegexOptions.Compiled);
});

        private static Lazy<Regex> ExtractTyLazy { get; } =
new Lazy<Regex>(() =>
{
    return new Regex(@".*""ty=(?<data>[^""]+).*", RegexOptions.ExplicitCapture | RegexOptions.Compiled);
});

        private static Lazy<Regex> ExtractGsProductLazy { get; } =
new Lazy<Regex>(() =>
{
    return new Regex(@".*""product=(?<data>[^""]+).*", RegexOptions.ExplicitCapture | RegexOptions.Compiled);
});

        public DiscoverExternalPrinter(IHost host, IPrinterCache cache, ILogService log, ISettings settings)
        {
            _host = host;
            _cache = cache;
            _settings = settings;
            _log = log.GetHandler<DiscoverExternalPrinter>(this);
        }

        protected override DiscoverConfig GetData()

        {
            var cachedPrinters = _cache.Get();

            // True while fewer than AvahicacheMaximumUsetime minutes have passed since
            // _lastBroadcastTime; when false, the timestamp restarts at now.
            var useCache = DateTime.UtcNow < _lastBroadcastTime.AddMinutes(_settings.AvahicacheMaximumUsetime);
            _log.Debug($"Number of cachedPrinters: {cachedPrinters.Count};");
            if (!useCache)
            {
                _lastBroadcastTime = DateTime.UtcNow;
                _log.Debug($"The _lastBroadcastTime was updated to: {_lastBroadcastTime}");
            }

            var avahiOutput = _host.GetBonjourPrinters();
            var printers = FilteredAvahiOutput(avahiOutput);

            _log.Information($"Found so many printers from Avahi-browse: " + printers.Count().ToString());
            // Mutates cachedPrinters in place: new IPs are appended, and known IPs lend their
            // stored Date to the fresh entries, so the Update call writes back the merged list.
            printers = AddDateToPrinter(printers, ref cachedPrinters);
            _cache.Update(cachedPrinters);

            return new DiscoverConfig() { Printers = printers.ToList() };
        }

        private DiscoveredPrinter[] FilteredAvahiOutput(string avahiResult)
        {
            // Null or empty host output yields no printers, and GetData then writes the unchanged
            // cache back.
            if (string.IsNullOrEmpty(avahiResult))
            {
                return Array.Empty<DiscoveredPrinter>();
            }

            var regex = ExtractAvahiPrinterRegexLazy.Value;
            var mdlRegex = ExtractMdlLazy.Value;
            var usbMdlRegex = ExtractUsbMdlLazy.Value;
            var mfgRegex = ExtractMfgLazy.Value;
            var usbMfgRegex = ExtractUsbMfgLazy.Value;
            var cmdRegex = ExtractCmdLazy.Value;
            var usbCmdRegex = ExtractIeee1284Lazy.Value;
            var tyRegex = ExtractTyLazy.Value;
            var productRegex = ExtractGsProductLazy.Value;

            // Matches every resolved line and keeps those whose ip field parses as IPv4. It builds
            // one DiscoveredPrinter per line from its details field, then keeps one entry per IP.
            var result = regex.Matches(avahiResult).Cast<Match>()
                .ToArrayOptimized()
                .Where(g => IsIPv4(g.Groups["ip"].Value))
                .ToArrayOptimized()
                .Select(a =>
                {
                    var modelAB = mdlRegex.Match(a.Groups["details"].Value).Groups["data"].Value;
                    var modelUSB = usbMdlRegex.Match(a.Groups["details"].Value).Groups["data"].Value;

                    var manufacturerAB = mfgRegex.Match(a.Groups["details"].Value).Groups["data"].Value;
                    var manufacturerUSB = usbMfgRegex.Match(a.Groups["details"].Value).Groups["data"].Value;

                    var abCMD = cmdRegex.Match(a.Groups["details"].Value).Groups["data"].Value;
                    var usbCMD = usbCmdRegex.Match(a.Groups["details"].Value).Groups["data"].Value;

                    var ty = tyRegex.Match(a.Groups["details"].Value).Groups["data"].Value;
                    // Parentheses are stripped so a product like "(Maker M1)" becomes "Maker M1"
                    // before it is split or used as a model.
                    var product = productRegex.Match(a.Groups["details"].Value).Groups["data"].Value.Replace("(", "").Replace(")", "");

                    // Manufacturer precedence: usb_MFG, then MFG, then the first word of ty, then
                    // the first word of product. With only ty "Maker M1" present this yields
                    // "Maker". An empty ty splits into a single empty string, so the chain falls
                    // through to product.
                    var man = !string.IsNullOrWhiteSpace(manufacturerUSB)
                        ? manufacturerUSB
                        : !string.IsNullOrWhiteSpace(manufacturerAB)
                           ? manufacturerAB
                           : !string.IsNullOrWhiteSpace(ty.Split(' ').FirstOrDefault())
                             ? ty.Split(' ').FirstOrDefault()
                             : product.Split(' ').FirstOrDefault();

                    var model = !string.IsNullOrWhiteSpace(modelUSB)
                        ? modelUSB
                        : !string.IsNullOrWhiteSpace(modelAB)
                          ? modelAB
                          : "";

                    // Without usb_MDL or MDL, the model comes from ty, else from product. The
                    // manufacturer and both parentheses are then handed to the list Replace
                    // extension with an empty replacement string.
                    if (string.IsNullOrWhiteSpace(model))
                    {
                        model = !string.IsNullOrWhiteSpace(ty) ? ty : !string.IsNullOrWhiteSpace(product) ? product : "";
                        if (!string.IsNullOrWhiteSpace(man) && !string.IsNullOrWhiteSpace(model))
                        {
                            model = model.Replace(new List<string> { man, "(", ")" }, "");
                        }
                    }

                    // usb_CMD wins over CMD; with neither, the command is empty and CreateIEEE1284
                    // returns "".
                    var command = !string.IsNullOrWhiteSpace(usbCMD)
                        ? usbCMD
                        : !string.IsNullOrWhiteSpace(abCMD)
                          ? abCMD
                          : "";

                    // Date starts as the local scan time; AddDateToPrinter replaces it with the
                    // cached date for IPs seen before.
                    return new DiscoveredPrinter()
                    {
                        Name = Replace(a.Groups["name"].Value),
                        IP = a.Groups["ip"].Value.ToString(),
                        Date = DateTime.Now,

                        Model = model,
                        Manufacturer = man,
                        Ieee1284 = CreateIEEE1284(model, man, command)
                    };
                })
               .ToArrayOptimized()
               .GroupBy(p => p.IP)
               .Select(group =>
               {
                   {
                       // Several lines can share an IP. The first field that any entry fills
                       // decides the sort: IEEE 1284 string, then manufacturer, then model.
                       // Descending string order puts a non-empty value ahead of empty ones, so
                       // the chosen entry has that field set; when none is set, the first entry
                       // wins.
                       var ieee1284Defined = group.Any(p => !string.IsNullOrWhiteSpace(p.Ieee1284));
                       var manufacturerDefined = group.Any(p => !string.IsNullOrWhiteSpace(p.Manufacturer));
                       var modelDefined = group.Any(p => !string.IsNullOrWhiteSpace(p.Model));

                       if (ieee1284Defined)
                       {
                           return group.OrderByDescending(p => p.Ieee1284).FirstOrDefault();
                       }
                       if (manufacturerDefined)
                       {
                           return group.OrderByDescending(p => p.Manufacturer).FirstOrDefault();
                       }
                       if (modelDefined)
                       {
                           return group.OrderByDescending(p => p.Model).FirstOrDefault();
                       }
                   }
                   return group.FirstOrDefault();
               })

               .ToArray();
            return result;
        }

        /// <summary>
        /// Needs all three parts, otherwise returns "". A command that already contains the model
        /// or manufacturer is returned unchanged. Otherwise a device ID is built, e.g. command
        /// "PCL", model "M1" and manufacturer "Maker" give "MFG:Maker;MDL:M1;CMD:PCL;".
        /// </summary>
        private string CreateIEEE1284(string model, string manufacturer, string command)
        {
            if (!string.IsNullOrWhiteSpace(command) && !string.IsNullOrWhiteSpace(model) && !string.IsNullOrWhiteSpace(manufacturer))
            {
                if (command.Contains(model) || command.Contains(manufacturer))
                {
                    return command;
                }

                return $"MFG:{manufacturer};MDL:{model};CMD:{command};";
            }
            return "";
        }

        /// <summary>
        /// Matches by IP only. Cached entries missing from this scan stay in the list, and a found
        /// entry's Date overwrites the fresh one, so Date keeps the time the IP was first cached.
        /// </summary>
        private static DiscoveredPrinter[] AddDateToPrinter(DiscoveredPrinter[] printers, ref List<DiscoveredPrinter> cached)
        {
            foreach (var printer in printers)
            {
                var foundPrinter = cached.FirstOrDefault(p => p.IP.Equals(printer.IP));

                if (foundPrinter == null)
                {
                    cached.Add(printer);
                }
                else
                {
                    printer.Date = foundPrinter.Date;
                }
            }

            return printers;
        }

        protected override void SetData(DiscoverConfig data)
        {
        }

        /// <summary>
        /// Used on the name field: turns backslash escapes of three decimal digits into characters,
        /// so "Name\032Two" parses 032 as 32 and becomes "Name Two".
        /// </summary>
        private string Replace(string txt)
        {
            return Regex.Replace(txt, @"\\\d\d\d",
                m => Convert.ToChar(int.Parse(m.Value[1..])).ToString());
        }

        private bool IsIPv4(string address)
        {
            // The address is trimmed first. Any parse exception counts as not IPv4, and IPv6
            // addresses fail the address family check.
            try
            {
                var ip = IPAddress.Parse(address.Trim());
                return ip.AddressFamily == AddressFamily.InterNetwork;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sets the shared timestamp to the current time; GetData compares this timestamp against
        /// AvahicacheMaximumUsetime.
        /// </summary>
        public void MakePrintercacheBeOutdated()
        {
            _lastBroadcastTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Empty output clears the cache. Otherwise AvahiPrinterFilter's result is passed to Update
        /// without the date merge that GetData applies.
        /// </summary>
        public DiscoverConfig GetDataNoCache()
        {
            var avahiResult = _host.GetBonjourPrinters();
            if (string.IsNullOrEmpty(avahiResult))
            {
                _cache.Clean();
                return new DiscoverConfig();
            }

            var printer = AvahiPrinterFilter.Filter(avahiResult).ToList();
            _log.Debug($"got extern printers {printer.Count}");
            _cache.Update(printer);
            return new DiscoverConfig() { Printers = printer };
        }

    }
}
