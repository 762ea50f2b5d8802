/*
 * Reads and writes NTP settings in the system NTP config file and sets the system clock. Every
 * load rescans the file: it takes the first server line and the pool lines, fills in polling
 * intervals from them (defaulting to 6 and 10), and adds the current UTC time. Saving replaces the
 * last line with the server line and rewrites the pool lines with the new polling, commenting them
 * out when a server is set. Both edits happen inside a ToggleSection built with ntp stop and start
 * actions. The time is then passed to the host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BriteLio.Common;
using BriteLio.Common.Extensions;
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Common.Sections;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Time;

namespace BriteLio.Config.Data.Backend.Time;
/// <summary>
/// Holds one parsed line; MinPoll and MaxPoll stay null when the line lacks them.
/// </summary>
internal class ServerPollingData {
    public string? Server { get; set; }
    public int? MinPoll { get; set; }
    public int? MaxPoll { get; set; }
}

public class ExternTimeDataBackend : FileDataBackendBase<TimeConfig>, IExternTimeDataBackend
{
    private const string serverGroup = "server";
    private const string minPollGroup = "minpoll";
    private const string maxPollGroup = "maxpoll";
    private readonly IHost Host;
    /// <summary>
    /// Captures the token after a leading "server", plus minpoll and maxpoll only when they
    /// directly follow it. "server a minpoll 4 maxpoll 8 iburst" gives a, 4 and 8, while "server a
    /// iburst minpoll 4" gives only a.
    /// </summary>
    private static Lazy<Regex> ExtractServer { get; } = new(() => new Regex("(?:^[\\s]*server[\\W]*)(?<server>[^\\s]+)(?:\\s+minpoll\\s+(?<minpoll>\\d+))?(?:\\s+maxpoll\\s+(?<maxpoll>\\d+))?", RegexOptions.Compiled | RegexOptions.ExplicitCapture));
    
    /// <summary>
    /// Has the same shape for pool lines; it feeds the Servers list and the polling fallback.
    /// </summary>
    private static Lazy<Regex> SystemServer { get; } = new(() => new Regex("(?:^[\\s]*pool[\\W]*)(?<server>[^\\s]+)(?:\\s+minpoll\\s+(?<minpoll>\\d+))?(?:\\s+maxpoll\\s+(?<maxpoll>\\d+))?", RegexOptions.Compiled | RegexOptions.ExplicitCapture));

    public ExternTimeDataBackend(ILogService logService, IHost host, ISettings settings)
        : base(logService, host?.FileSystem, settings.SysNtpConfigPath)
    {
        if (host == null) throw new ArgumentNullException(nameof(host));
        this.Host = host;
        this.NtpConfigPath = settings.SysNtpConfigPath;
    }

    public string? NtpConfigPath { get; private set; }

    /// <summary>
    /// Read on every load, so the clock and the NTP config are current rather than cached.
    /// </summary>
    public override TimeConfig LoadData() => GetData()!;

    protected override TimeConfig? GetData()
    {
        // Only the first server line counts. With none, Server is empty and both polls start null.
        ServerPollingData? configServer = this.GetAdditionalServerWithPolling().FirstOrDefault();
        string str = configServer?.Server ?? string.Empty;
        int? minpoll = configServer?.MinPoll;
        int? maxpoll = configServer?.MaxPoll;
        // Both line sources read settings.SysNtpConfigPath, so every line appears twice, and
        // Distinct removes the repeated pool names.
        string[] array1 = this.GetSystemServers().Distinct().ToArray();
        // A missing poll falls back to the first pool line, then to the fixed default. For
        // example, a server minpoll 4 with a pool maxpoll 9 gives 4 and 9, and no values at all
        // give 6 and 10.
        if (!minpoll.HasValue || !maxpoll.HasValue)
        {
            ServerPollingData? systemServer = this.GetSystemServersWithPolling().FirstOrDefault();
            minpoll = new int?(minpoll ?? systemServer?.MinPoll ?? 6);
            maxpoll = new int?(maxpoll ?? systemServer?.MaxPoll ?? 10);
        }
        return new TimeConfig()
        {
            Sys = new TimeSysConfig() { Time = new DateTime?(DateTime.UtcNow) },
            Ntp = new TimeNtpConfig()
            {
                Server = str,
                Servers = array1,
                MinPoll = minpoll,
                MaxPoll = maxpoll
            }
        };
    }

    private IEnumerable<string> GetSystemServers() {
        // Blank lines and lines starting with # are dropped, so pools commented out by
        // UpdatePoolServers no longer show up.
        string[] array1 = (this.GetFileLines() ?? Array.Empty<string>())
            .Concat(this.Host.FileSystem.ReadAllLines(this.NtpConfigPath) ?? Array.Empty<string>())
            .Where((l => !string.IsNullOrWhiteSpace(l)))
            .Where((l => !l.StartsWith("#")))
            .ToArrayOptimized();

        foreach (Group group in array1
                     .Select(line => SystemServer.Value.Match(line).Groups[serverGroup])
                     .Where(match => match.Success))
        {
            yield return group.Value;
        }
    }

    
    private IEnumerable<ServerPollingData> GetSystemServersWithPolling() {
        string[] array1 = (this.GetFileLines() ?? Array.Empty<string>())
            .Concat(this.Host.FileSystem.ReadAllLines(this.NtpConfigPath) ?? Array.Empty<string>())
            .Where((l => !string.IsNullOrWhiteSpace(l)))
            .Where((l => !l.StartsWith("#"))).ToArrayOptimized();
        foreach (string str in array1)
        {
            Match match = SystemServer.Value.Match(str);
                 if (!match.Groups[serverGroup].Success)
                     continue;
            var serverWithPolling = new ServerPollingData
            {
                Server = match.Groups[serverGroup].Value
            };
            // A number that int.TryParse rejects, such as one too large for int, leaves the poll
            // null.
            if (match.Groups[minPollGroup].Success && int.TryParse(match.Groups[minPollGroup].Value, out var parsedMin))
            {
                serverWithPolling.MinPoll = parsedMin;
            }
            if (match.Groups[maxPollGroup].Success && int.TryParse(match.Groups[maxPollGroup].Value, out var parsedMax))
            {
                serverWithPolling.MaxPoll = parsedMax;
            }
            yield return serverWithPolling;
        }
    }

    private IEnumerable<string> GetAdditionalServer()
    {
        string[] array1 = (this.GetFileLines() ?? Array.Empty<string>())
            .Concat(this.Host.FileSystem.ReadAllLines(this.NtpConfigPath) ?? Array.Empty<string>())
            .Where((l => !string.IsNullOrWhiteSpace(l)))
            .Where((l => !l.StartsWith("#")))
            .ToArrayOptimized();
        foreach (Group group in array1
                     .Select(line => ExtractServer.Value.Match(line).Groups[serverGroup])
                     .Where(match => match.Success))
        {
            yield return group.Value;
        }
    }

    private IEnumerable<ServerPollingData> GetAdditionalServerWithPolling() {
        string[] array1 = (this.GetFileLines() ?? Array.Empty<string>())
            .Concat(this.Host.FileSystem.ReadAllLines(this.NtpConfigPath) ?? Array.Empty<string>())
            .Where((l => !string.IsNullOrWhiteSpace(l)))
            .Where((l => !l.StartsWith("#"))).ToArrayOptimized();
        foreach (string str in array1)
        {
            Match match = ExtractServer.Value.Match(str);
            if (!match.Groups[serverGroup].Success)
                continue;
            var serverWithPolling = new ServerPollingData
            {
                Server = match.Groups[serverGroup].Value
            };
            
            if (match.Groups[minPollGroup].Success && int.TryParse(match.Groups[minPollGroup].Value, out var parsedMin))
            {
                serverWithPolling.MinPoll = parsedMin;
            }
            if (match.Groups[maxPollGroup].Success && int.TryParse(match.Groups[maxPollGroup].Value, out var parsedMax))
            {
                serverWithPolling.MaxPoll = parsedMax;
            }
            yield return serverWithPolling;
        }
    }

    protected override void SetData(TimeConfig? data)
    {
        // Server and pool lines are written before the clock is set; a null Ntp or Sys skips its
        // step.
        this.SetServer(data?.Ntp);
        this.SetTime(data?.Sys);
    }

    private void SetTime(TimeSysConfig? data)
    {
        if (data?.Time == null)
            return;
        this.Host.SetTime(data.Time.Value);
    }



    private void SetServer(TimeNtpConfig? data)
{
    if (data == null)
        return;
  
    // ToggleSection is given a stop action and a start action for ntp. The start task is waited on
    // and the stop task is not. All file edits run inside this using scope.
    using (new ToggleSection<DebianServiceName>(DebianServiceName.ntp,
               (name, s) => DebianService.ServiceAction(this.Host.Shell, name, DebianServiceAction.Stop, null),
               (name, s) => DebianService.ServiceAction(this.Host.Shell, name, DebianServiceAction.Start, null).Wait(),
               "", true))
    {
        string pollPart = string.Empty;
        if (data.MinPoll.HasValue)
            pollPart += $" minpoll {data.MinPoll.Value}";
        if (data.MaxPoll.HasValue)
            pollPart += $" maxpoll {data.MaxPoll.Value}";

        string[] array1 = this.GetFileLines() ?? Array.Empty<string>();
        // A blank server writes a placeholder comment instead of a server line.
        string[] array2 = string.IsNullOrWhiteSpace(data.Server)
            ? new[] { "#server undefined" }
            : new[] { $"server {data.Server}{pollPart} iburst" };

        // The last line is always dropped and replaced, whatever it holds, so the managed server
        // line must stay at the end. For example, a last line "server a iburst" with server b and
        // minpoll 6 becomes "server b minpoll 6 iburst"; an empty file becomes just the new line.
        array1 = array1.Length != 0
            ? array1.Take(array1.Length - 1).Concat(array2).ToArray()
            : array2;
        string text = string.Join(Environment.NewLine, array1).TrimEnd();
        this.SetFileText(text);
        
        // A set server comments the pools out; a blank server turns them back on.
        bool disablePools = !string.IsNullOrWhiteSpace(data.Server);
        this.UpdatePoolServers(disablePools, data.MinPoll, data.MaxPoll);
        
    }
}


    private void UpdatePoolServers(bool disablePools, int? minPoll, int? maxPoll)
{ 
    // This reads the file just written, so the new server line fails the pool regex and is kept
    // unchanged. A null or empty read writes nothing.
    var lines = this.Host.FileSystem.ReadAllLines(this.NtpConfigPath);
    if (lines == null || lines.Length == 0)
        return;
    var newLinesList = new List<string>();

    foreach (var line in lines)
    {
        // Remove leading whitespace
        string trimmed = line.TrimStart();
        // Check if the line is commented out
        bool isCommented = trimmed.StartsWith("#");
        // Remove a single leading comment character if present
        string candidate = isCommented ? trimmed.Substring(1).TrimStart() : trimmed;
        // Use the SystemServer regex to see if the candidate is a pool line
        var systemMatch = SystemServer.Value.Match(candidate);
        // Lines that were commented out are tested too, after one leading # is stripped, so an old
        // "#pool" line is reactivated when pools are enabled.
        var serverPart = systemMatch.Groups[serverGroup].Value;

        // Only lines starting with exactly "pool " whose token has no <, >, / or : are rewritten;
        // every other line keeps its original text.
        if (systemMatch.Success && candidate.StartsWith("pool ") &&
            !serverPart.Contains("<") && !serverPart.Contains(">") && !serverPart.Contains("/") && !serverPart.Contains(":"))
        {
            // Old options on a pool line are discarded and only the new polling and iburst remain.
            // With pools enabled and polls 6 and 10, "#pool p minpoll 4" becomes "pool p minpoll 6
            // maxpoll 10 iburst".
            string poll = string.Empty;
            if (minPoll.HasValue)
                poll += $" minpoll {minPoll.Value}";
            if (maxPoll.HasValue)
                poll += $" maxpoll {maxPoll.Value}";

            if (disablePools)
            {
                newLinesList.Add("#pool " + serverPart + poll + " iburst");
            }
            else
            {
                newLinesList.Add("pool " + serverPart + poll + " iburst");
            }
        }
        else
        {
            // If it is not a valid pool line, leave the line unchanged.
            newLinesList.Add(line);
        }
    }
    string text = string.Join(Environment.NewLine, newLinesList);
    this.Host.FileSystem.WriteAllText(this.NtpConfigPath, text);
}
}
