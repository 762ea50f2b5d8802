/*
 * Internal discovery backend that can also update a blacklist from the new and the previous
 * printer configurations.
 */
using BriteLio.Transport.Models.DiscoverPrinter;
using BriteLio.Transport.Models.Printing;

namespace BriteLio.Config.Data.Backend.FindPrinter
{
    public interface IInternFindPrinterBackend : IInternalDataBackend<DiscoverConfig>
    {
        void UpdateBlacklist(PrinterConfig newData, PrinterConfig oldData);
    }
}
