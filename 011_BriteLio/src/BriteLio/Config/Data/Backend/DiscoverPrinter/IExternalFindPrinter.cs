/*
 * Adds a GetDataNoCache call to the inherited load and save of the discovery config.
 */
using BriteLio.Transport.Models.DiscoverPrinter;

namespace BriteLio.Config.Data.Backend.DiscoverPrinter
{
    public interface IExternalFindPrinter : IExternalDataBackend<DiscoverConfig>
    {
        DiscoverConfig GetDataNoCache();
    }
}
