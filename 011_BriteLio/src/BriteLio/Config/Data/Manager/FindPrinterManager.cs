/*
 * Builds the list of discoverable printers from three sources: a stored config of hidden printers
 * and auto-add settings, network discovery results and connected USB printers. Printers already
 * saved as configured printers are left out. Network discovery is rate-limited by a static
 * timestamp, so every instance shares it; a fresh broadcast happens only after the auto-add
 * interval has passed. After the merge, printers lacking both manufacturer and model are filled in
 * concurrently, from the USB list, the printer cache or an SNMP request.
 */
using BriteLio.Common.Extensions;
using BriteLio.Common.Logging;
using BriteLio.Common.Sections;
using BriteLio.Config.Data.Backend.FindPrinter;
using BriteLio.Config.Data.Backend.Monitoring;
using BriteLio.Config.Data.Backend.Service;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.DiscoverPrinter;
using BriteLio.Transport.Models.Printing;
using BriteLio.Transport.Models.SNMP;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BriteLio.Config.Data.Manager
{
    public class FindPrinterManager : DataManagerBase<DiscoverConfig>, IFindPrinterManager
    {
        private readonly IInternFindPrinterBackend _internBackend;
        private readonly IFindExternalPrinter _externBackend;
        private readonly IPrinterCache _printerCache;
        private readonly PrinterConfig printerConfig;
        private readonly ConnectedUsbPrinters usbPrinterConfig;
        private readonly IInternalPrinterBackend _printerBackend;
        private readonly ISnmpManagerManager _snmpManager;
        private readonly IUsbPrinterManager _usbPrinterManager;
        private readonly IExternalSnmpMonitoringBackend _snmpMonitoring;
        private readonly ILogHandler _log;
        /// <summary>
        /// Starts at tick 0, so the first GetExternalData call always broadcasts; PrinterBroadCast
        /// also resets it.
        /// </summary>
        private static DateTime lastBroadcast = new DateTime(0);
        private readonly ISettings _settings;

        public FindPrinterManager(IInternFindPrinterBackend internBackend, IFindExternalPrinter externBackend, IExternalSnmpMonitoringBackend snmpMonitoring, IPrinterCache printerCache, IInternalPrinterBackend printerBackend, ISnmpManagerManager snmpManager, IUsbPrinterManager usbPrinterManager, Common.Logging.ILogService logService, ISettings settings) : base()
        {
            _internBackend = internBackend;
            _externBackend = externBackend;
            _snmpMonitoring = snmpMonitoring;
            _printerCache = printerCache;
            _printerBackend = printerBackend;
            _snmpManager = snmpManager;
            _usbPrinterManager = usbPrinterManager;
            _settings = settings;
            printerConfig = printerBackend.LoadData();
            _log = logService.GetHandler<FindPrinterManager>(this);
            usbPrinterConfig = usbPrinterManager.GetData();
        }

        /// <summary>
        /// Yields an empty config when the backend is null or returns null.
        /// </summary>
        protected override DiscoverConfig GetInternalData() => _internBackend?.LoadData() ?? new DiscoverConfig();

        protected override DiscoverConfig GetExternalData()
        {
            DiscoverConfig data = new DiscoverConfig();
            // With AutoAddInterval 5 and a broadcast 3 minutes ago, 3 < 5 and the cached result is
            // used; after 6 minutes a fresh broadcast is made and the timer restarts.
            if (lastBroadcast.AddMinutes(_settings.AutoAddInterval) > DateTime.UtcNow)
            {
                data = _externBackend.LoadData();
            }
            else
            {
                data = _externBackend.GetDataNoCache();
                lastBroadcast = DateTime.UtcNow;
            }
            return data;
        }


        protected override DiscoverConfig GetMergedData(DiscoverConfig internalData, DiscoverConfig externalData)
        {
            using var section = new LogSection(_log, nameof(GetMergedData));
            _log.Debug($"isActive: {internalData?.IsActive}");
            // Only an explicit false returns early, handing back the stored config untouched with
            // no discovery merge or SNMP lookups.
            if (internalData?.IsActive == false)
            {
                return internalData;
            }

            var snmpconfig = _snmpManager.GetData();
            var printerBackendConfig = _printerBackend.LoadData();
            var usbPrinterConfig = _usbPrinterManager.GetData();
            // Saved printers are keyed by USB port for USB backends and by computer address
            // otherwise; these keys are matched against the IP field of discovered entries, which
            // holds the device path for USB printers.
            var savedPrinters = printerBackendConfig.Printers.SelectUnique(s => s.Address.Backend == BackendType.Usb ? s.Address.UsbPort : s.Address.Computer).ToList();
            externalData.AutoAddServiceSettings = internalData.AutoAddServiceSettings;
            // HiddenCount is the number of entries in the stored config, not only those flagged
            // Hide.
            externalData.HiddenCount = internalData.Printers.Count();

            externalData.Printers = MergePrinters(internalData, externalData, savedPrinters, usbPrinterConfig);


            // StartNew with an async lambda yields a task of a task, so Unwrap is needed; without
            // it the wait would end when each lambda reached its first await, not when the lookup
            // finished.
            var all = externalData.Printers.ToArray().Where((printer) => string.IsNullOrWhiteSpace(printer.Manufacturer) && string.IsNullOrWhiteSpace(printer.Model)).Select(printer =>
           {
               return Task.Factory.StartNew(async () =>
               {
                   return await UpdateManufacturer(snmpconfig, printer, usbPrinterConfig);
               }).Unwrap();
           }
            ).ToList();

            // UpdateManufacturer changes the printer objects in place, so waiting is enough for
            // the results to appear in externalData.Printers.
            Task.WaitAll(all.Cast<Task>().ToArray());
            _log.Information(new { discovered = externalData.Printers.Count(), hidden = internalData.Printers.Count() });
            return externalData;
        }

        private List<DiscoveredPrinter> MergePrinters(DiscoverConfig internalData, DiscoverConfig externalData, IEnumerable<string> savedPrinters, ConnectedUsbPrinters usbPrinterConfig)
        {
            var hiddenIps = internalData.Printers.Select(p => p.IP).ToList();
            // Connected USB printers not yet saved become discovery entries keyed by device path
            // and are hidden if that path is in the stored list.
            var j = usbPrinterConfig.Printers.Where(p => !savedPrinters.Contains(p.Device)).Select(p => new DiscoveredPrinter() { Date = DateTime.UtcNow, Model = p.Model, Manufacturer = p.Manufacturer, Hide = hiddenIps.Contains(p.Device), Name = p.Model + "-" + p.Manufacturer, Type = BackendType.Usb, IP = p.Device, Ieee1284 = p.Ieee1284, UsbSerial = p.Serial });
            _log.Debug("Done Merging Discovered printers");
            externalData.Printers = externalData.Printers.UnionBy(j, p => p.IP).ToList();
            externalData.Printers = externalData.Printers.Where(p => !savedPrinters.Contains(p.IP)).Select(p =>
            {
                p.Hide = hiddenIps.Contains(p.IP);
                return p;
            }).ToList();
            // Stored entries no longer found by discovery are still added with their stored Hide
            // value, and saved printers are filtered out again.
            externalData.Printers = externalData.Printers.UnionBy(internalData.Printers, p => p.IP).Where(p => !savedPrinters.Contains(p.IP)).ToList();

            return externalData.Printers;
        }

        /// <summary>
        /// Discovery results are never written back to the external side.
        /// </summary>
        protected override void SetExternalData(DiscoverConfig newData, DiscoverConfig oldData) { }

        protected override void SetInternalData(DiscoverConfig newData, DiscoverConfig oldData) => _internBackend.SaveData(newData);


        /// <summary>
        /// For USB printers only the manufacturer is taken from the matching connected device.
        /// Network printers use a fresh cache entry, then existing values, then an SNMP query. A
        /// failure is logged, and the printer comes back with whatever was already set.
        /// </summary>
        private async Task<DiscoveredPrinter> UpdateManufacturer(SnmpGlobalConfig snmpconfig, DiscoveredPrinter p, ConnectedUsbPrinters usbPrinterConfig)
        {
            if (p.Type == BackendType.Usb)
            {
                var matches = usbPrinterConfig.Printers.Where(usb => usb.Device.Equals(p.IP));
                if (!matches.Any())
                {
                    return p;
                }
                p.Manufacturer = matches.FirstOrDefault()?.Manufacturer ?? p.Manufacturer;
                return p;
            }
            try
            {
                //update from cache if found
                DiscoveredPrinterInfo cachedPrinterInfo = _printerCache.GetNamedPrinter(p.IP);
                // With RefreshedAt 10:00 and a 30-minute limit, the cached values are used until
                // 10:30 UTC.
                if (cachedPrinterInfo != null && (cachedPrinterInfo?.RefreshedAt.AddMinutes(_settings.MaxFindPrinterSnmpCacheMinutes) > DateTime.UtcNow))
                {
                    p.Manufacturer = cachedPrinterInfo.Manufacturer;
                    p.Model = cachedPrinterInfo.Model;
                    return p;
                }

                //update already found
                if (!string.IsNullOrWhiteSpace(p.Manufacturer) || !string.IsNullOrWhiteSpace(p.Model))
                {
                    // Printers that already carry a value are stored in the cache as they are,
                    // with no SNMP query.
                    _printerCache.AddOrUpdate(p);
                    return p;
                }

                //get info from printer
                var printerinfo = await _snmpMonitoring.RequestPrinter(p.IP, snmpconfig);
                // A null SNMP result leaves both fields null, and that is cached too.
                p.Manufacturer = printerinfo?.Manufacturer;
                p.Model = printerinfo?.Model;
                _printerCache.AddOrUpdate(p);

            }
            catch (Exception e)
            {
                _log.Information($"failed to update manufacturer {p?.IP} \n {e?.Message}");
            }

            return p;
        }

        public DiscoveredPrinter[] GetPrintersOnly()
        {
            DiscoverConfig external = GetExternalData();
            // An active, empty internal config skips the early return and adds or hides no stored
            // entries, so HiddenCount is 0.
            var cachedMerged = GetMergedData(new DiscoverConfig() { IsActive = true }, external);
            return cachedMerged.Printers.ToArray();
        }

        public DiscoverConfig GetSettingsOnly() => GetInternalData();

        public DiscoverConfig PrinterBroadCast()
        {
            // Resetting the timer makes later GetExternalData calls reuse cached data for the next
            // interval.
            lastBroadcast = DateTime.UtcNow;
            return GetMergedData(GetInternalData(), _externBackend.GetDataNoCache());
        }
    }
}
