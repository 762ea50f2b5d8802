/*
 * Describes a printer and its address. Printer carries identity, driver and discovery fields,
 * optional SNMP settings and an address that is validated as a nested object. PrinterAddress
 * checks single fields through attributes, then in Validate requires the fields its Backend needs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Transport.Models.SNMP;

namespace DalroTo.BriteLio.Transport.Models.Service
{
    public class Printer : ModelBase
    {
        /// <summary>
        /// Must be present here; AddPrinter overrides it to allow null.
        /// </summary>
        [PrinterId(AllowNull = false)]
        public virtual int? PrnUIdx { get; set; }

        [ExtRequired]
        [PrinterName]
        public string PrnName { get; set; }

        public string DrvName { get; set; }

        public string PnPID { get; set; }

        public string Model { get; set; }

        public string Manufacturer { get; set; }

        public bool AutomaticAdded { get; set; }

        public bool New { get; set; }

        public SnmpPrinterConfig SnmpConfig { get; set; }

        /// <summary>
        /// Starts as an empty address, so it is not null by default.
        /// </summary>
        [ValidateObject(ErrorMessage = "ERROR_PRINTER_ADDRESS_INVALID")]
        public PrinterAddress Address { get; set; } = new PrinterAddress();
    }

    public class PrinterAddress : ModelBase
    {
        [HostName(AllowNullOrWhitespace = true, Types = new[] { UriHostNameType.Dns, UriHostNameType.IPv4, UriHostNameType.IPv6 })]
        public string Computer { get; set; }

        [Port]
        public ushort? TcpPort { get; set; }

        public string UsbPort { get; set; }

        // Linux Shares contain chars like '$' '.' '-' '_'
        // CheckPrinterUrl.cs checkPrinterNameLinuxShare(..) <- grep 'valid_chars..'
        // OpenPrinting CUPS - Printer Name allows a-z A-Z 0-9 :
        // https://openprinting.github.io/cups/doc/spec-ipp.html (Printer Attributes - printer-name)
        [ExtRegularExpression("^[a-zA-Z0-9:$._-]+$", AllowNullOrWhitespace = true, ErrorMessage = "ERROR_PRINTER_QUEUE_INVALID")]
        public string Queue { get; set; }

        public BackendType Backend { get; set; }

        /// <summary>
        /// Yields at most one error. For example, a TCP address with Computer "host1" but no
        /// TcpPort yields ERROR_PRINTER_ADDRESS_INCOMPLETE.
        /// </summary>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            switch (Backend)
            {
                case BackendType.Tcp:
                    if (string.IsNullOrWhiteSpace(Computer) || !TcpPort.HasValue)
                        yield return new ValidationResult("ERROR_PRINTER_ADDRESS_INCOMPLETE");
                    break;

                case BackendType.Lpr:
                    // LPR needs both a host and a queue; the TCP port is not checked.
                    if (string.IsNullOrWhiteSpace(Computer) || string.IsNullOrWhiteSpace(Queue))
                        yield return new ValidationResult("ERROR_PRINTER_ADDRESS_INCOMPLETE");
                    break;

                case BackendType.Usb:
                    // USB needs only the port name; Computer and Queue are ignored.
                    if (string.IsNullOrWhiteSpace(UsbPort))
                        yield return new ValidationResult("ERROR_PRINTER_ADDRESS_INCOMPLETE");
                    break;

                // Any other backend value throws. Because this method is an iterator, the
                // exception surfaces only when the results are enumerated.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
