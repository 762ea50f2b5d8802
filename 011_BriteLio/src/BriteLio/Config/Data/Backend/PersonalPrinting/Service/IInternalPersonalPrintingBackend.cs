/*
 * Internal storage contract for PPRequestModel; it declares no members of its own.
 */
using BriteLio.Transport.Models.PersonalPrinting.RequestModel;

namespace BriteLio.Config.Data.Backend.PersonalPrinting.Service
{
    public interface IInternalPersonalPrintingBackend : IInternalDataBackend<PPRequestModel>
    {
    }
}
