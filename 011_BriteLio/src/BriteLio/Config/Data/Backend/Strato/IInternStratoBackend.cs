/*
 * Internal storage contract for StratoConfig; it declares no members of its own.
 */
using BriteLio.Transport.Models.Strato;

namespace BriteLio.Config.Data.Backend.Strato
{
    public interface IInternStratoBackend : IInternalDataBackend<StratoConfig>
    {
    }
}
