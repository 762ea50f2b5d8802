/*
 * Persists the discovered-printer list as JSON in DiscoveredPrinter.json under the hub config
 * folder, writing only entries flagged Hide, so the file acts as a blacklist. UpdateBlacklist
 * loads that list and adds hidden entries for automatically added printers that a printer-config
 * change removed. It then saves the result through the same filtering SaveData.
 */
using BriteLio.Common.Extensions;
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.DiscoverPrinter;
using BriteLio.Transport.Models.Printing;
using System.Linq;
using System.Collections.Generic;
using System;

namespace BriteLio.Config.Data.Backend.FindPrinter
{

  public class InternalFindPrinterBackend : JsonDataBackendBase<DiscoverConfig>, IInternFindPrinterBackend
  {

    public InternalFindPrinterBackend(ILogService logService, IFileSystem fs, ISettings settings)
        : base(logService, fs, $"{settings.HubConfigFolderPath}DiscoveredPrinter.json") {}

    public override void SaveData(DiscoverConfig value)
    {
      // Replaces Printers on the caller's own object with only its hidden entries. A null list
      // stays null.
      value.Printers = value.Printers?.Where(p => p.Hide).ToList();
      base.SaveData(value);
    }

    public void UpdateBlacklist(PrinterConfig newData, PrinterConfig oldData)
    {
      var currentConf = LoadData();
      currentConf.Printers = UpdatePrinters(currentConf, oldData, newData).ToList();
      SaveData(currentConf);
    }

    private IEnumerable<DiscoveredPrinter> UpdatePrinters(DiscoverConfig currentConf, PrinterConfig oldData, PrinterConfig newData)
    {
      // add all printers, which will disappear from the config to blacklist, excluding possible duplicates to manual printers and manual prn declarations
      var blacklistIps = currentConf.Printers.Select(p => p.IP).ToList();
      // The query is lazy and runs when the list below is built. It keeps removed, automatically
      // added printers that have no blacklist entry for their computer address or USB port, and
      // whose PrnUIdx is not reused by any printer in the new config.
      var hide = oldData.Printers
          .Except(newData.Printers)
          .Where(p => p.AutomaticAdded)
          .Where(p => !blacklistIps.Contains(p.Address.Computer))
          .Where(p => !blacklistIps.Contains(p.Address.UsbPort))
          .Where(p => !newData.Printers.Select(d => d.PrnUIdx).Contains(p.PrnUIdx));

      // Besides writing, this call narrows currentConf.Printers to hidden entries, so the
      // concatenation below starts from that narrowed list.
      SaveData(currentConf);

      // A USB printer is keyed by its USB port and any other printer by its computer address,
      // which mirrors the two blacklist checks above.
      return currentConf.Printers.Concat(hide.Select(p => new DiscoveredPrinter
      {
        Date = DateTime.UtcNow,
        Hide = true,
        IP = p.Address.Backend == BackendType.Usb ? p.Address.UsbPort : p.Address.Computer,
        Name = p.PrnName,
        Model = p.DrvName,
        Manufacturer = p.Manufacturer,
        Type = p.Address.Backend,
        UsbSerial = p.Address.UsbSerial
      })).ToList();
    }
  }
}
