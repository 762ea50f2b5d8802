/*
 * Plain record of a found printer: name, model, maker, IEEE 1284 string, and when it was found and
 * last refreshed.
 */
using System;

namespace DalroTo.BriteLio.Transport.Models.SNMP
{
    public class FindPrinterInfo
    {
        public string Name { get; set; }
        public string Model { get; set; }
        public string Manufacturer { get; set; }
        public string Ieee1284 { get; set; }
        public DateTime FoundAt { get; set; }
        public DateTime RefreshedAt { get; set; }
    }
}
