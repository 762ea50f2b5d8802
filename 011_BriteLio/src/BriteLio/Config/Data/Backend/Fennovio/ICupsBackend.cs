/*
 * Defines CUPS operations. Registering, unregistering, IPP status and CUPS registration are
 * asynchronous. Queries for supported models, printer names and jobs are synchronous; jobs are
 * filtered by an optional state.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BriteLio.Transport.Models.Printing;

namespace BriteLio.Config.Data.Backend.Fennovio
{
    public interface ICupsBackend
    {
        Task<List<Printer>> RegisterPrinter(List<Printer> printers);

        List<string> GetSupportedModels(string model, string manufacturer);
        List<string> GetPrinters();
        List<string> GetJobs(int? state);
        Task UnregisterPrinter(Printer printer);
        Task RegisterCupsPrinter(Printer printer, bool Refresh);
        Task<string> GetIppStatus(Printer printer);
    }
}
