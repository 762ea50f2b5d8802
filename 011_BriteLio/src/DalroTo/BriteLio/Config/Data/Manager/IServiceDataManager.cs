/*
 * Data manager for ServiceConfig that also exposes an integer NewCount.
 */
#region using

using DalroTo.BriteLio.Transport.Models.Service;

#endregion

namespace DalroTo.BriteLio.Config.Data.Manager
{
    public interface IServiceDataManager : IDataManager<ServiceConfig>
    {
        int NewCount { get; }

    }
}
