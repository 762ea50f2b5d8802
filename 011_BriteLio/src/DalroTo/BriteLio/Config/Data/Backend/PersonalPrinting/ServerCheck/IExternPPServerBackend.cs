/*
 * Asks external personal-printing servers for their version, sending a PPRequestModel and
 * returning the reply as a PPVersionResponse.
 */
#region using

using DalroTo.BriteLio.Transport.Models.PersonalPrinting;
using DalroTo.BriteLio.Transport.Models.PersonalPrinting.RequestModel;

#endregion

namespace DalroTo.BriteLio.Config.Data.Backend.PersonalPrinting.ServerCheck
{
    public interface IExternPPServerBackend
    {
        PPVersionResponse RequestServersVersion(PPRequestModel model);
    }
}
