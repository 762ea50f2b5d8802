/*
 * Turns resolved service-discovery output into one DiscoveredPrinter per IPv4 address. Filter
 * matches each semicolon-separated record, drops any whose address does not parse as IPv4, and
 * groups records by address, so several services advertised by one host become a single printer.
 * Within a group it reads the ty and product fields first, because the manufacturer falls back on
 * them. The manufacturer is then needed to derive the model, and model, manufacturer and command
 * set together build the IEEE 1284 string. All regexes are static and built lazily on first use.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Linq;
using BriteLio.Transport.Models.DiscoverPrinter;

namespace BriteLio.Config.Data.Backend.FindPrinter
{
    public class AvahiPrinterFilter
    {
        #region --- Fields ---

        /// <summary>
        /// Needs a literal "=;" and then eight fields that contain no semicolon. The last group,
        /// details, takes the rest of the line, and since '.' does not match a newline, each record
        /// must sit on one line.
        /// </summary>
        private static readonly Lazy<Regex> ExtractAvahiPrinterRegexLazy = new Lazy<Regex>(() => new Regex("=;(?<if>[^\\;]+);(?<ipt>[^\\;]+);(?<name>[^\\;]+);(?<type>[^\\;]+);(?<domain>[^\\;]+);(?<fqdn>[^\\;]+);(?<ip>[^\\;]+);(?<port>[^\\;]+);(?<details>.+)"));
        /// <summary>
        /// The quote directly before MDL keeps "usb_MDL=" from matching here. The greedy leading .*
        /// makes the last "MDL= in the text win, and data stops at the next double quote.
        /// </summary>
        private static readonly Lazy<Regex> ExtractMdlLazy = new Lazy<Regex>(() => new Regex(".*\"MDL=(?<data>[^\"]+).*"));
        private static readonly Lazy<Regex> ExtractMfgLazy = new Lazy<Regex>(() => new Regex(".*\"MFG=(?<data>[^\"]+).*"));
        private static readonly Lazy<Regex> ExtractCmdLazy = new Lazy<Regex>(() => new Regex(".*\"CMD=(?<data>[^\"]+).*"));

        // --- USB entries ---
        private static readonly Lazy<Regex> ExtractUsbMdlLazy = new Lazy<Regex>(() => new Regex(".*\"usb_MDL=(?<data>[^\"]+).*"));
        private static readonly Lazy<Regex> ExtractUsbMfgLazy = new Lazy<Regex>(() => new Regex(".*\"usb_MFG=(?<data>[^\"]+).*"));
        /// <summary>
        /// Despite its name, this reads the usb_CMD entry.
        /// </summary>
        private static readonly Lazy<Regex> ExtractIeee1284Lazy = new Lazy<Regex>(() => new Regex(".*\"usb_CMD=(?<data>[^\"]+).*"));

        // --- GS entries ---
        private static readonly Lazy<Regex> ExtractTyLazy = new Lazy<Regex>(() => new Regex(".*\"ty=(?<data>[^\"]+).*"));
        private static readonly Lazy<Regex> ExtractGsProductLazy = new Lazy<Regex>(() => new Regex(".*\"product=(?<data>[^\"]+).*"));

        #endregion

        public static DiscoveredPrinter[] Filter(string avahiResult)
        {
            var sw = new Stopwatch();
            sw.Start();

            var _printers = ExtractAvahiPrinterRegexLazy.Value.Matches(avahiResult)
                .Where(g => IsIPv4(g.Groups["ip"].Value))
                .GroupBy(g => g.Groups["ip"].Value)
                .Select(group =>
                {
                    // Each field takes the first non-blank value found across the group's records.
                    var _name = group.Select(g => g.Groups["name"].Value).FirstOrDefault(n => !string.IsNullOrWhiteSpace(n));
                    var _ip = group.Select(g => g.Groups["ip"].Value).FirstOrDefault(n => !string.IsNullOrWhiteSpace(n));
                    var _ty = group.Select(g => g.Groups["details"].Value)
                            .Select(v => ExtractTyLazy.Value.Match(v).Groups["data"].Value)
                            .FirstOrDefault(n => !string.IsNullOrWhiteSpace(n));

                    // Parentheses are stripped, so "(Acme P1)" becomes "Acme P1".
                    var _product = group.Select(g => g.Groups["details"].Value)
                            .Select(v => ExtractGsProductLazy.Value.Match(v).Groups["data"].Value)
                            .FirstOrDefault(n => !string.IsNullOrWhiteSpace(n))?
                            .Replace("(", "").Replace(")", "");

                    // For each record, takes usb_MFG, then MFG, then the first word of ty, then
                    // the first word of product. The ty and product fallbacks ignore the record
                    // and use the group-wide values from above.
                    var _manu = group.Select(g => g.Groups["details"].Value)
                            .Select(value =>
                            {
                                var by_usbmfg = ExtractUsbMfgLazy.Value.Match(value).Groups["data"].Value;
                                if (!string.IsNullOrWhiteSpace(by_usbmfg))
                                    return by_usbmfg;

                                var mfg = ExtractMfgLazy.Value.Match(value).Groups["data"].Value;
                                if (!string.IsNullOrWhiteSpace(mfg))
                                    return mfg;

                                var by_ty = _ty?.Split(' ').FirstOrDefault();
                                if (!string.IsNullOrWhiteSpace(by_ty))
                                    return _ty.Split(' ').FirstOrDefault();

                                var by_product = _product?.Split(' ').FirstOrDefault();
                                return by_product;
                            })
                            .FirstOrDefault(v => !string.IsNullOrWhiteSpace(v));

                    // --- Printer ---
                    var _mdl = group.Select(g => g.Groups["details"].Value)
                            .Select(value =>
                            {
                                // Prefer USB model
                                var by_usbmdl = ExtractUsbMdlLazy.Value.Match(value).Groups["data"].Value;
                                if (!string.IsNullOrWhiteSpace(by_usbmdl))
                                    return by_usbmdl;

                                var mdl = ExtractMdlLazy.Value.Match(value).Groups["data"].Value;
                                if (!string.IsNullOrWhiteSpace(mdl))
                                    return mdl;

                                // Without a manufacturer, nothing can be stripped from ty or
                                // product, so this record gives no model.
                                if (string.IsNullOrWhiteSpace(_manu))
                                    return null;

                                // Example: ty "Acme LaserJet 100" with manufacturer "Acme" gives "
                                // LaserJet 100", and the leading space is kept.
                                var by_ty = _ty?.Replace(_manu, "");
                                if (!string.IsNullOrWhiteSpace(by_ty))
                                    return _ty.Replace(_manu, "");

                                var by_product = _product?.Replace(_manu, "");
                                return by_product;
                            })
                            .FirstOrDefault(v => !string.IsNullOrWhiteSpace(v));

                    // --- Command set ---
                    var _cmd = group.Select(g => g.Groups["details"].Value)
                            .Where(value => !string.IsNullOrWhiteSpace(value))
                            .Select(value =>
                            {
                                var by_ieee = ExtractIeee1284Lazy.Value.Match(value).Groups["data"].Value;
                                if (!string.IsNullOrWhiteSpace(by_ieee))
                                    return by_ieee;

                                return ExtractCmdLazy.Value.Match(value).Groups["data"].Value;
                            })
                            .FirstOrDefault(v => !string.IsNullOrWhiteSpace(v));

                    // Date is the local time of this parse. The name is passed through Replace to
                    // turn escaped characters back into text.
                    return new DiscoveredPrinter
                    {
                        Name = Replace(_name),
                        IP = _ip,
                        Date = DateTime.Now,
                        Model = _mdl,
                        Manufacturer = _manu,
                        Ieee1284 = createIEEE1284(_mdl, _manu, _cmd)
                    };
                })
                .ToArray();

            sw.Stop();

            return _printers;
        }

        /// <summary>
        /// Gives "" unless command, model and manufacturer are all non-blank. If the command
        /// already contains the model or manufacturer text, it is returned unchanged. Otherwise it
        /// is wrapped, e.g. "MFG:Acme;MDL:P1;CMD:PCL;".
        /// </summary>
        private static string createIEEE1284(string mdl, string mfg, string cmd)
        {
            if (!String.IsNullOrWhiteSpace(cmd) &&
                !String.IsNullOrWhiteSpace(mdl) &&
                !String.IsNullOrWhiteSpace(mfg)
                )
            {
                return (cmd.Contains(mdl) || cmd.Contains(mfg))
                    ? cmd
                    : "MFG:" + mfg + ";MDL:" + mdl + ";CMD:" + cmd + ";";
            }

            return "";
        }

        /// <summary>
        /// Any parse failure, including a null address, is caught and reported as false, as are
        /// IPv6 addresses.
        /// </summary>
        private static bool IsIPv4(string address)
        {
            try
            {
                return IPAddress.Parse(address.Trim()).AddressFamily == AddressFamily.InterNetwork;
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// Each backslash followed by three decimal digits becomes the character with that code,
        /// e.g. "\032" becomes char 32, a space. The digits are read as decimal, not octal.
        /// </summary>
        private static string Replace(string txt)
        {
            return Regex.Replace(txt, @"\\\d\d\d", m => Convert.ToChar(int.Parse(m.Value.Substring(1))).ToString());
        }
    }
}
