using System;

namespace BriteLio.Transport.Models.SNMP
{
    /// <summary>
    /// Class to model discovered printer by snmp
    /// </summary>
    public class DiscoveredPrinterInfo
    {
        /// <summary>
        /// The printer name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The printer model
        /// </summary>
        public string Model { get; set; }
        /// <summary>
        /// The printer manufacturer
        /// </summary>
        public string Manufacturer { get; set; }
        /// <summary>
        /// The printer IEEE 1284 id
        /// </summary>
        public string Ieee1284 { get; set; }
        /// <summary>
        /// Datetime, when printer was first found
        /// </summary>
        public DateTime FoundAt { get; set; }
        /// <summary>
        /// Datetime, when printer was last time found
        /// </summary>
        public DateTime RefreshedAt { get; set; }
    }
}
