/*
 * Builds one configuration backup from the network, service, personal printing, certificate,
 * maintenance, time, logging, SNMP, printer discovery, Strato, security and proxy sources, and
 * restores a backup by pushing its sections back to their owners. Reading assembles the sections
 * live from the other managers and backends, with the security password blanked. Saving does
 * nothing in the internal step and does the whole restore in the external step, which the base
 * runs after the internal one. Sections missing from the backup are mostly reset to a fresh
 * default object rather than left as they are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalroTo.BriteLio.Config.Data.Backend.Certificate;
using DalroTo.BriteLio.Config.Data.Backend.DiscoverPrinter;
using DalroTo.BriteLio.Config.Data.Manager.Interfaces;
using DalroTo.BriteLio.Common.Certificates;
using DalroTo.BriteLio.Transport.Models.Authentication;
using DalroTo.BriteLio.Transport.Models.Certificate;
using DalroTo.BriteLio.Transport.Models.DiscoverPrinter;
using DalroTo.BriteLio.Transport.Models.Maintenance;
using DalroTo.BriteLio.Transport.Models.Network;
using DalroTo.BriteLio.Transport.Models.PersonalPrinting.RequestModel;
using DalroTo.BriteLio.Transport.Models.Service;
using DalroTo.BriteLio.Transport.Models.SNMP;
using DalroTo.BriteLio.Transport.Models.Strato;
using DalroTo.BriteLio.Transport.Models.Time;

namespace DalroTo.BriteLio.Config.Data.Manager
{
    public class BackupDataManager : DataManagerBase<ConfigurationBackup>, IBackupDataManager
    {
        private readonly ICertificateStore _certificateStore;
        private readonly ICertificatesBackupBackend _certBackupBackend;
        private readonly INetworkDataManager _networkDataManager;
        private readonly IServiceDataManager _serviceDataManager;
        private readonly IMaintenanceDataManager _maintenanceDataManager;
        private readonly ITimeDataManager _timeDataManager;
        private readonly ILogManager _logManager;
        private readonly ISnmpAgentManager _snmpAgentManager;
        private readonly ISnmpManagerManager _snmpManager;
        private readonly IInternFindPrinterBackend _findPrinterBackend;
        private readonly IStratoSettingsManager _stratoManager;
        private readonly ISecurityDataManager _securityManager;
        private readonly IPersonalPrintingMappingManager _ppMappingManager;
        private readonly IProxyDataManager _proxyManager;

        public BackupDataManager(INetworkDataManager networkDataManager, IServiceDataManager serviceDataManager, IMaintenanceDataManager maintenanceDataManager, ITimeDataManager timeDataManager, ICertificatesBackupBackend certBackupBackend, ICertificateStore certificateStore, IPersonalPrintingMappingManager ppMappingManager, ILogManager logManager, ISnmpAgentManager snmpAgentManager, ISnmpManagerManager snmpManager, IStratoSettingsManager stratoManager, IInternFindPrinterBackend findPrinterBackend, ISecurityDataManager securityDataManager, IProxyDataManager proxyManager)
        {
            if (networkDataManager == null) throw new ArgumentNullException(nameof(networkDataManager));
            if (serviceDataManager == null) throw new ArgumentNullException(nameof(serviceDataManager));
            if (maintenanceDataManager == null) throw new ArgumentNullException(nameof(maintenanceDataManager));
            if (timeDataManager == null) throw new ArgumentNullException(nameof(timeDataManager));
            if (certBackupBackend == null) throw new ArgumentNullException(nameof(certBackupBackend));
            if (logManager == null) throw new ArgumentNullException(nameof(logManager));
            if (snmpAgentManager == null) throw new ArgumentNullException(nameof(snmpAgentManager));
            if (snmpManager == null) throw new ArgumentNullException(nameof(snmpManager));
            if (stratoManager == null) throw new ArgumentNullException(nameof(stratoManager));
            if (findPrinterBackend == null) throw new ArgumentNullException(nameof(findPrinterBackend));
            if (securityDataManager == null) throw new ArgumentNullException(nameof(securityDataManager));
            if(ppMappingManager == null) throw new ArgumentNullException(nameof(ppMappingManager));
            if (proxyManager == null) throw new ArgumentNullException(nameof(proxyManager));

            _networkDataManager = networkDataManager;
            _serviceDataManager = serviceDataManager;
            _maintenanceDataManager = maintenanceDataManager;
            _timeDataManager = timeDataManager;
            _certBackupBackend = certBackupBackend;
            _ppMappingManager = ppMappingManager;
            _logManager = logManager;
            _snmpManager = snmpManager;
            _snmpAgentManager = snmpAgentManager;
            _findPrinterBackend = findPrinterBackend;
            _stratoManager = stratoManager;
            _securityManager = securityDataManager;
            _certificateStore = certificateStore;
            _proxyManager = proxyManager;
        }

        protected override ConfigurationBackup GetInternData()
        {
            var servdata = _serviceDataManager.GetData();
            // The password is cleared before the section goes into the backup; a restore skips a
            // blank password, so restoring such a backup keeps the current password.
            var securityData =  _securityManager.GetData();
            securityData.Password = "";
            // Every section is read fresh from its owner at call time. Only PPConfig is written,
            // never the PersonalPrinting property that the restore also accepts. Certificates and
            // discovery settings are read straight from their backends instead of through
            // managers.
            return new ConfigurationBackup
            {
                Network = _networkDataManager.GetData(),
                DalroTo = servdata.DalroToConfig,
                PPConfig = _ppMappingManager.GetData(),
                Printer = servdata.PrinterConfig,
                SslConfig = servdata.SslConfig,
                Certificates = _certBackupBackend.LoadData().Certificates,
                Maintenance = _maintenanceDataManager.GetData(),
                Time = _timeDataManager.GetData(),
                Logging = _logManager.GetData(),
                SnmpManager = _snmpManager.GetData(),
                SnmpAgent = _snmpAgentManager.GetData(),
                FindPritner = _findPrinterBackend.LoadData(),
                StratoConfig = _stratoManager.GetData(),
                Security = securityData,
                HttpProxy = _proxyManager.GetData()
            };
        }

        /// <summary>
        /// Left empty because the backup has no store of its own; the whole restore happens in
        /// SetExternData, which the base calls right after this.
        /// </summary>
        protected override void SetInternData(ConfigurationBackup newdata, ConfigurationBackup olddata)
        {
        }

        protected override void SetExternData(ConfigurationBackup newdata, ConfigurationBackup olddata)
        {
            // Certificates are saved from the backup before the service config below is rebuilt
            // from the certificate store's current listing.
            _certBackupBackend.SaveData(newdata);
            _serviceDataManager.Action(action =>
            {
                // No certificate is passed as locked and the config is flagged as having no
                // unconfirmed certificate, so every listed certificate is described the same way.
                var lockedCerts = new string[] { };
                var list = _certificateStore.List();
                var certConfig = new CertificateConfig
                {
                    DescCertificates = list.Select(c => new CertificateDescription(c, lockedCerts)),
                    HasUnconfirmedCertificate = false,
                };
                action.Data.CertificateConfig = certConfig;
                // Missing sections fall back to new default objects, so a backup without them
                // resets these settings instead of keeping the current ones.
                action.Data.DalroToConfig = newdata.DalroTo ?? new DalroToConfig();
                action.Data.PrinterConfig = newdata.Printer ?? new PrinterConfig();
                action.Data.SslConfig = newdata.SslConfig ?? new SslConfig();
            });

            // The logging, time and network managers are called with the uninitialized flag set.
            // In DataManagerBase that starts from a new object instead of loading the current
            // config.
            _logManager.Action(action => action.Data = newdata.Logging ?? new LogConfig(), true);
            _timeDataManager.Action(action => action.Data = newdata.Time ?? new TimeConfig(), true);
            _networkDataManager.Action(action => action.Data = newdata.Network ?? new NetworkConfig(), true);
            // A backup carrying the PersonalPrinting model is converted to the request model
            // first; otherwise the PPConfig section is used, which is the one GetInternData
            // writes.
            var pp = newdata.PersonalPrinting != null ? this._ppMappingManager.ToPpRequestModel(newdata.PersonalPrinting) : newdata.PPConfig;
            _ppMappingManager.Action(action => action.Data = pp ?? new PPRequestModel());
            _snmpManager.Action(action => action.Data = newdata.SnmpManager ?? new SnmpGlobalConfig());
            _snmpAgentManager.Action(action => action.Data = newdata.SnmpAgent ?? new SnmpAgentConfig());
            _stratoManager.Action(action => action.Data = newdata.StratoConfig ?? new StratoConfig());

            // Only IsHidden and, when supplied, the password are restored; a missing security
            // section turns IsHidden off.
            _securityManager.Action(action =>
            {
                action.Data.IsHidden = newdata.Security?.IsHidden ?? false;
                if (!string.IsNullOrWhiteSpace(newdata.Security?.Password))
                {
                    _securityManager.ChangePassword(action, newdata.Security?.Password);
                }
            });
            // Discovery settings bypass a manager and are saved straight to the backend,
            // defaulting to a new DiscoverConfig.
            _findPrinterBackend.SaveData(newdata.FindPritner ?? new DiscoverConfig());
            _proxyManager.Action(action => action.Data = newdata.HttpProxy ?? new ProxyConfig());
        }
    }
}
