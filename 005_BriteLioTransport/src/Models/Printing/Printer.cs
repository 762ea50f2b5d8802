/*
 * Defines a printer entry and its address, checked through validation attributes. PrinterAddress
 * adds a Validate step that demands the fields its Backend needs: host and port for Tcp, host and
 * queue for Lpr, and a port name for Usb. Address starts as a new object, so nested validation has
 * something to walk unless it is set to null.
 */
namespace BriteLio.Transport.Models.Printing
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using Common.Attribute.Validation;
	using SNMP;

	/// <summary>
	/// Printer
	/// </summary>
	public class Printer : ModelBase
	{
		[ValidateObject(ErrorMessage = "ERROR_PRINTER_ADDRESS_INVALID")]
		public PrinterAddress         Address         { get; set; } = new ();
		/// <summary>
		/// Virtual so a subclass can relax the id rule; on this class the id must be present.
		/// </summary>
		[PrinterId( AllowNull = false )]
		public virtual int?           PrnUIdx         { get; set; }
		[ExtRequired]
		[PrinterName]
		public string                 PrnName         { get; set; }
		public string                 DrvName         { get; set; }
		public string                 CupsDriver      { get; set; }
		public string                 PnPID           { get; set; }
		public string                 Model           { get; set; }
		public string                 Manufacturer    { get; set; }
		public bool                   AutomaticAdded  { get; set; }
		public bool                   New             { get; set; }
		public SnmpPrinterConfig      SnmpConfig      { get; set; }
		public Guid?                  FennovioCloudDeviceId { get; set; }
		public FennovioPrinterState        FennovioState        { get; set; }
		public int                    CupPrinterState { get; set; }
		public FennovioProxyState          ProxyState      { get; set; }
		public Guid?                  FennovioDeviceId     { get; set; }
	}

	/// <summary>
	/// Printer address
	/// </summary>
	public class PrinterAddress : ModelBase
	{
		/// <summary>
		/// Accepts a DNS name, an IPv4 or IPv6 literal, or blank; whether blank is enough is
		/// decided per backend in Validate.
		/// </summary>
		[HostName(AllowNullOrWhitespace = true,Types = new[] { UriHostNameType.Dns, UriHostNameType.IPv4, UriHostNameType.IPv6 })]
		public string      Computer             { get; set; }
		[Port]
		public ushort?   TcpPort    { get; set; }
		public string   UsbPort    { get; set; }
		public string   UsbSerial  { get; set; }
		/// <summary>
		/// One or more letters, digits or the characters : $ . _ -; for example "lp0" passes and
		/// "my queue" fails on the space, while blank skips the pattern.
		/// </summary>
		[ExtRegularExpression("^[a-zA-Z0-9:$._-]+$", ErrorMessage = "ERROR_PRINTER_QUEUE_INVALID", AllowNullOrWhitespace = true)]
		public string   Queue      { get; set; }
		public BackendType    Backend     { get; set; }

		public override System.Collections.Generic.IEnumerable<ValidationResult> Validate(
			ValidationContext validationContext)
		{
			switch (Backend)
			{
                case BackendType.Tcp:
					if (string.IsNullOrWhiteSpace(Computer) || TcpPort.HasValue == false)
						yield return new ValidationResult("ERROR_PRINTER_ADDRESS_INCOMPLETE");
					break;
                case BackendType.Lpr:
					if (string.IsNullOrWhiteSpace(Computer) || string.IsNullOrWhiteSpace(Queue))
						yield return new ValidationResult("ERROR_PRINTER_ADDRESS_INCOMPLETE");
					break;
                case BackendType.Usb:
					if (string.IsNullOrWhiteSpace(UsbPort))
						yield return new ValidationResult("ERROR_PRINTER_ADDRESS_INCOMPLETE");
					break;
                default:
                    throw new ArgumentOutOfRangeException();
			}
		}
	}

}
