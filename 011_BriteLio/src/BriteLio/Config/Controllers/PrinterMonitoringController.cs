using System.Threading.Tasks;
using BriteLio.Config.Data.Manager;
using BriteLio.Transport.Models.Printing;
using Microsoft.AspNetCore.Mvc;

namespace BriteLio.Config.Controllers
{
    public class PrinterMonitoringController : ApiControllerBase
    {
        private readonly SnmpMonitoringManager _monitoring;

        public PrinterMonitoringController(SnmpMonitoringManager monitoring) => _monitoring = monitoring;

        /// <summary>
        /// Reads the posted printer's state over SNMP, with its own SNMP settings or else the
        /// global ones; null when it does not answer.
        /// </summary>
        [HttpPost]
        public Task<PrinterMonitoringResponse> SNMPGET([FromBody] Printer printer) => _monitoring.RequestPrinter(printer);
    }
}
