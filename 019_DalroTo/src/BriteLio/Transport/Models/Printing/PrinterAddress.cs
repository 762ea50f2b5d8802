using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using BriteLio.Transport.Translation;
using BriteLio.Common.Attribute.Validation;

namespace BriteLio.Transport.Models.Printing
{
    /// <summary>
    /// Printer address whose required fields depend on Backend. TCP needs a host and port, LPR
    /// needs a host and queue, and USB needs a port name. Field-level attributes check the host
    /// format, the port and the queue characters.
    /// </summary>
    public class PrinterAddress : ModelBase
    {
        [HostName(Types = new[] { UriHostNameType.Dns, UriHostNameType.IPv4, UriHostNameType.IPv6 }, AllowNullOrWhitespace = true)]
        public string Computer { get; set; }

        [Port]
        public ushort? TcpPort { get; set; }

        public string UsbPort { get; set; }

        public string UsbSerial { get; set; }

        /// <summary>
        /// Queue names may only use letters, digits and the characters : $ . _ -
        /// </summary>
        [ExtRegularExpression("^[a-zA-Z0-9:$._-]+$", AllowNullOrWhitespace = true, ErrorMessage = "ERROR_PRINTER_QUEUE_INVALID")]
        public string Queue { get; set; }

        public BackendType Backend { get; set; }

        /// <summary>
        /// Yields at most one ERROR_PRINTER_ADDRESS_INCOMPLETE. As an iterator, it throws for an
        /// unknown backend only once enumeration begins, not when Validate is called.
        /// </summary>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            switch (Backend)
            {
                // Computer "printer1" with a null TcpPort fails; the same host with port 9100
                // passes.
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
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
