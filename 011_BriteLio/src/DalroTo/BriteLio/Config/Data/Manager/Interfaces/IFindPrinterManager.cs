/*
 * Data manager for discovery that can return the discovered printers or the settings on their own,
 * and run a broadcast discovery that returns the resulting DiscoverConfig.
 */
#region using

using DalroTo.BriteLio.Transport.Models.DiscoverPrinter;

#endregion

namespace DalroTo.BriteLio.Config.Data.Manager.Interfaces
{
    public interface IFindPrinterManager : IDataManager<DiscoverConfig>
    {
        DiscoveredPrinter[] GetPrintersOnly();

        DiscoverConfig GetSettingsOnly();

        /// <summary>
        ///     Broadcast discover printers
        /// </summary>
        /// <returns></returns>
        DiscoverConfig PrinterBroadCast();
    }
}
