using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Transport.ValidationRules.FindPrinter;
using System.Collections.Generic;

namespace DalroTo.BriteLio.Transport.Models.DiscoverPrinter
{
    /// <summary>
    /// This model holds the configuration of FindPrinter service and contains a list of discovered printers by the service.
    /// </summary>
    public class DiscoverConfig : ModelBase
    {
        /// <summary>
        /// If find printer is active.
        /// </summary>
        public bool IsActive { get; set; } = true;

        /// <summary>
        /// A count of how many printers are hidden by hide filter.
        /// </summary>
        public int HiddenCount { get; set; }

        /// <summary>
        /// Filter for paging, search text and sorting
        /// </summary>
        public DiscoverFilter Filter { get; set; } = new DiscoverFilter();

        /// <summary>
        /// Auto add printer settings.
        /// </summary>
        [ValidateByRule(typeof(IsAutoAddValid))]
        public AutoAddPrinterSettings AutoAddServiceSettings { get; set; } = new AutoAddPrinterSettings();

        /// <summary>
        /// A list with the count of printers in filter are found by the service.
        /// </summary>
        public IEnumerable<DiscoveredPrinter> Printers { get; set; } = new List<DiscoveredPrinter>();
    }

    /// <summary>
    /// Discover printer order by type
    /// </summary>
    public enum DiscoverPrinterOrderBy
    {
        /// <summary>
        /// Order by manufacturer.
        /// </summary>
        Manufacturer,

        /// <summary>
        /// Order by IP.
        /// </summary>
        IP,

        /// <summary>
        /// Order by date.
        /// </summary>
        Date,

        /// <summary>
        /// Order by name.
        /// </summary>
        Name
    }
}
