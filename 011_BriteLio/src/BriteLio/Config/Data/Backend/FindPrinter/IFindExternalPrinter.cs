/*
 * Discovery config backend that can also mark its printer cache as outdated and read data without
 * the cache.
 */
using BriteLio.Transport.Models.DiscoverPrinter;

namespace BriteLio.Config.Data.Backend.FindPrinter
{
    public interface IFindExternalPrinter : IExternalDataBackend<DiscoverConfig>
    {
        void MakePrintercacheBeOutdated();
        DiscoverConfig GetDataNoCache();
    }
}
