using BriteLio.Transport.Models.Printing;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace BriteLio.Config.Data.Backend.Fennovio
{
    public interface IFennovioPrinterRegisterBackend
    {
        /// <summary>
        /// Every call can be cancelled. Registering needs a user token and client id; unregistering
        /// needs only the printer.
        /// </summary>
        Task<Printer> RegisterPrinter(Printer printer, string usertoken, string clientId, CancellationToken ct);

        Task<List<Printer>> RegisterPrinters(List<Printer> printerList, string usertoken, string clientId, CancellationToken ct);

        ///if responsible service was crashed, or has not been functional it will try to deregistrate
        Task UnregisterPrinter(Printer p, CancellationToken ct);
    }
}
