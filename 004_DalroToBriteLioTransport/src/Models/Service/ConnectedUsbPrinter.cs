/*
 * One connected USB printer given as model, maker, device and IEEE 1284 string, without
 * validation.
 */
namespace DalroTo.BriteLio.Transport.Models.Service
{
    public class ConnectedUsbPrinter : ModelBase
    {
        public string Model { get; set; }
        public string Manufacturer { get; set; }
        public string Device { get; set; }
        public string Ieee1284 { get; set; }
    }
}
