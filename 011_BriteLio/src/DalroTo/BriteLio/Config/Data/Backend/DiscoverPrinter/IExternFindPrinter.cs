/*
 * Extends the external DiscoverConfig backend contract with one extra read method, GetDataNoCache.
 */
using DalroTo.BriteLio.Transport.Models.DiscoverPrinter;

namespace DalroTo.BriteLio.Config.Data.Backend.DiscoverPrinter
{
    public interface IExternFindPrinter : IExternDataBackend<DiscoverConfig>
    {
       DiscoverConfig GetDataNoCache();
    }
}
