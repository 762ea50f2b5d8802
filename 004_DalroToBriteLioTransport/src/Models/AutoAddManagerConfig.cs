/*
 * Bundles the printer settings, printer discovery settings, a count and the connected USB printers
 * into one model that can be validated and cloned through JSON.
 */
using DalroTo.BriteLio.Transport.Models.DiscoverPrinter;
using DalroTo.BriteLio.Transport.Models.Service;

namespace DalroTo.BriteLio.Transport.Models
{
    public class AutoAddManagerConfig : ModelBase
    {
        public PrinterConfig PrinterData { get; set; }

        public DiscoverConfig FindPrinterData { get; set; }

        public long NewCount { get; set; }

        public ConnectedUsbPrinters UsbPrinter { get; set; }
    }
}
