/*
 * Runs a background loop that adds newly discovered printers to the service's printer table. Start
 * cancels any previous loop and starts a task that calls AddPritner and then waits about
 * AutoAddInterval seconds, until its token is cancelled; a failed pass is only logged and the loop
 * continues. Each pass creates a service manager and a discovery manager from their factories,
 * releases them in finally, and ends the loop itself when discovery or auto-add is switched off.
 * New printers get consecutive ids starting at the larger of the highest existing id plus one and
 * the stored LastID, which is saved back.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Config.Data.Manager;
using DalroTo.BriteLio.Config.Data.Manager.Interfaces;
using DalroTo.BriteLio.Config.Extensions;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Config.Properties;
using DalroTo.BriteLio.Transport.Models.DiscoverPrinter;
using DalroTo.BriteLio.Transport.Models.Service;

namespace DalroTo.BriteLio.Config.Data.Manager.AutoAddPrinter
{
    public class AutoAddService : IAutoAddService
    {

        private readonly ILogHandler _log;
        /// <summary>
        /// Seconds between passes; TryWait sleeps one second per unit, and a negative value means
        /// no wait.
        /// </summary>
        private readonly int _timeout;
        private readonly IServiceManagerFactory _serviceManagerFactory;
        private readonly IFindPrinterManagerFactory _findPrinterManagerFactory;
        /// <summary>
        /// Source of the currently running loop; Start replaces it, and Stop and AddPritner cancel
        /// it.
        /// </summary>
        public CancellationTokenSource Cts { get; set; }

        public AutoAddService(ILogService log, ISettings settings, IServiceManagerFactory serviceManagerFactory,
            IFindPrinterManagerFactory findPrinterManagerFactory)
        {
            _log = log.GetHandler<AutoAddService>(this);
            _serviceManagerFactory = serviceManagerFactory;
            _findPrinterManagerFactory = findPrinterManagerFactory;
            _timeout = settings.AutoAddInterval;
        }

        public virtual void Stop()
        {
            _log.Write(L.Start, "LoopAutoAdd Start");
            if (Cts != null && !Cts.IsCancellationRequested)
            {
                Cts.Cancel();
            }
        }

        public virtual void Start()
        {
            if (Cts != null && !Cts.IsCancellationRequested)
            {
                Cts.Cancel();
            }

            // The task captures this local, so a later Start that replaces Cts does not change
            // which token this loop checks.
            var cts = new CancellationTokenSource();
            Cts = cts;
            Task.Factory.StartNew(() =>
            {
                while (!cts.IsCancellationRequested)
                {
                    try
                    {
                        AddPritner(cts.Token);
                    }
                    catch (Exception ex)
                    {
                        _log.Write(L.Skip, $"AutoAdd pass failed: {ex.Message}");
                    }
                    TryWait(_timeout, cts.Token);
                }
            });
        }

        public void AddPritner(CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested) return;
            _log.Write(L.LoopAutoAdd, "StartAction");

            var serviceManager = _serviceManagerFactory.Create();
            var findManager = _findPrinterManagerFactory.Create();
            try
            {
                // A null from either factory ends the pass; finally releases only the managers
                // that were created.
                if (serviceManager == null || findManager == null)
                {
                    _log.Write(L.Cancel, "Could not create Managers.");
                    return;
                }
                _log.Write(L.LoopAutoAdd, "created managers");

                //Get Configs
                var printerConfig = serviceManager.GetData()?.PrinterConfig;
                // Only the settings are loaded to check the switches; the full data with Printers
                // is loaded once auto-add is known to be on.
                var discoverConfig = findManager.GetSettingsOnly();
                if (printerConfig == null || discoverConfig == null)
                {
                    _log.Write(L.Cancel, "Could not load configs.");
                    return;
                }

                // Both the discovery switch and the auto-add switch must be on; missing
                // AutoAddServiceSettings counts as off.
                var activeParents = discoverConfig.IsActive;
                var activeChild = discoverConfig.AutoAddServiceSettings?.IsActive ?? false;
                //Check If active
                if (!activeParents || !activeChild || cancellationToken.IsCancellationRequested)
                {
                    _log.Write(L.Cancel, "AutoAdd Disabled");
                    // Cancelling Cts ends the while loop in Start after this pass, so auto-add
                    // stays off until Start is called again.
                    if (!Cts.IsCancellationRequested)
                    {
                        Cts.Cancel();
                    }
                    return;
                }

                discoverConfig = findManager.GetData();

                _log.Write(L.LoopAutoAdd, "Got Configs");
                //Check If any printer is discovered
                if (discoverConfig == null || discoverConfig.Printers == null || !discoverConfig.Printers.Any())
                {
                    _log.Write(L.Skip, "AutoAdd did not find any printer");
                    return;
                }
                var discovedPrinters = discoverConfig.Printers.ToList();
                _log.Write(L.LoopAutoAdd, $"Got discovered {discovedPrinters.Count}");

                var printerTable = printerConfig.Printers.ToList();
                _log.Write(L.LoopAutoAdd, $"Got printerTable {printerTable.Count}");

                // Drops hidden printers and those whose IP is already in the table: for BTFS
                // entries the IP is compared with Address.UsbPort, otherwise with
                // Address.Computer; the rest are converted and passed through NoDoubleNames with
                // the current config.
                var possiblePrinters = discovedPrinters
                    .Where(p => !p.Hide)
                    .Where(p => !printerTable.Any(d => d.Address.Backend == BackendType.BTFS ? p.IP.Equals(d.Address.UsbPort) : p.IP.Equals(d.Address.Computer)))
                    .Select(p => p.ToAddPrinter(true, true))
                    .NoDoubleNames(printerConfig)
                    .ToList();

                _log.Write(L.LoopAutoAdd, $"Got add {possiblePrinters.Count}");

                // E.g. existing ids 3 and 7 give 8, but with LastID 10 the first new printer gets
                // 10.
                var nextId = GetHighestPrinterId(printerConfig, discoverConfig);

                _log.Write(L.LoopAutoAdd, $"Got nextId {nextId}");

                foreach (var possiblePrinter in possiblePrinters)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }
                    // Thrown before nextId++ would overflow; the loop in Start catches and logs
                    // it, and nothing from this pass is saved.
                    if (nextId == Int32.MaxValue) throw new ExceedPrinterIdException();
                    possiblePrinter.PrnUIdx = nextId++;
                    printerTable.Add(possiblePrinter); // anhängen
                }

                _log.Write(L.LoopAutoAdd, $"Save printers");

                printerConfig.Printers = printerTable;
                // LastID holds the id after the last one assigned, e.g. ids 10 and 11 leave 12, so
                // a later pass starts no lower even if those printers are removed.
                discoverConfig.AutoAddServiceSettings.LastID = nextId;
                serviceManager.Action(a => a.Data.PrinterConfig = printerConfig);
                findManager.Action(a => a.Data = discoverConfig);
                _log.Write(L.LoopAutoAdd, $"Save printers done");
            }
            finally
            {
                _log.Write(L.LoopAutoAdd, $"Release managers");
                if (findManager != null) _findPrinterManagerFactory.Release(findManager);
                if (serviceManager != null) _serviceManagerFactory.Release(serviceManager);
            }
        }
        private enum L
        {
            LoopAutoAdd,
            Cancel,
            Start,
            Stop,
            Skip,
        }

        private static int GetHighestPrinterId(PrinterConfig printerConf, DiscoverConfig discoverConf)
        {
            // An empty table gives 1 and ignores LastID.
            if (!printerConf.Printers.Any()) return 1;

            var maxPrinterId = printerConf.Printers.Select(p => p.PrnUIdx ?? 0).Max() + 1;
            var lastPrinterId = discoverConf.AutoAddServiceSettings.LastID;

            return (maxPrinterId < lastPrinterId) ? lastPrinterId : maxPrinterId;
        }

        private static TimeSpan OneSecond = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Sleeps in one-second steps so cancellation is noticed within about a second; e.g. 2.5
        /// runs three sleeps (i = 0, 1, 2). Exceptions from Sleep are swallowed.
        /// </summary>
        private static void TryWait(double timeToWait, CancellationToken ct)
        {
            if (timeToWait < 0)
            {
                return;
            }
            for (var i = 0; i < timeToWait; i++)
            {
                if (ct.IsCancellationRequested)
                {
                    break;
                }
                try
                {
                    Thread.Sleep(OneSecond); //Wait to check
                }
                catch (Exception) { }
            }
        }


        private class ExceedPrinterIdException : Exception
        {
            public ExceedPrinterIdException() : base("ERROR_ID_EXCEEDED") { }
        }
    }
}
