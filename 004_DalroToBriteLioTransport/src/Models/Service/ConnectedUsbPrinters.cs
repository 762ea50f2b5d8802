/*
 * Wraps the connected USB printers, defaulting to an empty array.
 */
using System.Linq;

namespace DalroTo.BriteLio.Transport.Models.Service
{
    public class ConnectedUsbPrinters : ModelBase
    {
        /// <summary>
        /// A shared zero-length array, so Printers is not null by default.
        /// </summary>
        private static readonly ConnectedUsbPrinter[] Empty = Enumerable.Empty<ConnectedUsbPrinter>().ToArray();
        public ConnectedUsbPrinter[] Printers { get; set; } = Empty;
    }
}
