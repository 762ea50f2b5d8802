/*
 * Builds a ConfigurationBackup from several data managers and a certificate backup backend, and
 * restores one by writing each section back. GetInternData reads service data once and takes the
 * network, personal printing, maintenance, time and logging sections from their own managers.
 * Restoring happens only in SetExternData, in a fixed order: certificates, then service
 * configuration, then logging, time, network and personal printing. Missing sections in the
 * restored backup are replaced with new default objects rather than left unchanged. Maintenance
 * data is included in backups but is not written back on restore.
 */
using System;
using System.Linq;
using DalroTo.BriteLio.Config.Data.Backend.Certificate;
using DalroTo.BriteLio.Config.Data.Manager;
using DalroTo.BriteLio.Transport.Models.Certificate;
using DalroTo.BriteLio.Transport.Models.Maintenance;
using DalroTo.BriteLio.Transport.Models.Network;
using DalroTo.BriteLio.Transport.Models.PersonalPrinting;
using DalroTo.BriteLio.Transport.Models.Service;
using DalroTo.BriteLio.Transport.Models.Time;

namespace DalroTo.BriteLio.Config.Demo.DemoManager
{
    public class BackupDataManagerDemoMock : DataManagerBase<ConfigurationBackup>, IBackupDataManager
    {
        readonly INetworkDataManager networkDataManager;
        readonly IServiceDataManager serviceDataManager;
        readonly IMaintenanceDataManager maintenanceDataManager;
        readonly ITimeDataManager timeDataManager;
	    /// <summary>
	    /// Used both to read the certificate list for a backup and to write it on restore.
	    /// </summary>
	    readonly ICertificatesBackupBackend certBackupBackend;
	    readonly IDataManager<FollowMeConfig> ppManager;
	    readonly IDataManager<LogConfig> _logManager;

        public BackupDataManagerDemoMock(
            INetworkDataManager networkDataManager,
            IServiceDataManager serviceDataManager,
            IMaintenanceDataManager maintenanceDataManager,
            ITimeDataManager timeDataManager,
            ICertificatesBackupBackend certBackupBackend,
            IDataManager<FollowMeConfig> ppManager,
			IDataManager<LogConfig> logManager
        )
        {
            // Every dependency is checked here so that a missing one fails at construction, not
            // halfway through a backup or restore.
            if (networkDataManager == null) throw new ArgumentNullException("networkDataManager");
            if (serviceDataManager == null) throw new ArgumentNullException("serviceDataManager");
            if (maintenanceDataManager == null) throw new ArgumentNullException("maintenanceDataManager");
            if (timeDataManager == null) throw new ArgumentNullException("timeDataManager");
            if (certBackupBackend == null) throw new ArgumentNullException("certBackupBackend");
            if (ppManager == null) throw new ArgumentNullException("ppManager");
            if (logManager == null) throw new ArgumentNullException("logManager");

            this.networkDataManager = networkDataManager;
            this.serviceDataManager = serviceDataManager;
            this.maintenanceDataManager = maintenanceDataManager;
            this.timeDataManager = timeDataManager;
			this.certBackupBackend = certBackupBackend;
			this.ppManager = ppManager;
			this._logManager = logManager;
        }

        /// <summary>
        /// Service data is read once and then split into the DalroTo, printer, SSL and certificate
        /// sections of the backup.
        /// </summary>
        protected override ConfigurationBackup GetInternData()
        {
            var service = serviceDataManager.GetData();

            return new ConfigurationBackup
            {
                Network = networkDataManager.GetData(),
                DalroTo = service.DalroToConfig,
                PersonalPrinting = ppManager.GetData(),
                Printer = service.PrinterConfig,
                SslConfig = service.SslConfig,
                CertificateConfig = service.CertificateConfig,
                Certificates = certBackupBackend.LoadData().Certificates,
                Maintenance = maintenanceDataManager.GetData(),
                Time = timeDataManager.GetData(),
				Logging = _logManager.GetData()
            };
        }

        /// <summary>
        /// Restore writes nothing here; all work is done in SetExternData.
        /// </summary>
        protected override void SetInternData(ConfigurationBackup newdata, ConfigurationBackup olddata)
        {}

        protected override void SetExternData(ConfigurationBackup newdata, ConfigurationBackup olddata)
        {
            // Save the certificates first, before the service configuration is changed. A backup
            // without certificates restores none.
            newdata.Certificates = newdata.Certificates ?? new CertificateBackup[0];
			// The whole backup object is passed, after its certificate list has been made
			// non-null.
			certBackupBackend.SaveData(newdata);

            // Only this call passes false as the second argument of Action; the four calls below
            // pass true.
            serviceDataManager.Action(action =>
            {
                // Each missing service section is reset to a new default object.
                action.Data.DalroToConfig = newdata.DalroTo ?? new DalroToConfig();
                action.Data.PrinterConfig = newdata.Printer ?? new PrinterConfig();
                action.Data.SslConfig = newdata.SslConfig ?? new SslConfig();

                // Thumbprints are upper-cased on both sides, so a description for "ab12" matches a
                // backed-up certificate "AB12".
                var thumblookup = newdata.Certificates.ToLookup(cb => cb.Thumbprint.ToUpper());

                // A null CertificateConfig keeps the current one, so its descriptions are still
                // filtered against the restored certificates below.
                action.Data.CertificateConfig = newdata.CertificateConfig ?? action.Data.CertificateConfig; 
                // remove all certificate descriptions not present in the transferred data
                action.Data.CertificateConfig.DescCertificates = action.Data.CertificateConfig.DescCertificates.Where(desc => thumblookup.Contains(desc.Thumbprint.ToUpper()));
            }, false);

			// Logging, time, network and personal printing are each replaced whole, with defaults
			// when the backup lacks them.
			_logManager.Action(action => action.Data = newdata.Logging ?? new LogConfig(), true);

            timeDataManager.Action(action => action.Data = newdata.Time ?? new TimeConfig(), true);

            networkDataManager.Action(action => action.Data = newdata.Network ?? new NetworkConfig(), true);

            ppManager.Action(action => action.Data = newdata.PersonalPrinting ?? new FollowMeConfig(), true);
        }
    }
}
