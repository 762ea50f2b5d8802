using System.Threading.Tasks;

namespace BriteLio.Config.Data.Manager.AutoAddPrinter
{
    /// <summary>
    /// Observes USB interfaces and implement an "AutoAdd" logic that calls FindPrinterManager.PrintersBroadcast.
    /// </summary>
    public interface IAutoAddService
    {
        /// <summary>
        /// Start to observe USB interface and trigger the "AutoAdd" logic.
        /// (start database thread)
        /// </summary>
        Task Start();

        /// <summary>
        /// Stop to observe USB interfaces and stop to trigger the "AutoAdd" logic.
        /// </summary>
        Task Stop();
    }
}
