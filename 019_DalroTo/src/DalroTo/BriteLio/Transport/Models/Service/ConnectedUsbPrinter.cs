/*
 * Lists the connected USB printers, each described by model, manufacturer, device and IEEE 1284
 * string.
 */
namespace DalroTo.BriteLio.Transport.Models.Service
{
	using System.ComponentModel.DataAnnotations;
	using System.Linq;

	public class ConnectedUsbPrinters : ModelBase
	{
		/// <summary>
		/// A single zero-length array is shared as the default, so Printers is non-null on new
		/// instances; it can be shared because it holds no elements to change.
		/// </summary>
		private static readonly ConnectedUsbPrinter[] Empty = Enumerable.Empty<ConnectedUsbPrinter>().ToArray();

		public ConnectedUsbPrinter[] Printers { get; set; } = Empty;
	}

	public class ConnectedUsbPrinter : ModelBase
	{
		public string Model { get; set; }
		public string Manufacturer { get; set; }
		public string Device { get; set; }
		public string Ieee1284 { get; set; }
	}
}
