/*
 * Queries a printer by IP address over SNMP, either for its identity info or for monitoring data.
 * Each query has two overloads: one takes printer-specific SNMP settings, the other global SNMP
 * settings.
 */
using BriteLio.Transport.Models.Printing;
using BriteLio.Transport.Models.SNMP;
using System.Threading.Tasks;

namespace BriteLio.Config.Data.Backend.Monitoring
{
    public interface IExternalSnmpMonitoringBackend
    {
        Task<DiscoveredPrinterInfo> RequestPrinter(string ip, SnmpPrinterConfig snmpConfig);
        Task<DiscoveredPrinterInfo> RequestPrinter(string ip, SnmpGlobalConfig snmpConfig);
        Task<PrinterMonitoringResponse> GetPrinterMonitoringData(string ip, SnmpPrinterConfig snmpConfig);
        Task<PrinterMonitoringResponse> GetPrinterMonitoringData(string ip, SnmpGlobalConfig snmpConfig);
    }
}
