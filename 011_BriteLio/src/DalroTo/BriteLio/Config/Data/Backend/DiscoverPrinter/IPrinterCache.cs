/*
 * Cache of discovered printers that is read as a whole list, fed a new list through Update,
 * emptied through Clean, and queried per IP address for a FindPrinterInfo.
 */
#region using

using System.Collections.Generic;
using DalroTo.BriteLio.Transport.Models.DiscoverPrinter;
using DalroTo.BriteLio.Transport.Models.SNMP;

#endregion

namespace DalroTo.BriteLio.Config.Data.Backend.DiscoverPrinter
{
    public interface IPrinterCache
    {
        List<DiscoveredPrinter> Get();
        FindPrinterInfo GetPrinter(string ip);
        void Update(List<DiscoveredPrinter> printers);
        void Clean();
    }
}
