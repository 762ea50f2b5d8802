/*
 * Restores a configuration backup through the backup data manager. Execute stops the auto-add
 * service and blocks until its loop ends. It then writes the backup under
 * PrinterBackend.PrinterLock, marks the external-printer cache outdated and restarts auto-add.
 * Instances come from Prepare, because the constructor is protected. The base gets uninitialized
 * true and a 130-second timeout.
 */
using System;
using System.Threading;
using BriteLio.Common.Logging;
using BriteLio.Config.Data.Backend.FindPrinter;
using BriteLio.Config.Data.Backend.DalroTo;
using BriteLio.Config.Data.Manager.AutoAddPrinter;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.Maintenance;
using BriteLio.Transport.Models.Service;

namespace BriteLio.Config.Data.Commands.System
{
    public class BackupImportCommand : ManagerCommandBase<ConfigurationBackup, ConfigurationBackup>
    {
        private IAutoAddService _autoAddService;
        private IFindExternalPrinter _findExternalPrinter;
        private ILogHandler _log;

        /// <summary>
        /// Protected, so outside code goes through Prepare, which only logs and forwards these
        /// arguments.
        /// </summary>
        protected BackupImportCommand(IBackupDataManager manager, 
                                    IAutoAddService autoAddService, 
                                    IFindExternalPrinter findExternalPrinter, 
                                    ConfigurationBackup input,
                                    ILogService log)
            : base(manager, input, true, TimeSpan.FromSeconds(130))
        {
            _autoAddService = autoAddService;
            _findExternalPrinter = findExternalPrinter;
            _log = log.GetHandler(typeof(BackupImportCommand));
        }

        public static ICommand Prepare(IBackupDataManager manager, 
                                    IAutoAddService autoAddService, 
                                    IFindExternalPrinter findExternalPrinter, 
                                    ConfigurationBackup input,
                                    ILogService log)
        {
            
            log.GetHandler(typeof(BackupImportCommand)).Debug("Just entered 'Prepare' of BackupImportcommand");
            return new BackupImportCommand(manager, autoAddService, findExternalPrinter, input, log);
        }

        public override void Execute(CancellationToken ct)
        {
            _log.Debug("Going to stop the AutoAddservice directly.");
            // Wait blocks until Stop has awaited the loop task, so no auto-add pass can edit the
            // printer table while the backup replaces the data.
            _autoAddService.Stop().Wait();

            // The same lock AutoAddService holds around its printer-table edit.
            lock (PrinterBackend.PrinterLock)
            {
                base.Execute(ct);
            }
           
            // Called only after the backup is written, so the cache is marked outdated against the
            // restored data.
            _findExternalPrinter.MakePrintercacheBeOutdated();

            // Not awaited. The returned task runs until the next Stop, and the first auto-add pass
            // has already run by the time Start returns.
            _autoAddService.Start();
        }

        protected override void Change(IDataManagerAction<ConfigurationBackup> action)
        {
            // A null backup throws here, inside the manager's action, before any data is replaced.
            if (Input == null)
                throw new InvalidOperationException("Call Prepare() first");

            action.Data = Input;
        }
    }
}
