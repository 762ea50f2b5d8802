using System;
using System.Collections.Generic;
using System.IO;
using BriteLio.Common;
using BriteLio.Common.Hosting;

namespace BriteLio.Config.Hosting
{
  /// <summary>
  /// Maps a /dev/usb/lp* node to a label for the physical socket. Only revisions listed in PortMap
  /// are supported, and all others yield null.
  /// </summary>
  public class UsbPhysicalPortLocator : IUsbPhysicalPortLocator
  {
    private const string TopLeft = "top left USB port";
    private const string BottomLeft = "bottom left USB port";
    private const string TopRight = "top right USB port";
    private const string BottomRight = "bottom right USB port";

    /// <summary>
    /// Keys are sysfs bus-port names. The 3B+ layouts have keys one level deeper ("1-1.1.x").
    /// </summary>
    private static readonly Dictionary<RaspberryRevision, Dictionary<string, string>> PortMap =
      new Dictionary<RaspberryRevision, Dictionary<string, string>>
      {
        // Pi 2B (v1.1) UK/China, Pi 2B v1.2, and Pi 3B UK/China all share the same layout
        { RaspberryRevision.Pi2Bv11Uk,    Pi2Or3BLayout() },
        { RaspberryRevision.Pi2Bv11China, Pi2Or3BLayout() },
        { RaspberryRevision.Pi2Bv12,      Pi2Or3BLayout() },
        { RaspberryRevision.Pi3BUk,       Pi2Or3BLayout() },
        { RaspberryRevision.Pi3BChina,    Pi2Or3BLayout() },
        // Pi 3B+ and 3B+ 1.4 share the same layout
        { RaspberryRevision.Pi3BPlus,     Pi3BPlusLayout() },
        { RaspberryRevision.Pi3BPlus1_4,  Pi3BPlusLayout() },
      };

    private static Dictionary<string, string> Pi2Or3BLayout() => new Dictionary<string, string>
    {
      { "1-1.2", TopLeft },
      { "1-1.3", BottomLeft },
      { "1-1.4", TopRight },
      { "1-1.5", BottomRight },
    };

    private static Dictionary<string, string> Pi3BPlusLayout() => new Dictionary<string, string>
    {
      { "1-1.1.2", TopLeft },
      { "1-1.1.3", BottomLeft },
      { "1-1.3",   TopRight },
      { "1-1.2",   BottomRight },
    };

    private readonly IRaspberryPiInfo _piInfo;
    private readonly IShell _shell;

    public UsbPhysicalPortLocator(IRaspberryPiInfo piInfo, IShell shell)
    {
      _piInfo = piInfo;
      _shell = shell;
    }

    public string GetPortLabel(string lpDevicePath)
    {
      if (string.IsNullOrWhiteSpace(lpDevicePath))
      {
        return null;
      }

      // Runs cat on /proc/cpuinfo on every call.
      if (!PortMap.TryGetValue(_piInfo.GetPiRevision(), out var layout))
      {
        return null;
      }

      var busPort = ResolveBusPort(lpDevicePath);
      if (string.IsNullOrEmpty(busPort))
      {
        return null;
      }

      // A device behind an extra hub, e.g. "1-1.2.1", finds no label and gets null.
      return layout.TryGetValue(busPort, out var label) ? label : null;
    }

    /// <summary>
    /// Walks from the /dev/usb/lp* path up to the containing USB device at the bus port
    /// level (e.g. "1-1.2") via the kernel's sysfs device symlink.
    /// </summary>
    private string ResolveBusPort(string lpDevicePath)
    {
      // -m accepts a path that does not exist, and "--" keeps a path starting with '-' from being
      // read as an option.
      var realPath = _shell.RunCommand("realpath", "-m", "--", lpDevicePath);
      if (realPath.ExitCode != 0 || string.IsNullOrWhiteSpace(realPath.Output))
      {
        return null;
      }

      // Resolves ~"/dev/usb/lp0" / "/dev/usb/lp20" etc.
      var kname = Path.GetFileName(realPath.Output.Trim());
      if (string.IsNullOrEmpty(kname))
      {
        return null;
      }

      // The interface node's parent directory is the USB device root; readlink resolves
      // the kernel's "..:port.IF" relative symlink and gives us the bus port name.
      var sysfsDeviceLink = $"/sys/class/usbmisc/{kname}/device/..";
      // Example: ".../1-1.2/1-1.2:1.0/usbmisc/lp0" resolves its device parent to ".../1-1.2",
      // whose name "1-1.2" is returned.
      var busPath = _shell.RunCommand("readlink", "-f", sysfsDeviceLink);
      if (busPath.ExitCode != 0 || string.IsNullOrWhiteSpace(busPath.Output))
      {
        return null;
      }

      return Path.GetFileName(busPath.Output.Trim());
    }
  }
}
