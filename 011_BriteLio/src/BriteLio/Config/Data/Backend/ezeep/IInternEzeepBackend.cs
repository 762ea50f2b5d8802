/*
 * Internal storage contract for EzeepConfig; it declares no members of its own.
 */
using BriteLio.Transport.Models.Ezeep;

namespace BriteLio.Config.Data.Backend.ezeep
{
    public interface IInternEzeepBackend : IInternalDataBackend<EzeepConfig>
    {
    }
}
