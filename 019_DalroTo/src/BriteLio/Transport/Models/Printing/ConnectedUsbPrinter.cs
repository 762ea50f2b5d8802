/*
 * Holds descriptive details of a USB-connected printer, including its IEEE 1284 identifier, as
 * plain settable properties.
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

        public string AdditionalInfo { get; set; }
    }
}
