/*
 * Turns the host's raw browse text into DiscoveredPrinter records. A record is kept only when its
 * type matches an entry of Host.avahiPrinter (ignoring case) and its address is IPv4. Kept records
 * are grouped by address, so several service records of one device become one printer. For each
 * group, every value comes from the first record that yields a non-blank result, with fallbacks to
 * the ty and product keys.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.DiscoverPrinter;

namespace DalroTo.BriteLio.Config.Data.Backend.FindPrinter
{
  public class AvahiPrinterFilter
  {
    /// <summary>
    /// Named groups capture the fields after an "=;" marker, split on semicolons. The details group
    /// takes the rest of the line, because .+ does not cross a newline.
    /// </summary>
    private static Lazy<Regex> ExtractAvahiPrinterRegexLazy { get; } =
      new Lazy<Regex>(() =>
        new Regex("=;(?<if>[^\\;]+);(?<ipt>[^\\;]+);(?<name>[^\\;]+);(?<type>[^\\;]+);(?<domain>[^\\;]+);(?<fqdn>[^\\;]+);(?<ip>[^\\;]+);(?<port>[^\\;]+);(?<details>.+)"));

    /// <summary>
    /// Each key regex captures a quoted KEY=value pair up to the next double quote. A missing key
    /// gives an empty group value, which the callers treat as absent.
    /// </summary>
    private static Lazy<Regex> ExtractMdlLazy { get; } =
      new Lazy<Regex>(() =>
        new Regex(".*\"MDL=(?<data>[^\"]+).*"));

    private static Lazy<Regex> ExtractMfgLazy { get; } =
      new Lazy<Regex>(() =>
        new Regex(".*\"MFG=(?<data>[^\"]+).*"));

    private static Lazy<Regex> ExtractCmdLazy { get; } =
      new Lazy<Regex>(() =>
        new Regex(".*\"CMD=(?<data>[^\"]+).*"));

    private static Lazy<Regex> ExtractUsbMdlLazy { get; } =
      new Lazy<Regex>(() =>
        new Regex(".*\"usb_MDL=(?<data>[^\"]+).*"));

    private static Lazy<Regex> ExtractUsbMfgLazy { get; } =
      new Lazy<Regex>(() =>
        new Regex(".*\"usb_MFG=(?<data>[^\"]+).*"));

    /// <summary>
    /// Reads the usb_CMD key, which the cmd extraction tries before CMD.
    /// </summary>
    private static Lazy<Regex> ExtractIeee1284Lazy { get; } =
      new Lazy<Regex>(() =>
        new Regex(".*\"usb_CMD=(?<data>[^\"]+).*"));

    private static Lazy<Regex> ExtractTyLazy { get; } =
      new Lazy<Regex>(() =>
        new Regex(".*\"ty=(?<data>[^\"]+).*"));

    private static Lazy<Regex> ExtractGsProductLazy { get; } =
      new Lazy<Regex>(() =>
        new Regex(".*\"product=(?<data>[^\"]+).*"));

    public static DiscoveredPrinter[] Filter(string avahiResult)
    {
      var sw = new Stopwatch();
      sw.Start();
      var mydicslist = ExtractAvahiPrinterRegexLazy.Value.Matches(avahiResult).Cast<Match>()
        .Where(g => Host.avahiPrinter.Any(t => t.ToString().ToLower().Equals(g.Groups["type"].Value.ToLower())))
        .Where(g => IsIPv4(g.Groups["ip"].Value))
        .GroupBy(g => g.Groups["ip"].Value)
        .Select(group =>
          {
            var name = group.Select(g => g.Groups["name"].Value).FirstOrDefault(n => !string.IsNullOrWhiteSpace(n));
            var ip = group.Select(g => g.Groups["ip"].Value).FirstOrDefault(n => !string.IsNullOrWhiteSpace(n));
            var ty = group.Select(g => g.Groups["details"].Value).Select(v => ExtractTyLazy.Value.Match(v).Groups["data"].Value)
                          .FirstOrDefault(n => !string.IsNullOrWhiteSpace(n));
            var product = group.Select(g => g.Groups["details"].Value).Select(v => ExtractGsProductLazy.Value.Match(v).Groups["data"].Value)
                          .FirstOrDefault(n => !string.IsNullOrWhiteSpace(n))?.Replace("(", "").Replace(")", "");
            // For each record the order is usb_MFG, then MFG, then the first word of ty, then the
            // first word of product. For example, ty="Foo Jet 5" with no MFG keys gives "Foo".
            var manu = group.Select(g => g.Groups["details"].Value).Select(value =>
                {
                  var resultUsb = ExtractUsbMfgLazy.Value.Match(value).Groups["data"].Value;
                  if (!string.IsNullOrWhiteSpace(resultUsb)) { return resultUsb; }
                  var result = ExtractMfgLazy.Value.Match(value).Groups["data"].Value;
                  return !string.IsNullOrWhiteSpace(result) ? result
                    : !string.IsNullOrWhiteSpace(ty?.Split(' ').FirstOrDefault()) ? ty.Split(' ').FirstOrDefault()
                      : product?.Split(' ').FirstOrDefault();
                })
                .FirstOrDefault(v => !string.IsNullOrWhiteSpace(v));
            // Tries usb_MDL, then MDL, then ty or product with the manufacturer text removed. "Foo
            // Jet 5" minus "Foo" leaves " Jet 5", and the leading space is kept. With no
            // manufacturer, none of these fallbacks are tried.
            var mdl = group.Select(g => g.Groups["details"].Value).Select(value =>
                {
                  var resultUsb = ExtractUsbMdlLazy.Value.Match(value).Groups["data"].Value;
                  if (!string.IsNullOrWhiteSpace(resultUsb)) { return resultUsb; }
                  var result = ExtractMdlLazy.Value.Match(value).Groups["data"].Value;
                  if (!string.IsNullOrWhiteSpace(result)) { return result; }
                  if (string.IsNullOrWhiteSpace(manu)) { return null; }
                  if (!string.IsNullOrWhiteSpace(ty?.Replace(manu, ""))) { return ty.Replace(manu, ""); }
                  return product?.Replace(manu, "");
                })
                .FirstOrDefault(v => !string.IsNullOrWhiteSpace(v));
            var cmd = group.Select(g => g.Groups["details"].Value).Where(v => !string.IsNullOrWhiteSpace(v))
                           .Select(value =>
                           {
                             var resultUsb = ExtractIeee1284Lazy.Value.Match(value).Groups["data"].Value;
                             if (!string.IsNullOrWhiteSpace(resultUsb)) { return resultUsb; }
                             var result = ExtractCmdLazy.Value.Match(value).Groups["data"].Value;
                             return !string.IsNullOrWhiteSpace(result) ? result : null;
                           })
                           .FirstOrDefault(v => !string.IsNullOrWhiteSpace(v));
            // Date is the time of parsing, not a time reported by the device.
            return new DiscoveredPrinter
            {
              Name = Replace(name),
              IP = ip,
              Date = DateTime.Now,
              Model = mdl,
              Manufacturer = manu,
              Ieee1284 = createIEEE1284(mdl, manu, cmd)
            };
          }).ToArray();
      sw.Stop();
      return mydicslist;
    }

    // generate IEEE1284 like strings from the data from avahi
    private static string createIEEE1284(string mdl, string mfg, string cmd)
    {
      // All three parts are required, otherwise the result is empty. A cmd that already contains
      // the model or manufacturer is returned unchanged. Otherwise the parts are wrapped as
      // MFG:..;MDL:..;CMD:..;.
      if (!string.IsNullOrWhiteSpace(cmd) && !string.IsNullOrWhiteSpace(mdl) && !string.IsNullOrWhiteSpace(mfg))
      {
        if (cmd.Contains(mdl) || cmd.Contains(mfg))
          return cmd;
        else
          return $"MFG:{mfg};MDL:{mdl};CMD:{cmd};";
      }
      return "";
    }

    // checks if given string could be an ip address (IPV4)
    private static bool IsIPv4(string address)
    {
      try
      {
        // A parse exception counts as not IPv4, and IPv6 addresses fail the address family check.
        return IPAddress.Parse(address.Trim()).AddressFamily == AddressFamily.InterNetwork;
      }
      catch (Exception) { return false; }
    }

    // replaces \000 escaped chars 
    private static string Replace(string txt)
    {
      // A backslash followed by three decimal digits becomes the character with that code, so \032
      // becomes a space.
      return Regex.Replace(txt, @"\\\d\d\d", (a) => Convert.ToChar(int.Parse(a.Value.Substring(1))).ToString());
    }
  }
}
