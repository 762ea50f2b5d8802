/*
 * Returns the personal printing card readers attached over USB.
 */
using BriteLio.Transport.Models.PersonalPrinting.RequestModel;

namespace BriteLio.Config.Data.Backend.PersonalPrinting
{
    public interface ICardReaderBackend
    {
        PPReader[] GetUsbCardReaders();
    }
}
