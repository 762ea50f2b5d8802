/*
 * Bundles printer, discovery and connected USB printer settings with a count into one model,
 * inheriting ModelBase's JSON-based cloning, equality and validation.
 */
using Newtonsoft.Json;
using DalroTo.BriteLio.Transport.Models.DiscoverPrinter;
using DalroTo.BriteLio.Transport.Models.Service;

namespace DalroTo.BriteLio.Transport.Models
{
    internal class AutoAddManagerConfig : ModelBase
    {
        public PrinterConfig PrinterData { get; set; }

        public DiscoverConfig FindPrinterData { get; set; }

        public long NewCount { get; set; }

        public ConnectedUsbPrinters UsbPrinter { get; set; }
    }
}
