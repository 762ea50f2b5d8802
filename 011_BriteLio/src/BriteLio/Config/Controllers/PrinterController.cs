using System.Linq;
using BriteLio.Config.Data.Backend.Fennovio;
using BriteLio.Config.Data.Commands.Printer;
using BriteLio.Config.Data.Manager.AutoAddPrinter;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models;
using BriteLio.Transport.Models.Printing;
using Microsoft.AspNetCore.Mvc;

namespace BriteLio.Config.Controllers
{
    public class PrinterController : ApiControllerBase
    {
        private readonly IServiceDataManager _service;

        public PrinterController(IServiceDataManager service) => _service = service;

        /// <summary>
        /// The printer with that index, or nothing.
        /// </summary>
        [HttpGet]
        public Printer GetIndexedPrinter(int prnUIdx) => _service.GetData().PrinterConfig.Printers.FirstOrDefault(p => p.PrnUIdx == prnUIdx);

        [HttpGet]
        public PrinterConfig GetConfig() => _service.GetData().PrinterConfig;

        [HttpPost]
        public ResultDictionary SetConfig([FromBody] PrinterConfig config)
        {
            Validated(config);
            _service.Action(a => a.Data.PrinterConfig = config);
            return new ResultDictionary();
        }

        /// <summary>
        /// The new printer gets a free index when it has none and a name no other printer has, and
        /// is filled in from the discovered and USB printers.
        /// </summary>
        [HttpPost]
        public ResultDictionary AddPrinter([FromBody] AddPrinter printer, [FromServices] IFindPrinterManager findPrinter,
            [FromServices] IUsbPrinterManager usbPrinters, [FromServices] IFactory<IFennovioDriverBackend> drivers)
        {
            Validated(printer);
            _service.Action(a => a.Data.PrinterConfig.Printers = new[] { printer }.AddPrinters(a.Data.PrinterConfig, findPrinter, usbPrinters, drivers.Create()));
            return new ResultDictionary();
        }

        [HttpGet]
        public ConnectedUsbPrinters GetConnectedUsbPrinters([FromServices] IUsbPrinterManager usbPrinters) => usbPrinters.GetData();
    }
}
