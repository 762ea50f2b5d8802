/*
 * Creates IFindPrinterManager instances and takes them back through Release when the caller is
 * done with them.
 */
#region using

using DalroTo.BriteLio.Config.Data.Manager.Interfaces;

#endregion

namespace DalroTo.BriteLio.Config.Data.Manager
{
    public interface IFindPrinterManagerFactory
    {
        IFindPrinterManager Create();

        void Release(IFindPrinterManager manager);
    }
}
