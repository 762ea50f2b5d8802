/*
 * Reads the board revision from /proc/cpuinfo through the shell and casts it to RaspberryRevision.
 * A nonzero exit, a missing Revision line or an unparsable value all return Unknown; the last two
 * log details at debug level.
 */
using System;
using System.Linq;
using Flurl.Util;
using BriteLio.Common;
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;

namespace BriteLio.Config.Hosting
{
  public class RaspberryPiInfo : IRaspberryPiInfo
  {
    private readonly IShell _shell;
    private readonly ILogHandler _log;

    public RaspberryPiInfo(IShell shell, ILogService logService)
    {
      _shell = shell;
      _log = logService.GetHandler<RaspberryPiInfo>(this);
    }

    public RaspberryRevision GetPiRevision()
    {
      var cpuinfoResult = _shell.RunCommand("cat", "/proc/cpuinfo");

      if (cpuinfoResult.ExitCode != 0)
      {
        return RaspberryRevision.Unknown;
      }

      var values = cpuinfoResult.Output.Split("\n");
      // FirstOrDefault gives null when no line matches, which the check below catches.
      var value = values.FirstOrDefault(line => line.Contains("Revision"));

      if (string.IsNullOrWhiteSpace(value))
      {
        _log.Debug("No revision found.");
        _log.Debug(cpuinfoResult.Output);
        return RaspberryRevision.Unknown;
      }

      try
      {
        // Example: "Revision : 000e" splits at ':' into " 000e", which is trimmed and parsed as
        // hex to 14; a line without a colon throws here and lands in the catch.
        return (RaspberryRevision) Convert.ToInt32(value.Split(":").ToArray()[1].Trim(), 16);
      }
      catch (Exception e)
      {
        _log.Debug("unable to find revision in :");
        _log.Debug(value);
        _log.Debug(e.Message);
      }

      return RaspberryRevision.Unknown;
    }
  }
}
