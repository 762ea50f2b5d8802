using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Transport.Models.Printing;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace BriteLio.Config.Hosting
{
  /// <summary>
  /// Runs the CUPS tools (lpinfo, lpstat, lpadmin) and the systemd proxy commands through the host
  /// shell, and turns printer data into queue names, device URIs and unit names.
  /// </summary>
  public class FennovioShell : IFennovioShellInteractor
  {
    private readonly IHost _host;
    private readonly ILogHandler _log;
    /// <summary>
    /// Shared by all instances. It is filled on the first search or by GenerateLpInfoCache. It
    /// stays null while lpinfo fails or prints nothing, so each later search runs lpinfo again.
    /// </summary>
    private static List<string> LpInfoCache;

    /// <summary>
    /// The greedy leading .* picks the last "MFG:" in the string. The trailing .*; needs a ';'
    /// after the value, so a final field with no ';' gives no match and an empty group value.
    /// </summary>
    Regex regexVendor1 = new Regex(@".*MFG:(?<data>[^;]+).*;");
    Regex regexVendor2 = new Regex(@".*MANUFACTURER:(?<data>[^;]+).*;");
    Regex regexModel1 = new Regex(@".*MDL:(?<data>[^;]+).*;");
    Regex regexModel2 = new Regex(@".*MODEL:(?<data>[^;]+).*;");
    Regex regexIppProxyService = new Regex(@"/etc/systemd/system/(?<name>[^@]+)@(?<uid>[^.]+).*");

    public FennovioShell(IHost host, ILogService logService)
    {
      _host = host;
      _log = logService.GetHandler<FennovioShell>(this);
    }

    public List<string> GetCupsModels(string model, string manufacturer)
    {
      // With only one of the two given, the search text keeps a leading or trailing space, e.g. "
      // LBP810".
      var lpinfoArguments = string.IsNullOrWhiteSpace(model) && string.IsNullOrWhiteSpace(manufacturer)
        ? new[] {"-m"}
        : new[] {"--make-and-model", manufacturer + " " + model, "-m"};

      var result = _host.Shell.RunCommand("lpinfo", lpinfoArguments).Output;

      // Null when the command gave no output. Output ending in a newline leaves an empty last
      // entry.
      return result?.Split('\n')?.ToList();
    }

    public List<string> GetCupsPrinterQueues()
    {
      var result = _host.Shell.RunCommand("lpstat", (new[] {"-p"})).Output;

      return result?.Split('\n')?.ToList();
    }

    public List<string> GetCupsJobs(int? state)
    {
      // 0 lists completed jobs, 1 lists not-completed jobs, 2 runs -R, and any other value,
      // including null, runs -o.
      var arguments =
      (state == 0)
          ? (new[] { "-W", "completed" })
          : ((state == 1)
              ? (new[] { "-W", "not-completed" })
              : ((state == 2)
                  ? (new[] { "-R" })
                  : (new[] { "-o" })));
      var result = _host.Shell.RunCommand("lpstat", arguments);

      return result.Output?.Split('\n')?.ToList();
    }

    /* make sure names for cups printer queues are safe and printable */
    private string PrinterOSConform(Printer printer)
    {
      // Example: FennovioDeviceId 7 and PrnName "HP 1010" give "P7-HP201010", because the space becomes
      // hex "20".
      var candidateName = $"P{printer.FennovioDeviceId}-{printer.PrnName}";

      /* names are to be no more than 64 chars */
      if (candidateName.Length > 64)
        candidateName = candidateName.Substring(0,64);
      /* avoid non-ascii and other troublesome names */
      byte[] allow = new byte[1];
      string safeName = "";
      for (int i = 0; i < candidateName.Length; i++)
      {
        char c = candidateName[i];
        if ((c >= 'a') && (c <= 'z'))
          safeName = safeName + c;
        else if ((c >= 'A') && (c <= 'Z'))
          safeName = safeName + c;
        else if ((c >= '0') && (c <= '9'))
          safeName = safeName + c;
        else if (c == '_')
          safeName = safeName + "_";
        else if (c == '-')
          safeName = safeName + "-";
        else {
          // The cast keeps only the low byte of chars above 255. Each such char becomes two hex
          // digits, so the result can grow past 64 and is cut again below.
          allow[0] = (byte) c;
          string hex = BitConverter.ToString(allow).Replace("-", "");
          safeName = safeName + hex;
        }
      }
      safeName = safeName.Replace("%", "%%");
      if (safeName.Length == 0)
	safeName = "-default-";
      if (safeName.Length > 64)
        return safeName.Substring(0,64);
      return safeName;
    }
    /// <summary>
    /// Example: hostname "hub" and PrnName "HP" give "hub HP", which encodes to "687562204850". The
    /// cut at 190 hex digits keeps the first 95 bytes.
    /// </summary>
    private string HostAndPrinterToHex(Printer printer)
    {
        string candidateName = HostAndPrinterToAzure(printer);
        if (candidateName.Length == 0)
            candidateName = "defaultname";
        /*
         * cups syncs the queue names to the avahi name server,
         * so the whole name is hex-encoded.
         */
        string result = BitConverter.ToString(System.Text.Encoding.Default.GetBytes(candidateName)).Replace("-", "");
        if (result.Length > 190)
            result = result.Substring(0,190);
        return result;
    }
    /// <summary>
    /// Used as the lpadmin description, so it must match what clients see.
    /// </summary>
    private string HostAndPrinterToAzure(Printer printer)
    {
      /* the queue does not need ID, but just in case few printers are registered with same name */
      return _host.GetHostname() + " " + printer.PrnName;
    }
    /// <summary>
    /// Fires only when vendorAndModel starts with printerName, a case-sensitive prefix. The prefix
    /// is put in front and becomes the vendor, and model is left unchanged. Example: "deskjet 990C"
    /// becomes "HP deskjet 990C" with vendor "HP".
    /// </summary>
    static void AppendMfg(ref string vendor, ref string model, ref string modelVendor, string printerName, string appendVendor)
    {
      if (!modelVendor.StartsWith(printerName))
        return;
      vendor = appendVendor.TrimEnd();
      modelVendor = appendVendor + modelVendor;
    }
    /// <summary>
    /// Replaces every occurrence, not just the leading one, in both vendor and vendorAndModel.
    /// model is left unchanged.
    /// </summary>
    static void ReplaceMfg(ref string vendor, ref string model, ref string modelVendor, string printerName, string replaceVendor)
    {
      /* printerName is typically mfg, but sometimes is mfg first word, eg "Eastman" when mfg is "Eastman Kodak" */
      if (!modelVendor.StartsWith(printerName))
        return;
      /* change vendor and vendormodel to replacement */
      vendor = vendor.Replace(printerName, replaceVendor);
      modelVendor = modelVendor.Replace(printerName, replaceVendor);
    }

    /*
     * Make manufacturer and model from PnPID which are best supported
     * by IPP clients
     *
     * Cannot rely on just the model and mfg attributes of printer because they mostly have everything
     * in one attribute, the model. The mfg attribute can be nothing but "Hewlett-Packard" for mfg and
     * "PCL6" for model. So we need to compose the information from both attributes.
     * Fortunately the printer seems to be able to provide the manufacturer and the model
     *  strings separately in the PnPId string.
    */
    public string NormalizeIeeePrintername(Printer printer, ref string mfg, ref string mdl)
    {
      if (mfg == null || mfg == "")
        _log.Debug("mfg is empty.");
      if (mdl == null || mdl == "")
        _log.Debug("mdl is empty.");
      if (mfg == null)
        mfg = "";
      if (mdl == null)
        mdl = "";

    string vendorAndModel, vendor, model;

      // A PnPID takes priority over the mfg and mdl passed in. The short keys MFG/MDL are tried
      // first, then MANUFACTURER/MODEL.
      if (!string.IsNullOrWhiteSpace(printer.PnPID))
      {
        _log.Debug("Taking vendor and model from PnPID: " + printer.PnPID);
        vendor = regexVendor1.Match(printer.PnPID).Groups["data"].Value;
        model = regexModel1.Match(printer.PnPID).Groups["data"].Value;
        if (string.IsNullOrWhiteSpace(vendor))
          vendor = regexVendor2.Match(printer.PnPID).Groups["data"].Value;
        if (string.IsNullOrWhiteSpace(model))
          model = regexModel2.Match(printer.PnPID).Groups["data"].Value;
      }
      else
      {
        _log.Debug("Taking vendor and model from mfg: " + mfg + " and model: " + mdl);
        vendor = mfg;
        model = mdl;
      }

      /* collection of mfg mdl from the pnp ID string */
      vendorAndModel = vendor + " " + model;
      // Without this, an empty vendor would leave a leading space, and the Length and '(' checks
      // below would see it.
      vendorAndModel = vendorAndModel.TrimStart();
      vendor = vendor.TrimStart();
      _log.Debug("vendorAndModel was set to: " + vendorAndModel);

      if (vendorAndModel.Length < 2)
        return "";

      if (vendorAndModel[0] == '(')
      {
        /* some systems have the mfg surrounded by perens eg (Kodak */
        int closeperen = vendorAndModel.IndexOf(")");
        // The decrement turns the ')' index into a length counted from 1. Example: "(Kodak) X"
        // gives "Kodak", and the text after ')' is dropped too. With no ')', everything after '('
        // is kept.
        if (closeperen == -1)
          closeperen = vendorAndModel.Length - 1;
        else
          closeperen--;
        vendorAndModel = vendorAndModel.Substring(1, closeperen);

        closeperen = vendor.IndexOf(")");
        if (closeperen == -1)
          closeperen = vendor.Length - 1;
        else
          closeperen--;
        vendor = vendor.Substring(1, closeperen);

        closeperen = model.IndexOf(")");
        if (closeperen != -1)
          model = model.Substring(0, closeperen);
      }
      _log.Debug("vendorAndModel was set to: " + vendorAndModel);

      /*
       * mfg and mdl are independantly supplied by the requester. We will use our own
       * composition because it may be better stated.
       * Currently we use this for Hewlett because the requester probably used mfg attribute
       * however not every printer will give us the HP... but with perens (hP) in the PnPID
       */
      mfg = vendor;
      mdl = model;

      /* We can't have the () but don't want to loose the hp */
      if (vendorAndModel.Contains("Hewlett-Packard HP"))
      {
        mfg = "HP";
        mdl = model.Replace("HP ", "");
        vendorAndModel = vendorAndModel.Replace("Hewlett-Packard HP", "HP");
      }

      /* HP of Hewlett-Packard has the mfg part of the PnPID as "hp" */
      if (vendorAndModel.Contains("Hewlett-Packard hp"))
      {
        mfg = "HP";
        mdl = model.Replace("hp ", "");
        vendorAndModel = vendorAndModel.Replace("Hewlett-Packard hp", "HP");
      }

      if (vendorAndModel.Contains("Hewlett-Packard"))
      {
        mfg = "HP";
        mdl = mdl.Replace("Hewlett-Packard", "HP");
        mdl = mdl.Replace("HP ", "");
        vendorAndModel = mfg + " " + mdl;
      }

      // Removes a doubled "HP HP " left when the model itself starts with "HP ".
      if (vendorAndModel.Contains("HP HP "))
      {
        mdl = mdl.Replace("HP ", "");
        vendorAndModel = mfg + " " + mdl;
      }

      _log.Debug("Normalize: vendorAndModel: " + vendorAndModel);

      if (vendorAndModel.Contains("Lexmark International"))
      {
        mfg = "Lexmark";
        mdl = mdl.Replace("Lexmark ", "");
        vendorAndModel = mfg + " " + mdl;
        _log.Debug("(1) Changed vendorAndModel to: " + vendorAndModel);
      }
      else if (vendorAndModel.Contains("Lexmark Lexmark"))
      {
        mfg = "Lexmark";
        mdl = mdl.Replace("Lexmark ", "");
        vendorAndModel = mfg + " " + mdl;
        _log.Debug("(2) Changed vendorAndModel to: " + vendorAndModel);
      }

      // The match needs exactly two spaces between "Co." and "Ltd.". mdl is kept as is.
      if (vendorAndModel.Contains("Samsung Electronics Co.  Ltd."))
      {
        mfg = "Samsung";
        vendorAndModel = mfg + " " + mdl;
      }

      // Replacements run before appends. All keys are case-sensitive prefixes of vendorAndModel as
      // it stands at that point.
      ReplaceMfg(ref mfg, ref mdl, ref vendorAndModel, "Eastman", "Kodak");
      ReplaceMfg(ref mfg, ref mdl, ref vendorAndModel, "agfa", "AGFA");
      ReplaceMfg(ref mfg, ref mdl, ref vendorAndModel, "herk", "LHAG");
      ReplaceMfg(ref mfg, ref mdl, ref vendorAndModel, "linotype", "LHAG");

      AppendMfg(ref mfg, ref mdl, ref vendorAndModel, "XPrint", "Xerox ");
      AppendMfg(ref mfg, ref mdl, ref vendorAndModel, "ps ", "Canon ");
      AppendMfg(ref mfg, ref mdl, ref vendorAndModel, "colorpass", "Canon ");
      AppendMfg(ref mfg, ref mdl, ref vendorAndModel, "designjet", "HP ");
      AppendMfg(ref mfg, ref mdl, ref vendorAndModel, "deskjet", "HP ");
      AppendMfg(ref mfg, ref mdl, ref vendorAndModel, "laserwriter", "Apple LaserWriter");
      AppendMfg(ref mfg, ref mdl, ref vendorAndModel, "colorprint", "Seiko ");
      AppendMfg(ref mfg, ref mdl, ref vendorAndModel, "fiery", "EFI ");

      // Drops the trailing space left when the model is empty.
      vendorAndModel = vendorAndModel.TrimEnd();
      return vendorAndModel;
    }

    /// <summary>
    /// Tries four candidate URIs against the lpinfo -v device lines in order: normalized
    /// vendor/model, model only, Printer Manufacturer/Model, then raw PnPID MFG/MDL. The first hit
    /// wins. Otherwise the unmatched Manufacturer/Model URI is returned.
    /// </summary>
    private string CupsUSBConvert(Printer printer)
    {
      /* when fennovio clients installed a USB printer, they had command line of   lpadmin -p qname -D desc -v dev-uri -o ppd */
      try
      {
        var uri = $"usb://{printer.Manufacturer}/{printer.Model}?serial={printer.Address.UsbSerial}";
        /* also cache the cupsm such as HP deskjet 990C */
        Regex regexVendor = new Regex(@".*MFG:(?<data>[^;]+).*;");
        Regex regexModel = new Regex(@".*MDL:(?<data>[^;]+).*;");
        // A null PnPID throws here, which ends in the catch below.
        string vendor = regexVendor.Match(printer.PnPID).Groups["data"].Value;
        string model = regexModel.Match(printer.PnPID).Groups["data"].Value;
        string uriPnpId = $"usb://{vendor}/{model}?serial={printer.Address.UsbSerial}";
        uri = Uri.EscapeUriString(uri);
        uriPnpId = Uri.EscapeUriString(uriPnpId);

        string? uriStripQuery = "";
        /* the converted model name is what is shown in cups */
        NormalizeIeeePrintername(printer, ref vendor, ref model);
        string uriNormalName = $"usb://{vendor}/{model}?serial={printer.Address.UsbSerial}";
        uriNormalName = Uri.EscapeUriString(uriNormalName);

        string uriModelSerial = "usb://" + model + "?serial="+printer.Address.UsbSerial;
        uriModelSerial = Uri.EscapeUriString(uriModelSerial);

        _log.Information("Testing :" + uriNormalName );
        // The cache match is a substring test, so a candidate also matches a longer device URI
        // that contains it.
        if (SearchLpInfoCache(uriNormalName, ref uriStripQuery))
        {
          _log.Information("(OUT-1) : " + uriStripQuery);
          return uriStripQuery;
        }

        _log.Information("Testing :" + uriModelSerial );
        if (SearchLpInfoCache(uriModelSerial, ref uriStripQuery))
        {
          _log.Information("(OUT-2) : " + uriStripQuery);
          return uriStripQuery;
        }

        _log.Information("Testing :" + uri );
        if (SearchLpInfoCache(uri, ref uriStripQuery))
        {
          _log.Information("(OUT-3) : " + uriStripQuery);
          return uriStripQuery;
        }

       _log.Information("Testing :" + uriPnpId );
        if (SearchLpInfoCache(uriPnpId, ref uriStripQuery))
        {
          _log.Information("(OUT-4) : " + uriStripQuery);
          return uriStripQuery;
        }
        _log.Information("[USB] [DEFAULT] (may not printable usb) " + uri);
        return uri;
      }
      catch(Exception e)
      {
        /* No more crash when USB info was inadequate */
        _log.Information("Register Failed ... " + e.ToString());
        // This literal text is what GetCupsPort hands on as the device URI.
        return "null(exception)";
      }
    }

    /* take printer properties to give us commandline request for "cups printer port" to be registered now */
    public string GetCupsPort(Printer printer)
    {
      _log.Information("[CUPS] for :" + printer.PrnName + " and " + printer.FennovioState.ToString() + " " + ((int) printer.FennovioState).ToString());
      // Kept for any backend not handled below.
      string port = "file:/dev/null";

      if (printer.Address.Backend == BackendType.Network)
      {
        port = $"socket://{printer.Address.Computer}:{printer.Address.TcpPort}/ipp/";
      }
      else if(printer.Address.Backend == BackendType.Usb)
      {
        port = CupsUSBConvert(printer);
      }
      else if(printer.Address.Backend == BackendType.Lpd)
      {
        port = "lpd://" +printer.Address.Computer;
        // The comparison is case-sensitive, so only exactly "LP" leaves the queue out of the URI.
        if (printer.Address.Queue != "LP")
          port = port + "/" + printer.Address.Queue;
      }
      return port;
    }

    /* Call lpadmin and register it */
    public ShellResult RegisterCupsPrinter(Printer printer, bool refresh)
    {
      // Without refresh, success is reported and no command is run.
      if (!refresh)
        return new ShellResult {ExitCode = 0};

      // Only states from Active up to, but not including, Placeholder with a non-blank driver are
      // registered.
      if (printer.FennovioState < FennovioPrinterState.Active || printer.FennovioState >= FennovioPrinterState.Placeholder 
      || printer.CupsDriver == null || printer.CupsDriver.Trim().Length == 0)
      {
        _log.Information("[CUPS](ignore)" + printer.PrnName + " " + printer.FennovioState.ToString() + "  " + printer.CupsDriver + " [in error]]");
        printer.CupPrinterState = 1;
        return new ShellResult {ExitCode = 1};
      }

      /* lpinfo needs the model */
      try
      {
        var cupsPath = GetCupsPort(printer);
        var osName = PrinterOSConform(printer);
        var absoluteName = HostAndPrinterToAzure(printer);
        // -E enables the queue and makes it accept jobs. CupPrinterState takes lpadmin's exit
        // code.
        var result = _host.Shell.RunCommand("lpadmin",
                "-p",  osName ?? "",   /* shell quotes names with spaces in them */
                      "-D", absoluteName,
                        "-E",
              "-L", "Hub",
              "-m", printer.CupsDriver ?? "",
              "-v", cupsPath ?? "");
        printer.CupPrinterState = result.ExitCode;
        return result;
      }
      catch(Exception e)
      {
        printer.CupPrinterState = 1;
        _log.Error("Cups Failed " + e.Message);
        return new ShellResult {ExitCode = 1};
      }
    }

    /* remove a queue */
    public ShellResult UnregisterCupsPrinter(Printer printer)
    {
      try
      {
        // The name is rebuilt from FennovioDeviceId and PrnName, so it only finds the queue if both are
        // unchanged since registration.
        var osName = PrinterOSConform(printer);
        var result = _host.Shell.RunCommand("lpadmin", "-x", osName ?? "");
        printer.CupPrinterState = result.ExitCode;
        return result;
      }
      catch(Exception e)
      {
        printer.CupPrinterState = 1;
        _log.Error("Cups Failed to remove" + e.Message);
        return new ShellResult {ExitCode = 1};
      }
    }

    public ShellResult StatusIppProxy(Printer printer)
    {
      var name = PrinterOSConform(printer);
      // The unit name "name@uid" must match the one StartIppProxy creates and StopIppProxy
      // removes.
      return _host.Shell.RunCommand("systemctl", "status", $"{name}@{printer.FennovioCloudDeviceId}");
    }

    /// <summary>
    ///   Retrieves IPP Proxy service files on the device
    ///   To get the list of service files , we parse the service file names using regex capture groups
    ///   Each service is a of form name@uid i.e hp1010 is a printer name that needs to be started with
    ///   uid 6969 then it would be represented as hp1010@6969
    ///   The returned list will be in form of "name uid" , example "hp1010 6969"
    /// </summary>
    /// <returns>List of IPP Proxy service files</returns>
    public IEnumerable<string> GetIppProxyServiceFiles()
    {
      // grep -o prints one line per match, so a file containing "ippproxy" several times yields
      // repeated entries.
      var result = this._host.Shell.RunCommand("grep", "-ro", "ippproxy", "/etc/systemd/system/").Output;
      return this.regexIppProxyService.Matches(result ?? "")
                 .Cast<Match>()
                 .Select(match => match.Groups["name"].Value + " " + match.Groups["uid"].Value)
                 .ToList();
    }

    /// <summary>
    ///  Gets the list of IPP Proxy processes running on the device
    /// </summary>
    /// <returns>IPP Processes in the form of strings</returns>
    public IEnumerable<string> GetIppProxyProcesses()
    {
      var result = _host.Shell.RunCommand("bash", @"-c", "ps -ax | grep ippproxy").Output;
      // Drops the grep process itself from the list. The result is lazy and is null when there is
      // no output.
      return result?.Split('\n')?.Where(line => !line.Contains("grep"));
    }

    public ShellResult StartIppProxy(Printer printer)
    {
      try
      {
        if (printer.FennovioState < FennovioPrinterState.Registered || printer.FennovioState >= FennovioPrinterState.Placeholder)
          _log.Debug("Proxy won't start : " + printer.FennovioState);

        var name = PrinterOSConform(printer);
        var azure = HostAndPrinterToHex(printer);
        // A Deleted printer gets NoContent and exit code 1, and the script is not run.
        if (Convert.ToString(printer.FennovioDeviceId) == "" || printer.FennovioState == FennovioPrinterState.Deleted)
        {
          var result = new ShellResult {ExitCode=1};
          printer.ProxyState = FennovioProxyState.NoContent;
          return result;
        }

        // Arguments in order: unit name, uid, queue name, hex-encoded host and printer name,
        // driver, port. '%' is doubled because systemd treats '%' as a specifier prefix in unit
        // files.
        var shellResult = _host.Shell.RunCommand("/usr/sbin/AddFennovioIppService.sh",
                                                 /*
                                                  * systemctl does not like printer names with spaces.
                                                  * It doesn't like == and needs ascii
                                                  */
                                                name, /* file name  eg  name@uid.service  autostarted at boot */
                                                printer.FennovioCloudDeviceId.ToString(),     /* the uid */
                                                name,
                                                azure,  /* we include the store name */
                                                printer.CupsDriver.Replace("%", "%%"),
                                                GetCupsPort(printer).Replace("%", "%%"));

        _log.Debug(string.IsNullOrWhiteSpace(shellResult.Output)
                     ? $"Result {shellResult.ExitCode} (null)"
                     : $"Result {shellResult.ExitCode} {shellResult.Output}");

        if (shellResult.ExitCode == 0)
          printer.ProxyState = FennovioProxyState.Started;
        else
          printer.ProxyState = FennovioProxyState.Failed;

        return shellResult;
      }
      catch (Exception e)
      {
        _log.Debug("proxy Failed " + e.ToString());
        printer.ProxyState = FennovioProxyState.Failed;
        return new ShellResult {ExitCode = 1};
      }
    }

    public ShellResult StopIppProxy(Printer printer)
    {
      /* Bad requests */
      if (string.IsNullOrEmpty(Convert.ToString(printer.FennovioDeviceId)) || printer.ProxyState == FennovioProxyState.Stopped) // In C#, a previously null string will be empty string
      {
        return new ShellResult {ExitCode = 1};
      }

      var name = PrinterOSConform(printer);
      var termName = name + "@" + printer.FennovioCloudDeviceId;
      _log.Debug("Stop Ippproxy for " + termName);

      if (!_host.FileSystem.FileExists("/etc/systemd/system/" + termName + ".service"))
        _log.Debug("could not find " + termName);

      // Stop, disable and delete run even when the unit file is missing. Their exit codes are not
      // checked, and default(ShellResult) is returned.
      _host.Shell.RunCommand("systemctl", "stop", $"{termName}");
      _host.Shell.RunCommand("systemctl", "disable", $"{termName}");
      _host.FileSystem.DeleteIfExists("/etc/systemd/system/" + termName + ".service");
      printer.ProxyState = FennovioProxyState.Stopped;
      return default(ShellResult);
    }

    /*
     * Builds a cache of printers in usb
     *
     * A specific "cupsm" uri like  usb://Canon/Canon%20Laser%20Printer%20LBP810/Canon%20LBP810%20LIPSLX? serial=5150BD09AF25 will work
     * but  usb://Canon/Canon%20Laser%20Printer%20LBP810? serial=5150BD09AF25 will fail
     * BUT if this cupsm is there than a uri that persists only cupsm (generated by us) and omits serial
     * but contains the m will work.
     */
    public void GenerateLpInfoCache()
    {
      ShellResult showDevices = _host.Shell.RunCommand("lpinfo",  "-v");
      // On failure the earlier cache, or null, is left as it was.
      if (showDevices.ExitCode != 0 || string.IsNullOrWhiteSpace(showDevices.Output))
      {
        return;
      }
      /* LpInfo results a caches of dynamically detectable printers and protocols. (maybe not pipes pdl adapters) */
      LpInfoCache = showDevices.Output.Split('\n')
          .Where(line => line.Contains("usb://"))
          .ToList();
    }
    private bool SearchLpInfoCache(String search, ref string MatchOut)
    {
      /* construct it if it doesnt preexist */
      if (LpInfoCache == null)
      {
        GenerateLpInfoCache();
        if (LpInfoCache == null)
          return false;
      }

      MatchOut = "";

      MatchOut = LpInfoCache.Where(cache => cache.Contains(search))
              .Select(entry => {
                _log.Information("[USB] Matched  : " + entry + " " + search);
                return entry;
              }).FirstOrDefault();

      if (string.IsNullOrWhiteSpace(MatchOut))
        return false;

      int uriStart = MatchOut.IndexOf("usb://");
      if (uriStart > 0)
      {
        MatchOut = MatchOut.Substring(uriStart);
        return true;
      }
      return false;
    }

  }
}
