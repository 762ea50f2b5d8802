/*
 * Internal data backend for discovery settings that also updates a blacklist from both the new and
 * the previous printer configuration.
 */
#region using

using DalroTo.BriteLio.Transport.Models.DiscoverPrinter;
using DalroTo.BriteLio.Transport.Models.Service;

#endregion

namespace DalroTo.BriteLio.Config.Data.Backend.DiscoverPrinter
{
    public interface IInternFindPrinterBackend : IInternDataBackend<DiscoverConfig>
    {
        void UpdateBlacklist(PrinterConfig newData, PrinterConfig oldData);
    }
}
