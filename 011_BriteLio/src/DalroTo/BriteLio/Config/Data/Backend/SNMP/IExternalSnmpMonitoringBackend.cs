/*
 * Queries printers by IP address: MonitorPrinter has one overload for a per-printer and one for a
 * global SNMP configuration, and RequestPrinter returns a FindPrinterInfo using a base manager
 * configuration.
 */
#region using

using DalroTo.BriteLio.Transport.Models.Service;
using DalroTo.BriteLio.Transport.Models.SNMP;

#endregion

namespace DalroTo.BriteLio.Config.Data.Backend.SNMP
{
    public interface IExternalSnmpMonitoringBackend
    {
        PrinterMonitoringResponse MonitorPrinter(string ip, SnmpPrinterConfig snmpConfig);

        PrinterMonitoringResponse MonitorPrinter(string ip, SnmpGlobalConfig snmpConfig);

        FindPrinterInfo RequestPrinter(string ip, BaseManagerSnmpConfig snmpConfig);
    }
}
