/*
 * Holds the connected USB printers, starting as a shared empty array rather than null.
 */
namespace BriteLio.Transport.Models.Printing
{
	using System.Linq;

	public class ConnectedUsbPrinters : ModelBase
	{
		public ConnectedUsbPrinter[] Printers { get; set; } = Empty;
		private static readonly ConnectedUsbPrinter[] Empty = Enumerable.Empty<ConnectedUsbPrinter>().ToArray();
	}
}
