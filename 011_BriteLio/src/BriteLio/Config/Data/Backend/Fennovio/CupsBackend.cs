/*
 * Maps printer registration, queue and job listings, and IPP status checks to calls on the
 * injected shell interactor. It adds a success/failure log line for batch registration and picks
 * between error and normal output for IPP status. The queue, job and model methods return the
 * interactor's lists unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BriteLio.Config.Hosting;
using BriteLio.Common.Logging;
using System.Linq;
using BriteLio.Transport.Models.Printing;

namespace BriteLio.Config.Data.Backend.Fennovio
{
    /// <summary>
    /// Async wrapper over IFennovioShellInteractor. The shell calls run synchronously, and the returned
    /// tasks are already complete.
    /// </summary>
    public class CupsBackend : ICupsBackend
    {
        private readonly ILogHandler _log;
        private readonly IFennovioShellInteractor _fennovioShell;

        public CupsBackend(IFennovioShellInteractor fennovioShell, ILogService logService)
        {
            _log = logService.GetHandler<CupsBackend>(this);
            _fennovioShell = fennovioShell;
        }

        public async Task<List<Printer>> RegisterPrinter(List<Printer> printers)
        {
            // ToList runs RegisterCupsPrinter once per printer, right away. Without it, each of
            // the two Where filters below would enumerate the query again and repeat every shell
            // registration.
            var supported_printers = printers.Select(p => new
            {
                Printer = p,
                Result = _fennovioShell.RegisterCupsPrinter(p, false)
            }).ToList();

            var ok_printers = supported_printers
                .Where(t => t.Result.ExitCode == 0)
                .ToList();
            // Only exit code 1 counts as failed, so a printer with any other non-zero code is
            // counted in neither total. For example, exit codes 0, 1 and 2 log "created: 1 -
            // failed: 1".
            var failed_printers = supported_printers
                .Where(t => t.Result.ExitCode == 1)
                .ToList();
            _log.Information($"cups created: {ok_printers.Count} - failed: {failed_printers.Count}");

            // Returns every input printer in input order, whatever its exit code, so callers
            // cannot tell from this list which registrations succeeded.
            return await Task.FromResult(supported_printers.Select(t => t.Printer).ToList());
        }
        public List<string> GetSupportedModels(string model, string manufacturer)
        {
            return _fennovioShell.GetCupsModels(model, manufacturer);
        }

        public List<string> GetPrinters()
        {
            return _fennovioShell.GetCupsPrinterQueues();
        }

        public List<string> GetJobs(int? state)
        {
            return _fennovioShell.GetCupsJobs(state);
        }

        public async Task UnregisterPrinter(Printer printer)
        {
            _fennovioShell.UnregisterCupsPrinter(printer);
            await Task.CompletedTask;
        }

        public async Task RegisterCupsPrinter(Printer printer, bool Refresh)
        {
            _fennovioShell.RegisterCupsPrinter(printer, Refresh);
            await Task.CompletedTask;
        }

        public async Task<string> GetIppStatus(Printer printer)
        {
            await Task.CompletedTask;
            var result = _fennovioShell.StatusIppProxy(printer);
            // Callers always get a single string: the error stream when the exit code is non-zero,
            // otherwise the normal output.
            return result.ExitCode != 0 ? result.Errors : result.Output;
        }
    }
}
