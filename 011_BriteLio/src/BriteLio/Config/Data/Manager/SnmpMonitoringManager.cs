/*
 * Fetches monitoring data for one printer from the external monitoring backend, choosing which
 * SNMP settings to query it with.
 */
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Config.Data.Backend.Monitoring;
using BriteLio.Transport.Models.Printing;

namespace BriteLio.Config.Data.Manager
{
    public class SnmpMonitoringManager
    {
        private readonly ISnmpManagerManager _snmpManager;
        private readonly IExternalSnmpMonitoringBackend _monitorBackend;

        public SnmpMonitoringManager(ISnmpManagerManager snmpManager, IExternalSnmpMonitoringBackend monitorBackend)
        {
            this._snmpManager = snmpManager;
            this._monitorBackend = monitorBackend;
        }

        public Task<PrinterMonitoringResponse> RequestPrinter(Printer data)
        {
            var printerConfig = data.SnmpConfig;
            // The global manager config is read on every call, even when the printer's own config
            // is the one used.
            var managerConfig = this._snmpManager.GetData();
            // A printer with its own SnmpConfig is queried with it, otherwise with the global
            // manager settings; both use the printer's computer address.
            return printerConfig != null ?
                this._monitorBackend.GetPrinterMonitoringData(data.Address.Computer, printerConfig) :
                this._monitorBackend.GetPrinterMonitoringData(data.Address.Computer, managerConfig);
        }
    }
}
