using BriteLio.Transport.Models.Service;

namespace BriteLio.Config.Data.Manager.Interfaces
{
    /// <summary>
    /// NewCount has no setter, so callers can only read it.
    /// </summary>
    public interface IServiceDataManager : IDataManager<ServiceConfig>
    {
        /// <summary>
        /// Count of new services behind the unread badge.
        /// </summary>
        int NewCount { get; }
    }
}
