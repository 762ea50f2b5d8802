/*
 * Manager for ConnectedUsbPrinters; it adds no members to IDataManager.
 */
using BriteLio.Transport.Models.Printing;

namespace BriteLio.Config.Data.Manager.Interfaces
{
    public interface IUsbPrinterManager : IDataManager<ConnectedUsbPrinters>
    {
    }
}
