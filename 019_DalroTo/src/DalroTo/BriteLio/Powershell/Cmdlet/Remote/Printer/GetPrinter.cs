/*
 * Fetches the full printer configuration and filters it on the client. With no selector, every
 * printer is emitted. Otherwise it matches piped view models by RevisionHash, then Ids by PrnUIdx,
 * then Names by PrnName. Each lookup result goes to CmdletUtility.ThrowIfNotFound with a message
 * naming the selector. Every selected printer that has an index becomes a PrinterViewModel.
 */
using System.Collections.Generic;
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

    [Cmdlet(VerbsCommon.Get, "MibeZaPrinter")]
    [OutputType(typeof(PrinterViewModel))]
    public class GetPrinter : CmdletBase<Void, PrinterConfig>
    {
        /// <summary>
        /// The arrays default to empty rather than null, so the Any() checks in ProcessResult need
        /// no null guard.
        /// </summary>
        [Parameter(ValueFromPipeline = true, Mandatory = true, ParameterSetName = "manual1", Position = 0)]
        public ushort[] Id { get; set; } = new ushort[0];

        [Parameter(ValueFromPipeline = true, Mandatory = true, ParameterSetName = "manual2", Position = 0)]
        public string[] Name { get; set; } = new string[0];

        [Parameter(ValueFromPipeline = true,
            ParameterSetName = "object1",
            Mandatory = false,
            Position = 0)]
        public PrinterViewModel[] Printer { get; set; } = new PrinterViewModel[0];


        public GetPrinter() : base("Printer", "GetConfig")
        {
        }

        
        protected override async Task<PrinterConfig> Execute(Void param, CancellationToken ct)
        {
            return await FlurlClient.Request().GetJsonAsync<PrinterConfig>(cancellationToken: ct);
        }

        protected override void ProcessResult(PrinterConfig result)
        {
            List<Printer> toWrite = new List<Printer>();
            // Empty selectors mean "everything", not "nothing".
            if (!Printer.Any() && !Name.Any() && !Id.Any())
            {
                toWrite.AddRange(result.Printers);
            }
            else
            {
                foreach (var printerViewModel in Printer)
                {
                    // SingleOrDefault throws if two printers share a RevisionHash; the Id and Name
                    // lookups behave the same way.
                    var prn = result.Printers.SingleOrDefault(p => p.RevisionHash == printerViewModel.RevisionHash);
                    CmdletUtility.ThrowIfNotFound(prn, $"For {nameof(Printer)}: {printerViewModel.RevisionHash}");
                    // Selections are appended, not merged, so a printer selected twice, say once
                    // by Id and once by Name, is written twice.
                    toWrite.Add(prn);
                }

                foreach (var byId in Id)
                {
                    var prn = result.Printers.SingleOrDefault(p => p.PrnUIdx == byId);
                    CmdletUtility.ThrowIfNotFound(prn, $"For {nameof(Id)}: {byId}");
                    toWrite.Add(prn);
                }

                foreach (string byName in Name)
                {
                    var prn = result.Printers.SingleOrDefault(p => p.PrnName == byName);
                    CmdletUtility.ThrowIfNotFound(prn, $"For {nameof(Name)}: {byName}");
                    toWrite.Add(prn);
                }
            }

            // Printers without a PrnUIdx are dropped even when explicitly selected, so the
            // GetValueOrDefault(0) below never actually falls back to 0.
            foreach (var printer in toWrite.Where(printer => printer.PrnUIdx != null))
            {
                var viewModel = new PrinterViewModel(printer.RevisionHash)
                {
                    Id = printer.PrnUIdx.GetValueOrDefault(0),
                    Driver = printer.DrvName,
                    Name = printer.PrnName,
                    Backend = printer.Address.Backend,
                    Computer = printer.Address.Computer,
                    Queue = printer.Address.Queue,
                    TcpPort = printer.Address.TcpPort,
                    UsbPort = printer.Address.UsbPort,
                };
                WriteObject(viewModel);
            }
        }
    }
}
