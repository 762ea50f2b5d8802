/*
 * Internal storage contract for SystemConfig; it declares no members of its own.
 */
using BriteLio.Transport.Models.Maintenance;

namespace BriteLio.Config.Data.Backend.Service
{
    public interface IInternSystemDataBackend : IInternalDataBackend<SystemConfig>
    {
    }
}
