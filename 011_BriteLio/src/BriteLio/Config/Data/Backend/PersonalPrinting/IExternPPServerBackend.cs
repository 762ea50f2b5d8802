/*
 * Asks the personal printing server for its version, using the data in the request model.
 */
using BriteLio.Transport.Models.PersonalPrinting;
using BriteLio.Transport.Models.PersonalPrinting.RequestModel;

namespace BriteLio.Config.Data.Backend.PersonalPrinting
{
    public interface IExternPPServerBackend
    {
        PPVersionResponse RequestServersVersion(PPRequestModel model);
    }
}
