using System.Linq;
using BriteLio.Config.Data.Manager.Interfaces;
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
    }
}
