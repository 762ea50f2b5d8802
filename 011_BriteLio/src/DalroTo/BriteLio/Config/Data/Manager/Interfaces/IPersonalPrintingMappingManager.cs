/*
 * Data manager for PPRequestModel that also converts between it and FollowMeConfig, with one
 * method for each direction.
 */
#region using

using DalroTo.BriteLio.Transport.Models.PersonalPrinting;
using DalroTo.BriteLio.Transport.Models.PersonalPrinting.RequestModel;

#endregion

namespace DalroTo.BriteLio.Config.Data.Manager.Interfaces
{
    public interface IPersonalPrintingMappingManager : IDataManager<PPRequestModel>
    {
        PPRequestModel ToPpRequestModel(FollowMeConfig config);

        FollowMeConfig ToFollowMeConfig(PPRequestModel config);
    }
}
