/*
 * Internal storage contract for PrinterConfig; it declares no members of its own.
 */
using BriteLio.Transport.Models.Printing;

namespace BriteLio.Config.Data.Backend.Service
{
    public interface IInternalPrinterBackend : IInternalDataBackend<PrinterConfig>
    {
    }
}
