/*
 * Internal storage contract for DalroToConfig; it declares no members of its own.
 */
using BriteLio.Transport.Models.Service;

namespace BriteLio.Config.Data.Backend.DalroTo
{
    public interface IInternDalroToBackend : IInternalDataBackend<DalroToConfig>
    {
    }
}
