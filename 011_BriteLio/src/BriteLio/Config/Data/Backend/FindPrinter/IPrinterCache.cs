/*
 * Cache of discovered printers. It can add or update one printer, update from a list, return all
 * printers, clean itself, and look up printer info by IP address.
 */
using BriteLio.Transport.Models.DiscoverPrinter;
using BriteLio.Transport.Models.SNMP;
using System.Collections.Generic;

namespace BriteLio.Config.Data.Backend.FindPrinter
{
    public interface IPrinterCache
    {
        DiscoveredPrinterInfo GetNamedPrinter(string ip);
        void AddOrUpdate(DiscoveredPrinter data);
        List<DiscoveredPrinter> Get();
        DiscoveredPrinterInfo GetPrinter(string ip);
        void Update(List<DiscoveredPrinter> printers);
        void Clean();
    }
}
