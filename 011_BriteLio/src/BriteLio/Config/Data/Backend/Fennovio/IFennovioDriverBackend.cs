/*
 * Backend for the Fennovio driver list, with two lookups that match drivers against a printer or
 * against key strings. The second lookup can request several matches.
 */
using BriteLio.Transport.Models.Fennovio;
using BriteLio.Transport.Models.Printing;
using System.Collections.Generic;

namespace BriteLio.Config.Data.Backend.Fennovio
{
    public interface IFennovioDriverBackend : IExternalDataBackend<FennovioDriverList>
    {
        IEnumerable<FennovioDriverItem> GetMappedPrinterdriver(FennovioDriverItem[] drivers, Printer printer);
        IEnumerable<FennovioDriverItem> GetPrinterToDriverMapping(FennovioDriverItem[] drivers, string[] keys, bool requestMultiple = false);
    }
}
