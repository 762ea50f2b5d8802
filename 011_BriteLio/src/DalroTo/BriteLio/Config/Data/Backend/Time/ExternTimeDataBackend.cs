/*
 * Exposes the system NTP setup and clock as a TimeConfig. Reading collects server names from the
 * ntp config and from the DHCP-provided config, and treats the last line of the ntp config as the
 * one server this code manages. Writing replaces only that last line, with the ntp service stopped
 * during the write, and then sets the system clock. The managed line is either server NAME iburst
 * or the placeholder #server undefined.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DalroTo.BriteLio.Common.Hosting;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Common.Sections;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Config.Hosting.DebianService;
using DalroTo.BriteLio.Transport.Models.Time;
using DalroTo.BriteLio.Common.Extensions;

namespace DalroTo.BriteLio.Config.Data.Backend.Time
{
    public class ExternTimeDataBackend
         : FileDataBackendBase<TimeConfig>, IExternTimeDataBackend
    {
        const string serverGroup = "server";
        readonly IHost Host;

        /// <summary>
        /// The base constructor runs first, so a null host already fails there, reported under the
        /// parameter name fs.
        /// </summary>
        public ExternTimeDataBackend(ILogService logService, IHost host, ISettings settings)
            : base(logService, host?.FileSystem, settings.SysNtpConfigPath)
        {
            if(host == null)
            {
                throw new ArgumentNullException(nameof(host));
            }

            Host = host;
            DhcpPath = settings.SysNtpDhcpConfigPath;
        }
        /// <summary>
        /// Captures the first non-whitespace run after a leading server keyword and any non-word
        /// characters. The line server time1 iburst yields time1, while #server undefined does not
        /// match because # comes before the keyword.
        /// </summary>
        private static Lazy<Regex> ExtractServer { get; } = new Lazy<Regex>(() => new Regex("(^[\\s]*server[\\W]*)(?<server>[^\\s]+)", RegexOptions.ExplicitCapture | RegexOptions.Compiled));
        // The path to the dhcp config.
        public String DhcpPath { get; private set; }

        // Read the ntpd config.
        protected override TimeConfig GetData()
        {
            var serverOverride = GetAdditionalServer();
            // Servers can include the managed server as well, since it also appears in the ntp
            // config; Distinct removes names repeated within or across both files.
            var systemServers = GetSystemServers().Distinct().ToArray();

            var result = new TimeConfig
            {
                Sys = new TimeSysConfig { Time = DateTime.UtcNow },
                Ntp = new TimeNtpConfig { Server = serverOverride, Servers = systemServers },
            };

            return result;
        }

        #region private helper

        IEnumerable<String> GetSystemServers()
        {
            // Lines starting with # are dropped, including the placeholder line written by
            // SetServer.
            var lines =
                (GetFileLines() ?? new String[0])
                .Concat(Host.FileSystem.ReadAllLines(DhcpPath) ?? new String[0])
                .Where(l => !String.IsNullOrWhiteSpace(l))
                .Where(l => !l.StartsWith("#"))
                .ToArrayOptimized();

            var matchGroups = lines
                .Select(line => ExtractServer.Value.Match(line).Groups[serverGroup])
                .Where(match => match.Success);

            foreach (var matchGroup in matchGroups)
            {
                yield return matchGroup.Value;
            }
        }

        private String GetAdditionalServer()
        {
            var result = String.Empty;

            // Only the last line counts, which is where SetServer writes, so the placeholder line
            // gives an empty string.
            var last = GetFileLines()?.LastOrDefault();

            if (last != null)
            {
                var match = ExtractServer.Value.Match(last).Groups[serverGroup];
                result = match.Success ? match.Value : String.Empty;
            }

            return result;
        }

        // Write the ntpd config and time.
        protected override void SetData(TimeConfig data)
        {
            // The server is written before the clock is set; a null section is skipped.
            SetServer(data?.Ntp);
            SetTime(data?.Sys);
        }

        private void SetTime(TimeSysConfig data)
        {
            if (data?.Time == null)
            {
                return;
            }

            Host.SetTime(data.Time.Value);
        }

        private void SetServer(TimeNtpConfig data)
        {
            if (data == null)
            {
                return;
            }

            var server = data.Server?.Trim();
            // Inner whitespace or control characters would split the generated server line, so
            // they are rejected before ntp is stopped.
            if (!String.IsNullOrEmpty(server) && server.Any(c => Char.IsWhiteSpace(c) || Char.IsControl(c)))
            {
                throw new ArgumentException("The time server name must not contain whitespace or control characters.", nameof(data));
            }

            using (new ToggleSection<Names>(
                Names.ntp,
                s => Host.ServiceAction(s, DebianServiceAction.Stop),
                s => Host.ServiceAction(s, DebianServiceAction.Start),
                true))
            {
                var oldArray = GetFileLines() ?? new String[0];

                var newArray = new[]
                {
                    String.IsNullOrEmpty(server)
                        ? "#server undefined"
                        : $"server {server} iburst"
                };

                // The last line is replaced whatever it holds: lines a, b, server old iburst
                // become a, b, server new iburst. An empty file gets the new line alone.
                oldArray = oldArray.Length == 0
                    ? newArray
                    : oldArray.Take(oldArray.Length - 1).Concat(newArray).ToArray();

                var text = String.Join(Environment.NewLine, oldArray).TrimEnd();

                SetFileText(text);
            }
        }

        #endregion
    }
}
