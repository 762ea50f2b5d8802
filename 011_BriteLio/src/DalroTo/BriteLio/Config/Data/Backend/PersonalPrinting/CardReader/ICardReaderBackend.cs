/*
 * Reports card reader state as one flag per USB port for active card readers, plus status entries
 * as PPReader objects.
 */
#region using

using DalroTo.BriteLio.Transport.Models.PersonalPrinting.RequestModel;

#endregion

namespace DalroTo.BriteLio.Config.Data.Backend.PersonalPrinting.CardReader
{
    public interface ICardReaderBackend
    {
        bool[] GetActiveUsbCardReaderPorts();

        PPReader[] GetReadersStatus();
    }
}
