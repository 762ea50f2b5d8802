using BriteLio.Transport.Models.DiscoverPrinter;

namespace BriteLio.Config.Data.Manager.Interfaces
{
    /// <summary>
    /// Both calls broadcast. Use GetPrintersOnly when the stored DiscoverConfig must stay
    /// unchanged.
    /// </summary>
    public interface IFindPrinterManager : IDataManager<DiscoverConfig>
    {
        /// <summary>
        /// Gets all printers found on the broadcast.
        /// Does not save any data.
        /// </summary>
        /// <returns></returns>
        DiscoveredPrinter[] GetPrintersOnly();

        /// <summary>
        /// Sends a broadcast to identify all printers in subnet.
        /// Saves printers to update DiscoverConfig.
        /// </summary>
        /// <returns></returns>
        DiscoverConfig PrinterBroadCast();

        DiscoverConfig GetSettingsOnly();
    }
}
