/*
 * Holds the data of the automatic printer-adding flow: printer and discovery settings, a counter
 * and the USB printers found, with JSON copy, equality and validation from ModelBase.
 */
using System;

using BriteLio.Transport.Models.DiscoverPrinter;
using BriteLio.Transport.Translation;

namespace BriteLio.Transport.Models.Printing
{
    internal class AutoAddManagerConfig : ModelBase, ICloneable
    {
        /// <summary>Konfiguration für den Drucker</summary>
        /// <updated>5.11.2018</updated>
        public PrinterConfig PrinterData { get; set; }

        /// <updated>5.11.2018</updated>
        public DiscoverConfig FindPrinterData { get; set; }

        /// <updated>5.11.2018</updated>
        public long NewCount { get; set; }

        public ConnectedUsbPrinters UsbPrinter { get; set; }
    }

    public class ConnectedUsbPrinters : ModelBase
    {
        /// <summary>
        /// Defaults to one shared empty array, so a new instance serializes an empty list instead
        /// of null.
        /// </summary>
        public ConnectedUsbPrinter[] Printers { get; set; } = Empty;

        private static readonly ConnectedUsbPrinter[] Empty = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Empty<ConnectedUsbPrinter>());
    }
}
