/*
 * Builds a configuration backup by reading each settings group from its manager or backend, and
 * restores such a backup into them. GetInternalData collects the groups and encrypts the WLAN and
 * personal printing passwords. A restore runs through SetExternalData: CheckVersion rejects newer
 * backups, the product variant is read from the Maintenance flags and must match the running
 * variant, then the shared groups are restored, then the groups for that variant, and finally the
 * USB port migration runs. Each group is written through a TryRestore overload, which stores a
 * failure in _restoreErrors instead of stopping, and HandleErrors throws all stored failures
 * together at the end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using BriteLio.Common;
using BriteLio.Common.Certificates;
using BriteLio.Common.Logging;
using BriteLio.Config.Data.Backend;
using BriteLio.Config.Data.Backend.Certificate;
using BriteLio.Config.Data.Backend.ezeepGateway;
using BriteLio.Config.Data.Backend.FindPrinter;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.Authentication;
using BriteLio.Transport.Models.Certificate;
using BriteLio.Transport.Models.DiscoverPrinter;
using BriteLio.Transport.Models.EzeepHubGateway;
using BriteLio.Transport.Models.Maintenance;
using BriteLio.Transport.Models.Network;
using BriteLio.Transport.Models.PersonalPrinting.RequestModel;
using BriteLio.Transport.Models.Printing;
using BriteLio.Transport.Models.SNMP;
using BriteLio.Transport.Models.Service;
using BriteLio.Transport.Models.Strato;
using BriteLio.VersionSupport;
using BriteLio.Transport.Models.Time;
using BriteLio.Transport.Models.EAP;
using BriteLio.Config.Data.Manager.AutoAddPrinter;

namespace BriteLio.Config.Data.Manager
{
    /// <summary>
    /// Acts as a data manager whose stored value is a whole ConfigurationBackup, assembled from and
    /// written back to many other managers and backends.
    /// </summary>
    public class BackupDataManager : DataManagerBase<ConfigurationBackup>, IBackupDataManager
    {
        private readonly ICertificatesBackupBackend _certBackupBackend;
        private readonly ICertificateStore _certificateStore;
        private readonly IInternFindPrinterBackend _findPrinterBackend;
        /// <summary>
        /// Shared by one restore. SetExternalData clears it, the TryRestore overloads add to it,
        /// and HandleErrors reads it.
        /// </summary>
        private readonly List<Exception> _restoreErrors = new List<Exception>();
        private readonly ILogManager _logManager;
        private readonly IMaintenanceDataManager _maintenanceDataManager;
        private readonly INetworkDataManager _networkDataManager;
        private readonly IWlanManager _wlanManager;
        private readonly IPersonalPrintingMappingManager _ppMappingManager;
        private readonly IProxyDataManager _proxyManager;
        /// <summary>
        /// Holds the gateway enabled flag, which the backup stores as IsEzhubGWEnabled.
        /// </summary>
        private readonly IEzeepGatewayBackend _dalrotiaGateway;
        /// <summary>
        /// Holds the refresh token and connector ID that go into the backup. After those are
        /// restored, it is also asked to reconnect.
        /// </summary>
        private readonly IEzeepManager _dalrotia;
        private readonly IAutoAddService _autoAddService;
        private readonly ISecurityDataManager _securityManager;
        private readonly IServiceDataManager _serviceDataManager;
        private readonly ISnmpAgentManager _snmpAgentManager;
        private readonly ISnmpManagerManager _snmpManager;
        private readonly IStratoSettingsManager _stratoManager;
        private readonly ITimeDataManager _timeDataManager;
        /// <summary>
        /// Run once at the end of SaveFor, after every variant step has been attempted.
        /// </summary>
        private readonly IUsbPortMigration _usbPortMigration;
        private readonly ILogHandler _logging;

        /// <summary>
        /// Null managers and backends are rejected here, so the backup and restore code can call
        /// them without further checks. The logging handler is created last, from logService.
        /// </summary>
        public BackupDataManager(INetworkDataManager networkDataManager,
            IWlanManager wlanManager,
            IServiceDataManager serviceDataManager,
            IMaintenanceDataManager maintenanceDataManager,
            ITimeDataManager timeDataManager,
            ICertificatesBackupBackend certBackupBackend,
            ICertificateStore certificateStore,
            IPersonalPrintingMappingManager ppMappingManager,
            ILogManager logManager,
            ISnmpAgentManager snmpAgentManager,
            ISnmpManagerManager snmpManager,
            IStratoSettingsManager stratoManager,
            IInternFindPrinterBackend findPrinterBackend,
            ISecurityDataManager securityDataManager,
            IProxyDataManager proxyManager,
            IEzeepGatewayBackend dalrotiaGateway,
            IEzeepManager dalrotiaManager,
            IAutoAddService autoAddService,
            IUsbPortMigration usbPortMigration,
            ILogService logService)
        {
            _networkDataManager = networkDataManager ?? throw new ArgumentNullException(nameof(networkDataManager));
            _wlanManager = wlanManager ?? throw new ArgumentNullException(nameof(wlanManager));
            _serviceDataManager = serviceDataManager ?? throw new ArgumentNullException(nameof(serviceDataManager));
            _maintenanceDataManager = maintenanceDataManager ?? throw new ArgumentNullException(nameof(maintenanceDataManager));
            _timeDataManager = timeDataManager ?? throw new ArgumentNullException(nameof(timeDataManager));
            _certBackupBackend = certBackupBackend ?? throw new ArgumentNullException(nameof(certBackupBackend));
            _logManager = logManager ?? throw new ArgumentNullException(nameof(logManager));
            _snmpManager = snmpManager ?? throw new ArgumentNullException(nameof(snmpManager));
            _snmpAgentManager = snmpAgentManager ?? throw new ArgumentNullException(nameof(snmpAgentManager));
            _findPrinterBackend = findPrinterBackend ?? throw new ArgumentNullException(nameof(findPrinterBackend));
            _stratoManager = stratoManager ?? throw new ArgumentNullException(nameof(stratoManager));
            _securityManager = securityDataManager ?? throw new ArgumentNullException(nameof(securityDataManager));
            _certificateStore = certificateStore ?? throw new ArgumentNullException(nameof(certificateStore));
            _ppMappingManager = ppMappingManager ?? throw new ArgumentNullException(nameof(ppMappingManager));
            _proxyManager = proxyManager ?? throw new ArgumentException(nameof(proxyManager));
            _dalrotiaGateway = dalrotiaGateway ?? throw new ArgumentNullException(nameof(dalrotiaGateway));
            _dalrotia = dalrotiaManager ?? throw new ArgumentNullException(nameof(dalrotiaManager));
            _proxyManager = proxyManager ?? throw new ArgumentNullException(nameof(proxyManager));
            _autoAddService = autoAddService ?? throw new ArgumentNullException(nameof(autoAddService));
            _usbPortMigration = usbPortMigration ?? throw new ArgumentNullException(nameof(usbPortMigration));


            _logging = logService.GetHandler<BackupDataManager>(this);
        }

        /// <summary>
        /// WLAN and personal printing passwords are stored encrypted. A missing Dalrotia or gateway
        /// config leaves the token, the connector ID and the gateway flag null. Restore maps a null
        /// gateway flag to a per-variant default.
        /// </summary>
        protected override ConfigurationBackup GetInternalData()
        {
            // Read once because three backup groups come from this service config: DalroTo,
            // printer and SSL.
            var serviceConfig = _serviceDataManager.GetData();
            // Can be null. The ?. accesses below then leave the token and the connector ID null.
            var dalrotiaConfig = _dalrotia.GetData();
            var configData = new ConfigurationBackup()
            {
                Network = _networkDataManager.GetData(),
                Wlan = WlanManager.EncryptPasswordForBackup(_wlanManager.GetData()),
                DalroTo = serviceConfig.DalroToConfig,
                PPConfig = PersonalPrintingMappingManager.EncryptPasswordForBackup(_ppMappingManager.GetData()),
                Printer = serviceConfig.PrinterConfig,
                SslConfig = serviceConfig.SslConfig,
                Certificates = _certBackupBackend.LoadData().Certificates,
                Maintenance = _maintenanceDataManager.GetData(),
                Time = _timeDataManager.GetData(),
                Logging = _logManager.GetData(),
                SnmpManager = _snmpManager.GetData(),
                SnmpAgent = _snmpAgentManager.GetData(),
                Findprinter = _findPrinterBackend.LoadData(),
                StratoConfig = _stratoManager.GetData(),
                Security = _securityManager.GetData(),
                HttpProxy = _proxyManager.GetData(),
                IsEzhubGWEnabled = _dalrotiaGateway.LoadData()?.Enabled,
                EzeepRefreshToken = dalrotiaConfig?.RefreshToken,
                EzeepConnectorID = dalrotiaConfig?.ConnectorId
            };
            return configData;
        }

        /// <summary>
        /// Left empty. The restore writes into the other managers from SetExternalData instead.
        /// </summary>
        protected override void SetInternalData(ConfigurationBackup newData, ConfigurationBackup oldData)
        {
        }

        protected override void SetExternalData(ConfigurationBackup newData, ConfigurationBackup oldData)
        {
            // Clearing first keeps failures from an earlier restore on this instance out of this
            // restore's result.
            _restoreErrors.Clear();
            // Runs before the variant check or any write, so a rejected backup changes nothing.
            CheckVersion(newData, oldData);

            var theme = GetThemeFromConfig(newData);

            // Failed groups are only collected during this call. One broken group does not stop
            // the groups after it.
            SaveFor(theme, newData);

            // Throws only after every group has been attempted, so a partial restore reports all
            // of its failures at once.
            HandleErrors();
        }

        private void HandleErrors()
        {
            // No recorded failures means the restore counts as successful and the method returns
            // normally.
            if (!_restoreErrors.Any())
            {
                return;
            }

            // Bundles every recorded failure into one exception. Null entries are filtered out.
            throw new AggregateException(_restoreErrors.Where(e => e != null));
        }

        private Theme GetThemeFromConfig(ConfigurationBackup newData)
        {
            // Dalrotia is tested before Fennovio, so a backup with both flags counts as Dalrotia. A
            // missing Maintenance section or no flag set falls back to DalroTo.
            if (newData?.Maintenance?.IsEzeep == true)
            {
                return Theme.Ezeep;
            }
            else if (newData?.Maintenance?.IsFennovio == true)
            {
                // Example: IsEzeep null and IsFennovio true gives Fennovio. Both null gives
                // DalroTo.
                return Theme.Fennovio;
            }
            else
            {
                return Theme.DalroTo;
            }
        }

        /// <summary>
        /// Checks that the backup's variant matches the running variant, then restores the shared
        /// groups, then the groups for that variant.
        /// </summary>
        private void SaveFor(Theme theme, ConfigurationBackup newData)
        {
            // Example: a backup with IsFennovio set, restored where Global.THEME is DalroTo,
            // throws here before any group is written.
            if (Global.THEME != theme)
            {
                throw new ValidationException(new ValidationResult("ERROR_RESTORE_INVALID"), null, null);
            }

            // The Dalrotia and Fennovio variants restore no EAP settings. The reset comes before
            // SaveCommon, which saves the network group.
            if ((theme == Theme.Dalrotia || theme == Theme.Fennovio) && newData?.Network != null)
            {
                newData.Network.Eap = new EapConfig();
            }

            // Shared groups go first. The variant methods after this call can write a group again;
            // each of them restores DiscoverConfig a second time.
            SaveCommon(newData);

            switch (theme)
            {
                case Theme.Ezeep:
                    SaveForDalrotia(newData);
                    break;

                case Theme.Fennovio:
                    SaveForFennovio(newData);
                    break;

                case Theme.DalroTo:
                    SaveForDalroTo(newData);
                    break;

                default:
                    // GetThemeFromConfig returns only the three values handled above, so this
                    // branch is reached only for another theme value.
                    throw new ValidationException(new ValidationResult("ERROR_RESTORE_INVALID"), null, null);
            }

            // Runs even when some groups failed, because TryRestore only records failures. It does
            // not run when the variant check throws.
            _usbPortMigration.Run();
        }

        /// <summary>
        /// Restores the service config, personal printing, proxy, find printer, connector and
        /// gateway settings for this variant.
        /// </summary>
        private void SaveForDalrotia(ConfigurationBackup newData)
        {
            _logging.Debug("Start backed up data handling for: Dalrotia-Theme.");

            TryRestore<ServiceConfig>(_serviceDataManager, action =>
                {
                    // Each certificate now in the store is listed with an empty string array.
                    // SaveCommon's certificate step runs before this.
                    var certs = _certificateStore.List().Select(c => new CertificateDescription(c, Array.Empty<string>()));

                    // The certificate config is rebuilt from the store and not taken from the
                    // backup, and it is marked as having no unconfirmed certificate.
                    action.Data.CertificateConfig = new CertificateConfig
                    {
                        DescCertificates = certs,
                        HasUnconfirmedCertificate = false
                    };
                    // The DalroTo connection is always switched off for this variant. Only the
                    // log level and a non-blank adjust username are taken over from the backup.
                    action.Data.DalroToConfig = new DalroToConfig { Con = new DalroToConConfig { IsActive = false } };
                    if (newData?.DalroTo?.LogLevel != null)
                    {
                        action.Data.DalroToConfig.LogLevel = newData.DalroTo.LogLevel;
                    }

                    if (!string.IsNullOrWhiteSpace(newData?.DalroTo?.Def?.AdjustUsername))
                    {
                        action.Data.DalroToConfig.Def.AdjustUsername =
                            newData.DalroTo.Def.AdjustUsername;
                    }

                    // A missing printer or SSL section in the backup becomes a fresh default
                    // object.
                    action.Data.PrinterConfig = newData?.Printer ?? new PrinterConfig();
                    action.Data.SslConfig = newData?.SslConfig ?? new SslConfig();
                    // Print certificates and their use flags are cleared, so the restored SSL
                    // config points at no print certificate in this variant.
                    action.Data.SslConfig.RootPrintCertificate = null;
                    action.Data.SslConfig.ClientPrintCertificate = null;
                    action.Data.SslConfig.UseRootPrintCertificate = false;
                    action.Data.SslConfig.UseClientPrintCertificate = false;
                }
            );

            // The PersonalPrinting section, when present, is converted with ToPpRequestModel and
            // takes priority. Otherwise PPConfig is used as stored.
            var pp = newData?.PersonalPrinting != null ? _ppMappingManager.ToPpRequestModel(newData?.PersonalPrinting) : newData?.PPConfig;
            // Decryption reverses the EncryptPasswordForBackup step in GetInternalData. With no
            // personal printing data at all, an empty model is restored.
            TryRestore<PPRequestModel>(_ppMappingManager, action => { action.Data = PersonalPrintingMappingManager.DecryptPasswordForRestore(pp ?? new PPRequestModel()); }
            );

            TryRestore<ProxyConfig>(_proxyManager, action => { action.Data = newData?.HttpProxy ?? new ProxyConfig(); }
            );

            // The backend overload saves the object directly instead of editing the current data
            // through an action.
            TryRestore<DiscoverConfig>(_findPrinterBackend, newData?.Findprinter ?? new DiscoverConfig());
            // The connector is restored before the gateway flag. It is skipped when the backup has
            // neither a token nor an ID.
            TryRestoreDalrotiaConnector(newData);
            // A missing gateway flag means enabled for this variant. Fennovio and DalroTo treat a
            // missing flag as disabled.
            TryRestore<EzeepHubGatewayBase>(_dalrotiaGateway, new EzeepHubGatewayBase { Enabled = newData?.IsEzhubGWEnabled ?? true });
            _logging.Debug("Finished backed up data handling for: dalrotia-Theme.");
        }

        /// <summary>
        /// This variant restores only the service config, the find printer settings and the gateway
        /// flag. It does not restore personal printing, proxy, the _stratoManager settings or the
        /// connector.
        /// </summary>
        private void SaveForFennovio(ConfigurationBackup newData)
        {
            _logging.Debug("Start backed up data handling for: Fennovio-Theme.");

            TryRestore<ServiceConfig>(_serviceDataManager, action =>
                {
                    var certs = _certificateStore.List().Select(c => new CertificateDescription(c, Array.Empty<string>()));

                    action.Data.CertificateConfig = new CertificateConfig
                    {
                        DescCertificates = certs,
                        HasUnconfirmedCertificate = false
                    };
                    // Unlike the Dalrotia path, no log level or adjust username is taken over. The
                    // DalroTo settings are just a default object with the connection off.
                    action.Data.DalroToConfig = new DalroToConfig { Con = new DalroToConConfig { IsActive = false } };
                    action.Data.PrinterConfig = newData?.Printer ?? new PrinterConfig();
                    action.Data.SslConfig = newData?.SslConfig ?? new SslConfig();
                    action.Data.SslConfig.RootPrintCertificate = null;
                    action.Data.SslConfig.ClientPrintCertificate = null;
                    action.Data.SslConfig.UseRootPrintCertificate = false;
                    action.Data.SslConfig.UseClientPrintCertificate = false;
                }
            );

            TryRestore<DiscoverConfig>(_findPrinterBackend, newData?.Findprinter ?? new DiscoverConfig());
            // A missing gateway flag means disabled here, unlike Dalrotia where it means enabled.
            TryRestore<EzeepHubGatewayBase>(_dalrotiaGateway, new EzeepHubGatewayBase { Enabled = newData?.IsEzhubGWEnabled ?? false });
            _logging.Debug("Finished backed up data handling for: Fennovio-Theme.");
        }

        /// <summary>
        /// Restores the widest set of groups. It is the only variant that also restores the
        /// _stratoManager settings.
        /// </summary>
        private void SaveForDalroTo(ConfigurationBackup newData)
        {
            _logging.Debug("Start backed up data handling for: DalroTo-Theme.");
            TryRestore<ServiceConfig>(_serviceDataManager, action =>
                {
                    var certs = _certificateStore.List().Select(c => new CertificateDescription(c, Array.Empty<string>()));

                    action.Data.CertificateConfig = new CertificateConfig
                    {
                        DescCertificates = certs,
                        HasUnconfirmedCertificate = false
                    };
                    // This variant takes DalroTo, printer and SSL settings from the backup
                    // unchanged, print certificates included.
                    action.Data.DalroToConfig = newData.DalroTo ?? new DalroToConfig();
                    action.Data.PrinterConfig = newData.Printer ?? new PrinterConfig();
                    action.Data.SslConfig = newData.SslConfig ?? new SslConfig();
                }
            );

            // The same priority rule applies as in SaveForDalrotia: a converted PersonalPrinting
            // section wins over PPConfig.
            var pp = newData.PersonalPrinting != null ? _ppMappingManager.ToPpRequestModel(newData.PersonalPrinting) : newData.PPConfig;
            TryRestore<PPRequestModel>(_ppMappingManager,
                action => { action.Data = PersonalPrintingMappingManager.DecryptPasswordForRestore(pp ?? new PPRequestModel()); }
            );
            TryRestore<ProxyConfig>(_proxyManager, action => { action.Data = newData.HttpProxy ?? new ProxyConfig(); });
            // Only this variant path writes these settings. A backup without them restores a
            // default StratoConfig.
            TryRestore<StratoConfig>(_stratoManager, action => { action.Data = newData.StratoConfig ?? new StratoConfig(); });
            
            TryRestore<DiscoverConfig>(_findPrinterBackend, newData.Findprinter ?? new DiscoverConfig());
            // The connector is restored before the gateway flag, in the same order as in the
            // Dalrotia path.
            TryRestoreDalrotiaConnector(newData);
            // As in Fennovio, a missing gateway flag is restored as disabled.
            TryRestore<EzeepHubGatewayBase>(_dalrotiaGateway, new EzeepHubGatewayBase { Enabled = newData.IsEzhubGWEnabled ?? false });
            _logging.Debug("Finished backed up data handling for: DalroTo-Theme.");
        }

        /// <summary>
        /// Restores the groups every variant shares. Certificates come first, and the variant
        /// methods later read the certificate store.
        /// </summary>
        private void SaveCommon(ConfigurationBackup newData)
        {
            _logging.Debug("Start backed up data handling for: All themes.");
            TryRestore(_certBackupBackend, newData);
            // The true argument is passed as manager.Action's uninitialized parameter. This is
            // done for logging, time, network and WLAN; the other groups use false.
            TryRestore<LogConfig>(_logManager, action => { action.Data = newData.Logging ?? new LogConfig(); }, true);
            // The whole Ntp object is replaced with one that carries only the server, so other NTP
            // fields get TimeNtpConfig defaults. A missing Time section gives a null server.
            TryRestore<TimeConfig>(_timeDataManager, action => { action.Data.Ntp = new TimeNtpConfig { Server = newData?.Time?.Ntp?.Server }; }, true);
            TryRestore<NetworkConfig>(_networkDataManager, action => { action.Data = newData.Network ?? new NetworkConfig(); }, true);
            // Reverses the password encryption done in GetInternalData. A missing WLAN section
            // restores an empty WlanConfig.
            TryRestore<WlanConfig>(_wlanManager, action => { action.Data = WlanManager.DecryptPasswordForRestore(newData.Wlan ?? new WlanConfig()); },
                true);

            TryRestore<SnmpGlobalConfig>(_snmpManager, action => { action.Data = newData.SnmpManager ?? new SnmpGlobalConfig(); });
            TryRestore<SnmpAgentConfig>(_snmpAgentManager, action => { action.Data = newData.SnmpAgent ?? new SnmpAgentConfig(); });

            // IsHidden defaults to false. A non-blank stored hash is copied as is. Otherwise a
            // non-blank plain password is set through ChangePassword. When both are blank, the
            // current password is kept.
            TryRestore<SecurityConfig>(_securityManager, action =>
                {
                    action.Data.IsHidden = newData.Security?.IsHidden ?? false;
                    if (!string.IsNullOrWhiteSpace(newData.Security?.HashedPassword))
                    {
                        action.Data.HashedPassword = newData.Security.HashedPassword;
                    }
                    else if (!string.IsNullOrWhiteSpace(newData.Security?.Password))
                    {
                        _securityManager.ChangePassword(action, newData.Security.Password);
                    }
                }
            );
            // Find printer settings are written here and again in each variant method, with the
            // same value each time.
            TryRestore<DiscoverConfig>(_findPrinterBackend, newData?.Findprinter ?? new DiscoverConfig());
            _logging.Debug("Finished backed up data handling for: All themes.");
        }

        /// <summary>
        /// VersionComparer compares the backup with the current data. A positive result rejects the
        /// backup; zero or negative lets the restore go on.
        /// </summary>
        public void CheckVersion(ConfigurationBackup newData, ConfigurationBackup oldData)
        {
            _logging.Debug("Going to check versions.");
            int versionResult = VersionComparer.Compare(newData, oldData);

            _logging.Debug($"CheckVersions got this result: {versionResult}");
            if (versionResult > 0)
            {
                // Thrown outside TryRestore, so it ends the restore at once and is not added to
                // _restoreErrors.
                throw new ValidationException("ERROR_UPDATE_AVAIBLE");
            }
        }

        /// <summary>
        /// Passes the edit and the uninitialized flag to manager.Action. Success is logged at
        /// Information level. A failure is logged at Debug level with its message and stack trace,
        /// then recorded instead of rethrown.
        /// </summary>
        private void TryRestore<T>(IDataManager<T> manager, Action<IDataManagerAction<T>> action, bool uninitialized = false)
            where T : Transport.Models.ModelBase
        {
            try
            {
                manager.Action(action, uninitialized);
                _logging.Information(new { Info = manager.GetType().Name, Status = "success" });
            }
            catch (Exception e)
            {
                _logging.Debug(new { Info = manager.GetType().Name, Status = "failed", e.Message, e.StackTrace });
                _restoreErrors.Add(e);
            }
        }

        /// <summary>
        /// Saves a complete object through the backend with no edit callback. Its failure is logged
        /// at Information level, unlike the manager overload, and recorded the same way.
        /// </summary>
        private void TryRestore<T>(IDataBackend<T> backend, T data) where T : Transport.Models.ModelBase, new()
        {
            try
            {
                backend.SaveData(data);
                _logging.Information(new { Info = backend.GetType().Name, Status = "success" });
            }
            catch (Exception e)
            {
                _logging.Information(new { Info = backend.GetType().Name, Status = "failed", e.Message, e.StackTrace });
                _restoreErrors.Add(e);
            }
        }

        private void TryRestoreDalrotiaConnector(ConfigurationBackup newData)
        {
            // Skipped only when both the token and the ID are blank. If either one is present,
            // both are written, including the blank one.
            if(string.IsNullOrWhiteSpace(newData.EzeepRefreshToken) && string.IsNullOrWhiteSpace(newData.EzeepConnectorID))
            {
                _logging.Warning("skip TryRestoreDalrotiaConnector, because no data is available.");
                return;
            }

            TryRestore(_dalrotia, action =>
                {
                    action.Data.RefreshToken = newData.EzeepRefreshToken;
                    action.Data.ConnectorId = newData.EzeepConnectorID;
                }
            );

            // Blocks until the reconnect finishes. It runs even if the TryRestore above failed. It
            // is not wrapped in TryRestore, so an exception from the reconnect ends the restore,
            // and the later steps and HandleErrors do not run.
            _dalrotia.TryReconnect(_serviceDataManager).Wait();
        }
    }
}
