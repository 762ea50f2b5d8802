/*
 * Holds identity text for a printer plus two timestamps, when it was first found and when it was
 * last refreshed.
 */
using System;

namespace BriteLio.Transport.Models.SNMP
{
    public class DiscoveredPrinterInfo
    {
        public string    Name           { get; set; }
        public string    Model          { get; set; }
        public string    Manufacturer   { get; set; }
        public string    Ieee1284       { get; set; }

        public DateTime  FoundAt        { get; set; }
        public DateTime  RefreshedAt    { get; set; }
    }
}
