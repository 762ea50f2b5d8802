/*
 * External backend that applies TimeConfig; it declares no members of its own.
 */
using BriteLio.Transport.Models.Time;

namespace BriteLio.Config.Data.Backend.Time
{
    public interface IExternTimeDataBackend : IExternalDataBackend<TimeConfig>
    {
    }
}
