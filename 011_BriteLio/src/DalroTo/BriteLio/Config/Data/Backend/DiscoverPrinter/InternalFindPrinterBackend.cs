/*
 * Keeps a JSON list of hidden discovered printers and adds to it the automatic printers that were
 * removed from the printer configuration. UpdateBlacklist loads the stored list and passes it to
 * test, which appends the removed printers as hidden entries. It then saves through the overridden
 * SaveData, which writes only hidden entries.
 */
using System;
using System.Linq;
using DalroTo.BriteLio.Common.Hosting;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Config.Data.Hosting;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.DiscoverPrinter;
using DalroTo.BriteLio.Transport.Models.Service;

namespace DalroTo.BriteLio.Config.Data.Backend.DiscoverPrinter
{
	public class InternalFindPrinterBackend : JsonDataBackendBase<DiscoverConfig>, IInternFindPrinterBackend
    {
		public InternalFindPrinterBackend(ILogService logService, IFileSystem fileSystem, ISettings settings) : base(logService, fileSystem, settings.HubConfigFolderPath + "DiscoveredPrinter.json")
		{
		}

		public override void SaveData(DiscoverConfig value)
		{
			// Only entries with Hide set are saved, so visible discovered printers are dropped
			// here; a null Printers list stays null.
			value.Printers = value.Printers?.Where(p => p.Hide);
			base.SaveData(value);
		}

		public void UpdateBlacklist(PrinterConfig newData, PrinterConfig oldData)
		{
			// The loaded config must have a non-null Printers list, because test reads it without
			// a check.
			var currentConf = LoadData();

			currentConf.Printers = test(currentConf, oldData, newData);
			
			SaveData(currentConf);
		}

		private System.Collections.Generic.IEnumerable<DiscoveredPrinter> test(DiscoverConfig currentConf, PrinterConfig oldData, PrinterConfig newData)
		{
			var blacklistIps = currentConf.Printers.Select(p => p.IP).ToList();
			// A printer counts as removed only if it is in the old list but not in the new one by
			// the printer type's equality, was added automatically, has neither its Computer nor
			// its UsbPort address already listed, and shares its PrnUIdx with no printer in the
			// new list. For example, a vanished automatic printer with PrnUIdx 3 is skipped if a
			// new entry still has PrnUIdx 3.
			var missingPrinters = oldData.Printers.Except(newData.Printers)
				.Where(p => p.AutomaticAdded)
				.Where(p => !blacklistIps.Contains(p.Address.Computer))
				.Where(p => !blacklistIps.Contains(p.Address.UsbPort))
				.Where(p => !newData.Printers.Select(d => d.PrnUIdx).Contains(p.PrnUIdx));

			return currentConf.Printers.Concat(missingPrinters.Select(p => new DiscoveredPrinter()
			{
				Date = DateTime.UtcNow,
				Hide = true,
				IP = p.Address.Backend == BackendType.LPT ? p.Address.UsbPort : p.Address.Computer,
				Name = p.PrnName,
				Model = p.DrvName,
				Type = p.Address.Backend
			})).ToList();
		}
	}
}
