using System;
using DalroTo.BriteLio.Transport.Models.Service;
using DalroTo.BriteLio.Transport.Models.SNMP;

namespace DalroTo.BriteLio.Transport.Models.DiscoverPrinter
{
    /// <summary>
    /// It is the result of find printers by the BriteLio service.
    /// </summary>
    public class DiscoveredPrinter : ModelBase
    {
        public DiscoveredPrinter() { }
        /// <summary>
        /// Only Name and IP are set here. Manufacturer stays an empty string and Date takes the
        /// local time at construction.
        /// </summary>
        public DiscoveredPrinter(string name, string ip)
        {
            this.Name = name;
            this.IP = ip;
        }

        /// <summary>
        /// Default empty string
        /// </summary>
        private static readonly string DefaultManufacturer = string.Empty;

        /// <summary>
        /// Manufacturer.
        /// </summary>
        public string Manufacturer { get; set; } = DefaultManufacturer;

        /// <summary>
        /// Name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Model.
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// IEEE 1284.
        /// </summary>
        public string Ieee1284 { get; set; }

        /// <summary>
        /// IP.
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// If the printer should not be shown.
        /// </summary>
        public bool Hide { get; set; }

        /// <summary>
        /// Date.
        /// </summary>
        public DateTime Date { get; set; } = DateTime.Now;

        /// <summary>
        /// The BackendType
        /// </summary>
        public BackendType Type { get; set; }

        /// <summary>
        /// Perform a case insensitive search and if Name, Manufacturer or IP property contains the case sensitive searchText
        /// </summary>
        /// <param name="searchText">Case sensitive search text</param>
        /// <returns>If Name, Manufacturer or IP contains the searchText (case insensitive)</returns>
        public bool Contains(string searchText)
        {
            // searchText must not be null, or ToLower throws. ToLower uses the current culture,
            // and the Contains calls below are ordinal. An empty searchText matches any printer
            // with at least one non-blank field.
            searchText = searchText.ToLower();
            bool containsInName = !string.IsNullOrWhiteSpace(Name) && Name.ToLower().Contains(searchText);
            bool containsInManufacturer = !string.IsNullOrWhiteSpace(Manufacturer) && Manufacturer.ToLower().Contains(searchText);
            bool containsInIp = !string.IsNullOrWhiteSpace(IP) && IP.ToLower().Contains(searchText);

            return containsInName || containsInManufacturer || containsInIp;
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object"/> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            var printer = obj as DiscoveredPrinter;
            if (printer == null)
            {
                return false;
            }

            // The base comparison and an ordinal IP match must both hold. Two null IPs count as
            // equal.
            return base.Equals(obj) && string.Equals(printer.IP, IP);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // The hash comes from the base only. IP only narrows equality, so leaving it out
            // cannot give equal instances different hashes.
            return base.GetHashCode();
        }

        /// <summary>
        /// Convert to a find printer info
        /// </summary>
        /// <returns></returns>
        public FindPrinterInfo ToFindPrinterInfo()
        {
            // IP, Hide, Date and Type are not copied. FoundAt and RefreshedAt both get the current
            // UTC time, not the local Date held on this printer.
            return new FindPrinterInfo
            {
                Name = this.Name,
                Manufacturer = this.Manufacturer,
                Model = this.Model,
                Ieee1284 = this.Ieee1284,
                FoundAt = DateTime.UtcNow,
                RefreshedAt = DateTime.UtcNow
            };
        }
    }
}
