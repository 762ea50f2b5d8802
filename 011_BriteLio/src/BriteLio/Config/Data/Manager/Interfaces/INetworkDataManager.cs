/*
 * Manager for NetworkConfig; it adds no members to IDataManager.
 */
using BriteLio.Transport.Models.Network;

namespace BriteLio.Config.Data.Manager.Interfaces
{
    public interface INetworkDataManager : IDataManager<NetworkConfig>
    {
    }
}
