/*
 * Printer address whose required parts depend on the backend. Validate reads Backend and demands a
 * host plus a TCP port for Tcp, a host plus a queue for Lpr, and a USB port for Usb. The property
 * attributes check format only and let a blank host or queue through, so only Validate catches a
 * missing value.
 */
namespace DalroTo.BriteLio.Transport.Models.Service
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	using Common.Attribute.Validation;

	public class PrinterAddress : ModelBase
	{
		[HostName(Types = new[] { UriHostNameType.Dns, UriHostNameType.IPv4, UriHostNameType.IPv6 }, AllowNullOrWhitespace = true)]
		public string Computer { get; set; }

		[Port]
		public ushort? TcpPort { get; set; }

		public string UsbPort { get; set; }

		/// <summary>
		/// Queue may hold only letters, digits and the characters : $ . _ -, so "lp0" passes and
		/// "my queue" fails on the space.
		/// </summary>
		[ExtRegularExpression("^[a-zA-Z0-9:$._-]+$", AllowNullOrWhitespace = true,
			ErrorMessage = "ERROR_PRINTER_QUEUE_INVALID")]
		public string Queue { get; set; }

		public BackendType Backend { get; set; }

		public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
		{
			switch (Backend)
			{
				case BackendType.Tcp:
					if (string.IsNullOrWhiteSpace(Computer) || !TcpPort.HasValue)
					{
						yield return new ValidationResult("ERROR_PRINTER_ADDRESS_INCOMPLETE");
					}
					break;
				case BackendType.Lpr:
					if (string.IsNullOrWhiteSpace(Computer) || string.IsNullOrWhiteSpace(Queue))
					{
						yield return new ValidationResult("ERROR_PRINTER_ADDRESS_INCOMPLETE");
					}
					break;
				case BackendType.Usb:
					if (string.IsNullOrWhiteSpace(UsbPort))
					{
						yield return new ValidationResult("ERROR_PRINTER_ADDRESS_INCOMPLETE");
					}
					break;
				// Any other Backend value throws; since this is an iterator, the exception appears
				// when results are enumerated, not when Validate is called.
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
