/*
 * Reads the whole printer configuration with a GET request and emits the default printer as a
 * PrinterViewModel. The default is found by matching each printer's PrnUIdx against the
 * configuration's DefaultPrinter. Nothing is written when no printer matches or when the match has
 * no index.
 */
using System.Linq;
using System.Management.Automation;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using BriteLio.Transport.Models;
using BriteLio.Transport.Models.Printing;
using DalroTo.BriteLio.Powershell.Models;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Printer
{
    using Printer = global::BriteLio.Transport.Models.Printing.Printer;

    [Cmdlet(VerbsCommon.Get, "MibeZaDefaultPrinter")]
    [OutputType(typeof(PrinterViewModel))]
    public class GetDefaultPrinter : CmdletBase<Void, PrinterConfig>
    {
        public GetDefaultPrinter() : base("Printer", "GetConfig")
        {
        }

        protected override async Task<PrinterConfig> Execute(Void param, CancellationToken ct)
        {
            return await FlurlClient.Request().GetJsonAsync<PrinterConfig>(cancellationToken: ct);
        }

        protected override void ProcessResult(PrinterConfig result)
        {
            // When DefaultPrinter is null, GetValueOrDefault yields 0, so a printer with index 0
            // is still chosen. SingleOrDefault throws if two printers share the index.
            Printer prn = result.Printers.SingleOrDefault(p => p.PrnUIdx == result.DefaultPrinter.GetValueOrDefault());
            if (prn != null
                && prn.PrnUIdx.HasValue)
            {
                // The RevisionHash is passed along so the view model can later be matched back to
                // this exact printer, as GetPrinter does.
                var viewModel = new PrinterViewModel(prn.RevisionHash)
                {
                    Id = prn.PrnUIdx.Value,
                    Driver = prn.DrvName,
                    Name = prn.PrnName,
                    Backend = prn.Address.Backend,
                    Computer = prn.Address.Computer,
                    Queue = prn.Address.Queue,
                    TcpPort = prn.Address.TcpPort,
                    UsbPort = prn.Address.UsbPort,
                };
                WriteObject(viewModel);
            }
        }
    }
}
