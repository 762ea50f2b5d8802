/*
 * Runs a background loop that keeps adding discovered printers to the printer table. Start cancels
 * any earlier token source, creates a new one and launches TryRun. TryRun calls the
 * AddPrinterToPrintertable action, waits AutoAddInterval seconds and repeats until its token is
 * cancelled or a pass throws. Stop cancels the source and awaits the loop task. Each pass creates
 * its managers through factories and reads the discovery config. Under PrinterBackend.PrinterLock
 * it numbers and saves visible printers missing from the table. It then saves the discovery config
 * with the next id and releases every instance it created.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BriteLio.Common.Logging;
using BriteLio.Config.Data.Backend.Fennovio;
using BriteLio.Config.Data.Backend.DalroTo;
using BriteLio.Config.Data.Commands.Printer;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.DiscoverPrinter;
using BriteLio.Transport.Models.Printing;
using BriteLio.Transport.Models.Service;

namespace BriteLio.Config.Data.Manager.AutoAddPrinter
{
    public class AutoAddService : IAutoAddService
    {
        private readonly ILogHandler _log;
        private readonly ISettings _settings;
        private readonly IFactory<IServiceDataManager> _serviceDataManager;
        private readonly IFactory<IFindPrinterManager> _findPrinterManager;
        private readonly IFactory<IUsbPrinterManager> _usbPrinterManager;
        private readonly IFactory<IFennovioDriverBackend> _fennovioDriverBackend;

        /// <summary>
        /// Task of the running loop. It is null before the first Start, in which case Stop only
        /// cancels and returns.
        /// </summary>
        public Task AddPrinterToPrintertableTask;

        /// <summary>
        /// Shared by the loop and the action. The loop watches the token taken at Start, while the
        /// action reads this property and cancels it when auto-add is off in the config.
        /// </summary>
        public CancellationTokenSource Cts { get; set; } = new();

        /// <summary>
        /// Public and replaceable. The constructor swaps this no-op default for the pass built by
        /// InitializeAddPrinterAction, and TryRun invokes whatever is assigned at each iteration.
        /// </summary>
        public Action AddPrinterToPrintertable = () => { };


        public AutoAddService(ILogService log,
            ISettings settings,
            IFactory<IServiceDataManager> servicemanagerFactory,
            IFactory<IFindPrinterManager> findPrinterManager,
            IFactory<IUsbPrinterManager> usbPrinterManager,
            IFactory<IFennovioDriverBackend> fennovioDriverBackend)
        {
            _settings = settings;
            _log = log.GetHandler<AutoAddService>(this);
            _serviceDataManager = servicemanagerFactory;
            _findPrinterManager = findPrinterManager;
            _usbPrinterManager = usbPrinterManager;
            _fennovioDriverBackend = fennovioDriverBackend;

            AddPrinterToPrintertable = InitializeAddPrinterAction();
        }

        public virtual async Task Stop()
        {
            _log.Debug($"{DateTime.Now:yyyy.MM.dd_HH:mm:ss.fff} AutoAddService-stop-routine. Is cancellation requested by CancellationTokenSource?: {Cts.IsCancellationRequested}");
            // The property pattern also skips a null source, and an already cancelled source is
            // left as it is.
            if (Cts is { IsCancellationRequested: false })
                Cts.Cancel(); // ask the loop to exit

            if (AddPrinterToPrintertableTask is null)
                return;

            try
            {
                // TryRun ends cancelled when its token fires during the delay, so awaiting it
                // throws the TaskCanceledException caught below.
                await AddPrinterToPrintertableTask; // wait for completion
            }
            catch (TaskCanceledException)
            {
                _log.Debug("Auto add Task was already canceled.");
                /* ignore here */
            }

            _log.Debug($"{DateTime.Now:yyyy.MM.dd_HH:mm:ss.fff} AutoAddService-stop-routine has finished waiting.");
        }

        public virtual Task Start()
        {
            _log.Information("AutoAddService Starting");
            // The previous loop is only signalled here, not awaited; Stop is the call that waits
            // for it.
            if (Cts is { IsCancellationRequested: false })
                Cts.Cancel();

            //create a new cancellation token
            Cts = new CancellationTokenSource();

            // run autoadd-service
            AddPrinterToPrintertableTask = TryRun(Cts.Token);

            // TryRun runs synchronously until its first unfinished await. The first pass has
            // therefore already run on the caller's thread when this task is returned. The task
            // completes only when the loop ends.
            return AddPrinterToPrintertableTask;
        }

        private async Task TryRun(CancellationToken ct)
        {
            var stopWatch = new Stopwatch();
            // The loop token is checked only between passes; a pass already running is not
            // interrupted by it.
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    stopWatch.Restart();
                    AddPrinterToPrintertable.Invoke();
                    stopWatch.Stop();

                    _log.Information($"Time spent in Autoadd-Loop for AddPrinterToPrintertable: {
                        stopWatch.Elapsed, -10} secs.");
                }
                catch (Exception e)
                {
                    _log.Error($"{e.Message}\n{e.ToString()}");
                    // After a pass throws, the finally still waits one interval before the break
                    // leaves the loop.
                    break;
                }
                finally
                {
                    // If the token fires during the delay, Task.Delay throws TaskCanceledException
                    // out of this finally. The loop then ends without logging Exiting, and the
                    // task ends cancelled.
                    await Task.Delay(TimeSpan.FromSeconds(_settings.AutoAddInterval), ct);
                }
            }

            _log.Information("Exiting");
        }

        
        /// <summary>
        /// Builds one auto-add pass. The instances are created fresh for each pass and released in
        /// the finally. The pass returns before any save when the find-printer manager can't be
        /// created, when auto-add is off, or when cancellation was seen before the lock.
        /// </summary>
        public Action InitializeAddPrinterAction()
        {
            return (() =>
            {
                _log.Information("Entering AddPrinterToPrintertable");
                // Null until created, so the finally releases only what this pass actually
                // obtained.
                IServiceDataManager tmpSdm = null;
                IFindPrinterManager? tmpFpm = null;
                IFennovioDriverBackend? tmpFennovioBackend = null;
                IUsbPrinterManager? tmpUsbPrinterBackend = null;

                try
                {
                    tmpFpm = _findPrinterManager.Create();
                    // A null manager ends only this pass; the loop keeps running and tries again
                    // at the next interval.
                    if (tmpFpm == null)
                    {
                        _log.Debug("Could not create findPrinterManager.");
                        return;
                    }
                    _log.Information("created managers");

                    var config = tmpFpm.GetData();
                    // Both the discovery config and its auto-add settings must be active. A null
                    // config or null settings count as not configured, so IsActive true with null
                    // AutoAddServiceSettings still leaves.
                    var isNotConfiguredCorrectly = config?.IsActive != true || config?.AutoAddServiceSettings?.IsActive != true;
                    // Read once here. Every later CheckCancellation tests this snapshot, not the
                    // live token, and a missing source counts as cancelled.
                    var alreadyCanceled = Cts?.IsCancellationRequested ?? true;
                    if (isNotConfiguredCorrectly)
                    {
                        // Cancelling the shared source ends TryRun at its next delay, so auto-add
                        // stays off until Start is called again.
                        Cts?.Cancel();
                        _log.Information($"AutoAdd is not enabled because {config?.IsActive ?? false} or {config?.AutoAddServiceSettings?.IsActive ?? false}, leaving the Autoadd-Routine.");
                        return;
                    }

                    if (CheckCancellation(alreadyCanceled))
                        return;

                    tmpFennovioBackend = _fennovioDriverBackend.Create();
                    tmpSdm = _serviceDataManager.Create();
                    tmpUsbPrinterBackend = _usbPrinterManager.Create();

                    if (CheckCancellation(alreadyCanceled))
                        return;

                    //wait until work is done
                    lock (PrinterBackend.PrinterLock)
                    {
                        // Runs under PrinterBackend.PrinterLock, which BackupImportCommand also
                        // takes, so this table edit does not overlap an import's data write.
                        tmpSdm.Action(action =>
                            {
                                var printerConfig = action.Data.PrinterConfig;

                                // The helper's result is used directly as the first new PrnUIdx
                                // and grows by one for each added printer.
                                int id = PrinterSaveCommandHelper.GetHighestPrinterId(printerConfig, config);

                                var printerTable = printerConfig.Printers.ToList();
                                _log.Debug($"{printerTable.Count} - printers in the printertable.");
                                _log.Debug($"{config.Printers.Count} - printers in the discovered.");
                                _log.Debug($"{config.Printers.Count(printer => printer.Hide)} - HIDDEN printers in the discovered.");
                                // A return inside this lambda leaves only the manager action; the
                                // discovery config is still saved after the lock.
                                if (CheckCancellation(alreadyCanceled))
                                    return;

                                // Keeps visible discovered printers whose IP matches no table
                                // entry. A USB-backend entry is compared by its UsbPort and any
                                // other entry by its Computer address, so a printer already known
                                // under either is skipped.
                                var printersToAdd =
                                    config
                                        .Printers
                                        .Where(p => p.Hide == false)
                                        .Where(printer => printerTable.Any(p =>
                                        p.Address.Backend == BackendType.Usb ?
                                        printer.IP.Equals(p.Address.UsbPort)
                                        : printer.IP.Equals(p.Address.Computer)) == false)
                                        .Select(p => PrinterSaveCommandHelper.ToAddPrinter(p, true, true))
                                        .ToList();
                                
                                if (CheckCancellation(alreadyCanceled))
                                    return;

                                //new printer ids are needed
                                foreach (var printer in printersToAdd)
                                {
                                    if (CheckCancellation(alreadyCanceled))
                                        return;

                                    // Checked before assigning, so id never wraps past
                                    // int.MaxValue. The exception leaves the manager action before
                                    // anything is stored.
                                    if (id == int.MaxValue)
                                        throw new ExceedPrinterIdException();

                                    // Example: id starts at 5 and two printers are added. They get
                                    // 5 and 6, and id ends at 7, which is the value stored as
                                    // LastID below.
                                    printer.PrnUIdx = id;
                                    id++;
                                }
                                
                                if (CheckCancellation(alreadyCanceled))
                                    return;

                                // The helper receives the numbered printers, the find-printer
                                // manager and both backends, and its result replaces the table's
                                // printer list.
                                printerConfig.Printers = PrinterSaveCommandHelper.AddPrinters(printersToAdd, printerConfig,
                                                                                            tmpFpm, tmpUsbPrinterBackend, tmpFennovioBackend);
                                _log.Debug($"{DateTime.Now:yyyy.MM.dd_HH:mm:ss.fff}" +
                                            $" Done enumerating/autoadding new printers. The list holds {printerTable.Count} printers now.");

                                if (CheckCancellation(alreadyCanceled))
                                    return;

                                //atleast we save the lastId used here --> preventing of reusing mXXXX-numbers
                                config.AutoAddServiceSettings.LastID = id;
                                action.Data.PrinterConfig = printerConfig;

                            }, uninitialized: false);
                    }

                    _log.Debug($"save the new printer-list");
                    // Saved outside the lock and after the table edit, carrying the LastID set
                    // above. This also runs when the manager action returned early.
                    tmpFpm.Action(action => action.Data = config, uninitialized: false);

                }
                catch (Exception e)
                {
                    // Failures in the try block are logged and swallowed, so they never reach
                    // TryRun's catch and the loop goes on at the next interval.
                    _log.Error($"{e.Message}\n{e.ToString()}");
                }
                finally
                {
                    // Each created instance goes back to the factory that made it, also after an
                    // early return or an exception.
                    if (tmpSdm != null)
                        _serviceDataManager.Release(tmpSdm);
                    if (tmpFpm != null)
                        _findPrinterManager.Release(tmpFpm);
                    if (tmpUsbPrinterBackend != null)
                        _usbPrinterManager.Release(tmpUsbPrinterBackend);
                    if (tmpFennovioBackend != null)
                        _fennovioDriverBackend.Release(tmpFennovioBackend);
                    _log.Debug("EOL for AddPrinterToPrintertable, releasing printerBackendData, findPrinterManager, fennovioDriverBackend.");
                }
            });
        }
        
        /// <summary>
        /// Only logs and returns its argument, which is the snapshot taken at the start of the
        /// pass.
        /// </summary>
        private bool CheckCancellation(bool isCancellationRequested)
        {
            if (isCancellationRequested)
            {
                _log.Information("AutoAdd was activly cancelled via a cancellationtoken-event.");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Thrown when new printer ids would pass int.MaxValue; the pass's catch logs its message.
        /// </summary>
        private class ExceedPrinterIdException : Exception
        {
            public ExceedPrinterIdException() : base("ERROR_ID_EXCEEDED")
            {
            }
        }
    }
}
