/*
 * Maps resolv.conf text to a ResolveConfig and back. A regex finds the lines, and a property table
 * binds each named group to a config field. Both Load and Save build a fresh RxTextEditor over the
 * given config. Load fills that same instance and returns it.
 */
using System.Text.RegularExpressions;
using BriteLio.Transport.Models.Resolve;

namespace BriteLio.Config.File.Editor
{
    /// <summary>
    /// Reads and rewrites resolv.conf: the search suffix and the first two nameservers. Lines the
    /// text lacks are appended as "search x" or "nameserver x".
    /// </summary>
    public class DebianResolveEditor : IDebianResolveEditor
    {
        /// <summary>
        /// With n, only named groups capture; with m, ^ matches at each line start. Consecutive
        /// nameserver lines after the second are part of the match but are not captured.
        /// </summary>
        private static readonly Regex Rx = new Regex(
            @"(?nm)^[ \t]*search[ \t]+(?<Suffix>\S+)|^[ \t]*nameserver[ \t]+(?<Server1>\S+)([ \t]*\r?\n[ \t]*nameserver[ \t]+(?<Server2>\S+))?([ \t]*\r?\n[ \t]*nameserver[ \t]+\S+)*",
            RegexOptions.Compiled);

        /// <summary>
        /// The setters create IpV4Resolve on demand, so loading into a config that has none still
        /// works. Only IPv4 servers are mapped.
        /// </summary>
        private static readonly ObjStore<ResolveConfig>.Definition Props = new ObjStore<ResolveConfig>.Definition
        {
            { "Suffix", c => c.Suffix, (c, v) => c.Suffix = v },
            { "Server1", c => c.IpV4Resolve?.Server1, (c, v) => (c.IpV4Resolve ??= new ConfigIpResolve()).Server1 = v },
            { "Server2", c => c.IpV4Resolve?.Server2, (c, v) => (c.IpV4Resolve ??= new ConfigIpResolve()).Server2 = v },
        };

        public ResolveConfig Load(string text, ResolveConfig data)
        {
            Open(data).Load(text);
            return data;
        }

        public string Save(string text, ResolveConfig data) => Open(data).Save(text);

        private static RxTextEditor Open(ResolveConfig data) => new RxTextEditor(Props.MakeStore(data), Rx, AppendMissing);

        private static void AppendMissing(ref string text, string name, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
                text = $"{text.TrimEnd()}\n{(name == "Suffix" ? "search" : "nameserver")} {value}\n";
        }
    }
}
