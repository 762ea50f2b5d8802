/*
 * Registers a batch of printers with the IPP proxy, logging through a handler that the caller
 * passes in.
 */
using BriteLio.Common.Logging;
using BriteLio.Transport.Models.Printing;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BriteLio.Config.Data.Backend.Fennovio
{
    public interface IIppProxyBackend
    {
        Task RegisterPrinter(List<Printer> printers, ILogHandler _logHandler);
    }
}
