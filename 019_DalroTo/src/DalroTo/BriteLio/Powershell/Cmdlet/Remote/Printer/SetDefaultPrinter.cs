/*
 * Changes which printer is the default in the printer configuration. GetOrigin reads the full
 * PrinterConfig with "GetConfig", and CreateModelFromParams looks up the printer by Id, by Name or
 * by a piped PrinterViewModel and writes its PrnUIdx into Origin.DefaultPrinter. Execute then
 * posts the whole config through the "SetConfig" client and returns the server's ResultDictionary.
 */
using Flurl.Http;
using BriteLio.Transport.Models;
using BriteLio.Transport.Models.Printing;
using System.Management.Automation;
using DalroTo.BriteLio.Powershell.Models;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Printer
{
    [Cmdlet(VerbsCommon.Set, "MibeZaDefaultPrinter")]

    public class SetDefaultPrinter : CmdletBase<PrinterConfig, ResultDictionary>
    {
        [Parameter(Mandatory = true, ValueFromPipeline = true, ParameterSetName = "manual1")]
        public ushort? Id { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = true, ParameterSetName = "manual2")]
        public string Name { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = true, ParameterSetName = "piped")]
        public PrinterViewModel Printer { get; set; }

        public SetDefaultPrinter() : base("Printer", "SetConfig")
        {

        } 

        public override async Task<PrinterConfig> GetOrigin(CancellationToken ct)
        {
            return await GetOriginAsync<PrinterConfig>("GetConfig", ct);
        }
       
        protected override PrinterConfig CreateModelFromParams()
        {
            // A null Origin or printer list is handed to ThrowIfNotFound before any lookup reads
            // Origin.Printers.
            CmdletUtility.ThrowIfNotFound(Origin?.Printers, "Not Printer Found");

            // Each of these parameters is mandatory in its own parameter set, so only one of the
            // three branches can run in a call.
            if (Id != null)
            {
                SelectDefaultPrinter(p => p.PrnUIdx == Id);
            }

            if (Name != null)
            {
                SelectDefaultPrinter(p => p.PrnName == Name);
            }

            if (Printer != null)
            {
                SelectDefaultPrinter(p => p.PrnUIdx == Printer.Id);
            }

            return Origin;
        }

        private void SelectDefaultPrinter(System.Func<global::BriteLio.Transport.Models.Printing.Printer, bool> comparer)
        {
            // SingleOrDefault returns null when nothing matches and throws
            // InvalidOperationException when more than one printer matches, for example two
            // printers sharing a Name.
            var p = Origin.Printers.SingleOrDefault(comparer);
            CmdletUtility.ThrowIfNotFound(p, $"For {nameof(Printer)}: {Printer}");
            Origin.DefaultPrinter = p.PrnUIdx;
        }

        protected override async Task<ResultDictionary> Execute(PrinterConfig data, CancellationToken ct)
        {
            return await FlurlClient.Request().PostJsonAsync(data, cancellationToken: ct).ReceiveJson<ResultDictionary>();
        }
    }
}
