/*
 * Turns an SNMP agent config into the snmpd configuration file, then stops or restarts the snmpd
 * service. Nothing is read back: GetData yields null, so LoadData returns null until a save has
 * been cached. Writing combines the agent config with data loaded from the printer, SNMP manager,
 * maintenance and network backends, which SnmpdConfig renders to text.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Config.Data.Backend.Maintenance;
using BriteLio.Config.Data.Backend.Network;
using BriteLio.Config.Data.Backend.Service;
using BriteLio.Config.File.Writer;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models;
using BriteLio.Transport.Models.Maintenance;
using BriteLio.Transport.Models.Network;
using BriteLio.Transport.Models.Printing;
using BriteLio.Transport.Models.SNMP;

namespace BriteLio.Config.Data.Backend.SNMP;

public class ExternalSnmpAgentBackend : DataBackendBase<SnmpAgentConfig>, IExternalSnmpAgentBackend
{
    private readonly IHost _host;
    private readonly ISettings _settings;
    private readonly IInternalPrinterBackend _printerBackend;
    private readonly IInternalSnmpManagerBackend _snmpGlobal;
    private readonly IInternMaintenanceDataBackend _maintenanceBackend;
    private readonly IInternalNetworkDataBackend _networkBackend;
    private readonly ILogHandler _loghandler;

    public ExternalSnmpAgentBackend(
        IHost host,
        ISettings settings,
        IInternalPrinterBackend printerBackend,
        IInternalSnmpManagerBackend snmpGlobal,
        IInternMaintenanceDataBackend maintenanceBackend,
        IInternalNetworkDataBackend networkBackend,
        ILogService logService)
    {
        this._host = host;
        this._settings = settings;
        this._printerBackend = printerBackend;
        this._snmpGlobal = snmpGlobal;
        this._maintenanceBackend = maintenanceBackend;
        this._networkBackend = networkBackend;
        this._loghandler = logService.GetHandler<ExternalSnmpAgentBackend>(this);
    }

    protected override SnmpAgentConfig? GetData() => (SnmpAgentConfig?)null;

    protected override void SetData(SnmpAgentConfig? snmpAgentConfig)
    {
        this.SaveConfigToSnmp(snmpAgentConfig);
        this.TryRestartDaemon(snmpAgentConfig);
    }

    private void SaveConfigToSnmp(SnmpAgentConfig? snmpAgentConfig)
    {
        string snmpdPath = this._settings.SnmpdPath;
        // Only a non-null config with both versions off gives an empty file. For a null config
        // both comparisons are false, so the full file is built. The base SaveData never passes
        // null to SetData.
        if (snmpAgentConfig?.V1Enabled == false && snmpAgentConfig?.V3Enabled == false)
        {
            this._loghandler.Debug("SNMP: disabled");
            this._host.FileSystem.WriteAllText(snmpdPath, string.Empty);
        }
        else
        {
            // Printers is null when the printer backend loads null, and SnmpdConfig receives it as
            // is.
            IEnumerable<Printer> objs = this._printerBackend.LoadData()?.Printers;
            SnmpGlobalConfig snmpGlobal = this._snmpGlobal.LoadData();
            SystemStatus system = this._maintenanceBackend.LoadData();
            NetworkConfig network = this._networkBackend.LoadData();
            var file = new SnmpdConfig(snmpAgentConfig, snmpGlobal, objs, system, network);

            this._host.FileSystem.WriteAllText(snmpdPath, file.Write());
        }
    }

    public void TryRestartDaemon(SnmpAgentConfig? config)
    {
        try
        {
            // Exceptions from the service command are caught and discarded, so a failed restart
            // does not fail a save whose file is already written.
            this.RestartDaemon(config);
        }
        catch (Exception)
        {
        }
    }
    

    private void RestartDaemon(SnmpAgentConfig? data)
    {
        // A null config or one with both versions off stops snmpd; any other config restarts it.
        if (data == null || !data.V1Enabled && !data.V3Enabled)
            DebianService.ServiceAction(this._host.Shell, DebianServiceName.snmpd, DebianServiceAction.Stop);
        else
            DebianService.ServiceAction(this._host.Shell, DebianServiceName.snmpd, DebianServiceAction.Restart);
    }
}
