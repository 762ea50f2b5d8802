/*
 * Applies an SNMP agent configuration to the host. SetData first regenerates the snmpd
 * configuration file and then stops or restarts the snmpd service; GetData returns null.
 * SnmpdConfig builds the file from the agent settings plus data that four other backends load on
 * every call: printers, SNMP manager, maintenance and network. The file is written before the
 * service action, so a restart reads the new file.
 */
using System;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.SNMP;
using DalroTo.BriteLio.Config.File.Writer;
using DalroTo.BriteLio.Config.Data.Backend.Service;
using DalroTo.BriteLio.Config.Data.Backend.Maintenance;
using DalroTo.BriteLio.Config.Data.Backend.Network;
using DalroTo.BriteLio.Transport.Models.Service;
using DalroTo.BriteLio.Transport.Models.Maintenance;
using DalroTo.BriteLio.Transport.Models.Network;


namespace DalroTo.BriteLio.Config.Data.Backend.SNMP
{
    public class ExternalSnmpAgentBackend : DataBackendBase<SnmpAgentConfig>, IExternalSnmpAgentBackend
    {
        protected readonly IHost _host;
        private readonly ISettings _settings;
        private readonly IInternPrinterBackend _printerBackend;
        private readonly IInternalSnmpManagerBackend _snmpGlobal;
        private readonly IInternMaintenanceDataBackend _maintenaceBackend;
        private readonly IInternNetworkDataBackend _networkBackend;

        public ExternalSnmpAgentBackend(IHost host, ISettings settings, IInternPrinterBackend printerBackend, IInternalSnmpManagerBackend snmpGlobal, IInternMaintenanceDataBackend maintenaceBackend, IInternNetworkDataBackend networkBackend)
        {
            _host = host;
            _settings = settings;
            _printerBackend = printerBackend;
            _snmpGlobal = snmpGlobal;
            _maintenaceBackend = maintenaceBackend;
            _networkBackend = networkBackend;
        }

        protected override SnmpAgentConfig GetData()
        {
            return null;
        }

        protected override void SetData(SnmpAgentConfig data)
        {
            SaveToSnmpConfig(data);
            TryRestartDaemon(data);
        }

        private void SaveToSnmpConfig(SnmpAgentConfig data)
        {
            var path = _settings.SnmpdPath;
            // The old file is removed first, so when both versions are disabled no configuration
            // file is left behind.
            _host.FileSystem.DeleteIfExists(path);

            // The early return fires only for non-null data with both flags false. For null data
            // the comparisons yield null rather than false, so the code goes on to build a file.
            if (data?.V1Enabled == false && data?.V3Enabled == false)
            {
                return;
            }

            var printers = _printerBackend.LoadData()?.Printers;
            var snmpGlobal = _snmpGlobal.LoadData();
            var maintenance = _maintenaceBackend.LoadData();
            var network = _networkBackend.LoadData();
            var snmpdConf = new SnmpdConfig(data, snmpGlobal, printers, maintenance, network);
            _host.FileSystem.WriteAllText(path, snmpdConf.Write());
        }

        /// <summary>
        /// Any exception from the service action is swallowed, so SetData completes even when snmpd
        /// cannot be stopped or restarted.
        /// </summary>
        public void TryRestartDaemon(SnmpAgentConfig config)
        {
            try
            {
                RestartDaemon(config);
            }
            catch (Exception)
            {
            }
        }

        private void RestartDaemon(SnmpAgentConfig data)
        {
            // Null data, or both versions disabled, stops snmpd. Any enabled version restarts it.
            if (data == null || (data.V1Enabled || data.V3Enabled) == false)
            {
                _host.ServiceAction(DebianService.Names.snmpd, DebianServiceAction.Stop);
                return;
            }

            _host.ServiceAction(DebianService.Names.snmpd, DebianServiceAction.Restart);
        }
    }
}
