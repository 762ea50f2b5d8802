/*
 * External backend that applies FollowMeConfig; it declares no members of its own.
 */
using BriteLio.Transport.Models.PersonalPrinting;

namespace BriteLio.Config.Data.Backend.PersonalPrinting
{
    public interface IExternPPConfigBackend : IExternalDataBackend<FollowMeConfig>
    {
    }
}
