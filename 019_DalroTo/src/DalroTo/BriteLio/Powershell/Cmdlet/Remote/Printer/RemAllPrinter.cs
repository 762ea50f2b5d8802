/*
 * Posts a default-constructed PrinterConfig through the client set up with "Printer" and
 * "SetConfig", which the cmdlet name presents as removing every printer.
 */
using System.Management.Automation;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using BriteLio.Transport.Models;
using BriteLio.Transport.Models.Printing;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Printer
{
    [Cmdlet(VerbsCommon.Remove, "MibeZaAllPrinter")]
    public class RemAllPrinter : CmdletBase<Void, Void>
    {
        public RemAllPrinter() : base("Printer", "SetConfig")
        {
        }

        protected override async Task<Void> Execute(Void config, CancellationToken ct)
        {
            await
                FlurlClient.Request()
                    .PostJsonAsync(new PrinterConfig(), cancellationToken: ct);
            // The response body is never read; only a failed request, via the exception Flurl
            // throws by default, stops the cmdlet.
            return new Void();
        }
    }
}
