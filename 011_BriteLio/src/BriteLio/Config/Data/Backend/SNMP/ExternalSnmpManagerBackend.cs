/*
 * Applies the SNMP manager settings to the snmpd daemon. A write first regenerates the snmpd
 * config file. It combines the manager settings with the agent, printer, maintenance and network
 * data loaded from their backends. It then stops or restarts snmpd according to which agent
 * versions are enabled. Reading is not supported and returns null.
 */
#region Using Directives

using BriteLio.Common.Logging;
using BriteLio.Config.File.Writer;
using BriteLio.Config.Hosting;
using BriteLio.Config.Data.Backend.Maintenance;
using BriteLio.Config.Data.Backend.Network;
using BriteLio.Config.Data.Backend.Service;
using System;
using BriteLio.Transport.Models.SNMP;


#endregion

namespace BriteLio.Config.Data.Backend.SNMP
{
    public class ExternalSnmpManagerBackend : DataBackendBase<SnmpGlobalConfig>, IExternalSnmpManagerBackend
    {
        #region Private Fields

        private readonly IHost _host;
        private readonly ISettings _settings;
        private readonly IInternalPrinterBackend _printerBackend;
        private readonly IInternalSnmpAgentBackend _snmpAgentBackend;
        private readonly IInternMaintenanceDataBackend _maintenanceBackend;
        private readonly IInternalNetworkDataBackend _networkBackend;
        /// <summary>
        /// Created for this type; it logs the disabled case.
        /// </summary>
        private readonly ILogHandler _loghandler;

        #endregion

        #region Constructors

        public ExternalSnmpManagerBackend(IHost host, ISettings settings, IInternalPrinterBackend printerBackend, IInternalSnmpAgentBackend snmpAgentBackend, IInternMaintenanceDataBackend maintenanceBackend, IInternalNetworkDataBackend networkBackend, ILogService logService)
        {
            _host = host;
            _settings = settings;
            _printerBackend = printerBackend;
            _snmpAgentBackend = snmpAgentBackend;
            _maintenanceBackend = maintenanceBackend;
            _networkBackend = networkBackend;
            _loghandler = logService.GetHandler<ExternalSnmpManagerBackend>(this);
        }

        #endregion

        #region Methods

        protected override SnmpGlobalConfig GetData()
        {
            return null;
        }

        /// <summary>
        /// The agent config is loaded twice, once while writing the file and once for the restart
        /// decision. A null agent backend falls back to a new SnmpAgentConfig.
        /// </summary>
        protected override void SetData(SnmpGlobalConfig snmpGlobalConfig)
        {
            SaveConfigToSnmp(snmpGlobalConfig);
            TryRestartDaemon(_snmpAgentBackend?.LoadData() ?? new SnmpAgentConfig());
        }

        #endregion

        #region Private Methods

        private void SaveConfigToSnmp(SnmpGlobalConfig snmpGlobalConfig)
        {
            var path = _settings.SnmpdPath;
            var snmpAgent = _snmpAgentBackend?.LoadData();
            // A null agent config, or one with neither V1 nor V3 enabled, empties the config file
            // instead of deleting it and skips loading the other backends.
            if (snmpAgent?.V1Enabled != true && snmpAgent?.V3Enabled != true)
            {
                _loghandler.Debug("SNMP: disabled");
                _host.FileSystem.WriteAllText(path, string.Empty);
                return;
            }

            // Printers is null when the printer backend returns no config; the other backends'
            // results are passed on as loaded.
            var printers = _printerBackend.LoadData()?.Printers;
            var systemStatus = _maintenanceBackend.LoadData();
            var clientConfig = _networkBackend.LoadData();

            var snmpdConfig = new SnmpdConfig(snmpAgent, snmpGlobalConfig, printers, systemStatus, clientConfig);

            // Write the new configuration to the file
            _host.FileSystem.WriteAllText(path, snmpdConfig.Write());
        }

        /// <summary>
        /// Any exception thrown while stopping or restarting the service is swallowed, so the
        /// daemon step never turns a saved config into a failed write.
        /// </summary>
        public void TryRestartDaemon(SnmpAgentConfig snmpAgentConfig)
        {
            try
            {
                RestartDaemon(snmpAgentConfig);
            }
            catch (Exception)
            {
                //ignored
            }
        }

        private void RestartDaemon(SnmpAgentConfig data)
        {
            // Uses the same test as the file writer: a null config, or one with both versions off,
            // stops snmpd, while any enabled version restarts it.
            if (data == null || (!data.V1Enabled && !data.V3Enabled))
            {
                DebianService.ServiceAction(_host.Shell, DebianServiceName.snmpd, DebianServiceAction.Stop);
                return;
            }

            DebianService.ServiceAction(_host.Shell, DebianServiceName.snmpd, DebianServiceAction.Restart);
        }

        #endregion
    }
}
