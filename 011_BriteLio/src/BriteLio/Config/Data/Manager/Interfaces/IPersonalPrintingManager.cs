/*
 * Manager for FollowMeConfig; it adds no members to IDataManager.
 */
using BriteLio.Transport.Models.PersonalPrinting;

namespace BriteLio.Config.Data.Manager.Interfaces
{
    public interface IPersonalPrintingManager : IDataManager<FollowMeConfig>
    {
    }
}
