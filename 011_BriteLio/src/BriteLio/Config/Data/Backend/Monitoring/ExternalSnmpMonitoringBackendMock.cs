/*
 * Stands in for the SNMP backend with fixed demo values: every method ignores its address and
 * config and completes with the same printer data, so callers can run without a reachable device.
 * The discovery info stamps FoundAt and RefreshedAt with the local time of each call.
 */
using BriteLio.Transport.Models.Printing;
using BriteLio.Transport.Models.SNMP;

namespace BriteLio.Config.Data.Backend.Monitoring;

public class ExternalSnmpMonitoringBackendMock : IExternalSnmpMonitoringBackend
{
    public Task<PrinterMonitoringResponse> GetPrinterMonitoringData(string ip, SnmpPrinterConfig snmpConfig)
    {
        return CreatePrinterMonitoringResponse();
    }

    public Task<PrinterMonitoringResponse> GetPrinterMonitoringData(string ip, SnmpGlobalConfig snmpConfig)
    {
        return CreatePrinterMonitoringResponse();
    }

    public Task<DiscoveredPrinterInfo> RequestPrinter(string ip, SnmpPrinterConfig snmpConfig)
    {
        return CreateDiscoveredPrinterInfo();
    }

    public Task<DiscoveredPrinterInfo> RequestPrinter(string ip, SnmpGlobalConfig snmpConfig)
    {
        return CreateDiscoveredPrinterInfo();
    }

    /// <summary>
    /// Completes synchronously and does no I/O; the interface methods return its task directly.
    /// </summary>
    public async Task<PrinterMonitoringResponse> CreatePrinterMonitoringResponse()
    {
        await Task.CompletedTask;

        return new PrinterMonitoringResponse
        {
            Location = $"demo debug",
            Model = "demo model debug",
            Name = "demo name debug",
            Status = "ONLINE/DEBUG",
            Warning = new(){"debug warning"}
        };
    }

    private async Task<DiscoveredPrinterInfo> CreateDiscoveredPrinterInfo()
    {
        await Task.CompletedTask;

        return new DiscoveredPrinterInfo
        {
            Manufacturer = "Samsung Ink. ...",
            Model = "Hot Printer One",
            FoundAt = DateTime.Now,
            RefreshedAt = DateTime.Now,
        };
    }
}
