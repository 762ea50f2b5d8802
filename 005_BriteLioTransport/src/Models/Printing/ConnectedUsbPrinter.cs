/*
 * Describes one USB-attached printer by text only: model, maker, device, IEEE 1284 string and
 * serial.
 */
namespace BriteLio.Transport.Models.Printing
{
	public class ConnectedUsbPrinter : ModelBase
	{
		public string Model { get; set; }
		public string Manufacturer { get; set; }
		public string Device { get; set; }
		public string Ieee1284 { get; set; }
		public string Serial { get; set; }
	}
}
