/*
 * One printer entry: a non-null ID, a required name, driver and PnP details, a nested address
 * validated as an object, and optional SNMP settings.
 */
namespace DalroTo.BriteLio.Transport.Models.Service
{
	using Common.Attribute.Validation;
	using SNMP;

	public class Printer : ModelBase
	{
		/// <summary>
		/// Virtual so AddPrinter can override it and allow null.
		/// </summary>
		[PrinterId(AllowNull = false)]
		public virtual int? PrnUIdx { get; set; }

		[PrinterName]
		[ExtRequired]
		public string PrnName { get; set; }

		public string DrvName { get; set; }

		public string PnPID { get; set; }

		/// <summary>
		/// Starts non-null, and a failed nested check reports ERROR_PRINTER_ADDRESS_INVALID.
		/// </summary>
		[ValidateObject(ErrorMessage = "ERROR_PRINTER_ADDRESS_INVALID")]
		public PrinterAddress Address { get; set; } = new PrinterAddress();

		public string Model { get; set; }

		public string Manufacturer { get; set; }

		public bool AutomaticAdded { get; set; }

		public bool New { get; set; } = false;

		public SnmpPrinterConfig SnmpConfig { get; set; }
	}
}
