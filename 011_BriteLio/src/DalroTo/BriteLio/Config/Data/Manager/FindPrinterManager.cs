/*
 * Supplies discovered-printer data. It merges stored discovery settings with results from an
 * external discovery backend, drops printers that are already configured and adds connected USB
 * printers. External results come from the backend's cache until AutoAddInterval minutes have
 * passed since the last broadcast; after that, a fresh uncached scan is taken. The timestamp is
 * static, so all instances share that interval. The printer configuration and the USB list are
 * read once in the constructor and reused by every merge. Saving writes only to the internal
 * backend.
 */
namespace DalroTo.BriteLio.Config.Data.Manager
{
    using Backend.DiscoverPrinter;
    using Backend.Service;
    using Common.Extensions;
    using Common.Logging;
    using Hosting;
    using Interfaces;
    using System;
    using System.Linq;
    using Transport.Models.DiscoverPrinter;
    using Transport.Models.Service;

    public class FindPrinterManager : DataManagerBase<DiscoverConfig>, IFindPrinterManager
    {
        /// <summary>
        /// Starting at tick 0 means the first interval check compares against a moment far in the
        /// past.
        /// </summary>
        private static DateTime lastBroadcast = new DateTime(0);
        private readonly IInternFindPrinterBackend _internBackend;
        private readonly IExternFindPrinter _externBackend;
        /// <summary>
        /// Loaded once in the constructor and used by every merge to leave out printers that are
        /// already configured.
        /// </summary>
        private readonly PrinterConfig printerConfig;
        private readonly ConnectedUsbPrinters usbPrinterConfig;
        private ILogHandler _log;
        private readonly ISettings _settings;

        public FindPrinterManager(IInternFindPrinterBackend internBackend, IExternFindPrinter externBackend,
            IInternPrinterBackend printerBackend, IUsbPrinterManager usbPrinterManager, ILogService logService, ISettings settings)
        {
            _internBackend = internBackend;
            _externBackend = externBackend;
            _settings = settings;
            printerConfig = printerBackend.LoadData();
            _log = logService.GetHandler(this);
            usbPrinterConfig = usbPrinterManager.GetData();
        }

        protected override DiscoverConfig GetInternData()
        {
            return _internBackend?.LoadData() ?? new DiscoverConfig();
        }

        protected override DiscoverConfig GetExternData()
        {
            var externData = new DiscoverConfig();

            // Example: with AutoAddInterval 5 and a last broadcast at 10:00, a call at 10:03 uses
            // cached data, and a call at 10:06 rescans and sets the timestamp to the current time.
            if (lastBroadcast.AddMinutes(_settings.AutoAddInterval) > DateTime.UtcNow)
            {
                externData = _externBackend.LoadData();
            }
            else
            {
                externData = _externBackend.GetDataNoCache();
                lastBroadcast = DateTime.UtcNow;
            }

            return externData;
        }

        protected override DiscoverConfig GetMergedData(DiscoverConfig dataIntern, DiscoverConfig dataExtern)
        {
            // Only an explicit IsActive of false returns the stored settings with no discovery
            // results merged in.
            if (dataIntern?.IsActive == false)
            {
                _log.Write(L.GetMergedData, new { dataIntern.IsActive });
                return dataIntern;
            }

            _log.Write(L.GetMergedData, "isActive!");
            dataExtern.AutoAddServiceSettings = dataIntern.AutoAddServiceSettings;
            // Configured printers are keyed by UsbPort for USB backends and by Computer otherwise,
            // so one list can match both network IPs and USB Device values.
            var printerTable = printerConfig.Printers.SelectUnique(s => s.Address.Backend == BackendType.Usb ? s.Address.UsbPort : s.Address.Computer).ToList();
            // Printers in the stored data act as a hidden list: a discovered printer whose IP
            // matches is marked hidden, not removed.
            var hiddenIps = dataIntern.Printers.Select(p => p.IP).ToList();

            // The Select sets Hide on the discovered objects themselves before they are collected.
            dataExtern.Printers = dataExtern.Printers.Where(p => !printerTable.Contains(p.IP)).Select(p =>
            {
                p.Hide = hiddenIps.Contains(p.IP);

                return p;
            }).ToList();

            // USB printers that are not yet configured become DiscoveredPrinter entries. Device is
            // used as IP, so it lines up with the hidden list and with the union key.
            var printers = usbPrinterConfig.Printers.Where(p => !printerTable.Contains(p.Device)).Select(p =>
                new DiscoveredPrinter
                {
                    Model = p.Model,
                    Manufacturer = p.Manufacturer,
                    Hide = hiddenIps.Contains(p.Device),
                    Name = $"{p.Model}-{p.Manufacturer}",
                    Type = BackendType.Usb,
                    IP = p.Device,
                    Ieee1284 = p.Ieee1284
                });

            // The union is keyed by IP and merges the network and USB entries into one list.
            dataExtern.Printers = dataExtern.Printers.UnionBy(printers, p => p.IP);

            return dataExtern;
        }

        public DiscoveredPrinter[] GetPrintersOnly()
        {
            var externData = GetExternData();
            // A new intern config with IsActive true forces the merge path. It holds no stored
            // printers, so no entry is marked hidden, and the settings copied are those of a new
            // DiscoverConfig.
            return GetMergedData(new DiscoverConfig { IsActive = true }, externData).Printers.ToArray();
        }

        public DiscoverConfig GetSettingsOnly()
        {
            return GetInternData();
        }

        public DiscoverConfig PrinterBroadCast()
        {
            // The shared timestamp is reset before the scan, so GetExternData calls within the
            // next interval use cached results.
            lastBroadcast = DateTime.UtcNow;
            return GetMergedData(GetInternData(), _externBackend.GetDataNoCache());
        }

        protected override void SetExternData(DiscoverConfig newdata, DiscoverConfig olddata)
        {
        }

        protected override void SetInternData(DiscoverConfig newdata, DiscoverConfig olddata)
        {
            // newdata is saved whole, and olddata is not used.
            _internBackend.SaveData(newdata);
        }

        private enum L
        {
            GetMergedData
        }
    }
}
