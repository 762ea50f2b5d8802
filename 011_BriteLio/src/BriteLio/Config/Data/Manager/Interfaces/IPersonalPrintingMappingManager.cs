/*
 * Data manager for personal printing request models. It converts between those models and the
 * follow-me configuration in both directions.
 */
using BriteLio.Transport.Models.PersonalPrinting;
using BriteLio.Transport.Models.PersonalPrinting.RequestModel;

namespace BriteLio.Config.Data.Manager.Interfaces
{
    public interface IPersonalPrintingMappingManager : IDataManager<PPRequestModel>
    {
        PPRequestModel ToPpRequestModel(FollowMeConfig config);

        FollowMeConfig ToFollowMeConfig(PPRequestModel config);
    }
}
