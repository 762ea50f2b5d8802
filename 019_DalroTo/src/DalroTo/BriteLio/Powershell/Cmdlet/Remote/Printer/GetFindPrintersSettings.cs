/*
 * Reads the printer discovery configuration with a GET request and reduces it to two flags:
 * whether discovery is active and whether auto-add is active. The resulting
 * FindPrintersSettingsModel is the type SetFindPrintersSettings accepts from the pipeline.
 */
using System.Management.Automation;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using BriteLio.Transport.Models.DiscoverPrinter;
using DalroTo.BriteLio.Powershell.Models;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Printer
{
    [Cmdlet(VerbsCommon.Get, "MibeZaFindPrintersSettings")]
    [OutputType(typeof(PrinterViewModel))]
    public class GetFindPrintersSettings : CmdletBase<Void, DiscoverConfig>
    {
        public GetFindPrintersSettings() : base("FindPrinter", "GetSettings")
        {
        }

        protected override async Task<DiscoverConfig> Execute(Void param, CancellationToken ct)
        {
            return await FlurlClient.Request().GetJsonAsync<DiscoverConfig>(cancellationToken: ct);
        }

        protected override void ProcessResult(DiscoverConfig result)
        {
            var model = new FindPrintersSettingsModel()
            {
                IsActive = result.IsActive,
                IsAutoAddActive = result.AutoAddServiceSettings.IsActive
            };
            WriteObject(model);
        }
    }
}
