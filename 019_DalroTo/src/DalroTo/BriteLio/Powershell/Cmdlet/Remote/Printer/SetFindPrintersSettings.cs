/*
 * Writes the printer discovery settings. A DiscoverConfig is built either from the IsActive and
 * IsAutoAddActive parameters or from a piped FindPrintersSettingsModel, such as the output of the
 * matching Get cmdlet. Execute posts it as JSON and reads the echoed DiscoverConfig without using
 * it.
 */
using System.Management.Automation;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using BriteLio.Transport.Models.DiscoverPrinter;
using DalroTo.BriteLio.Powershell.Models;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Printer
{

    [Cmdlet(VerbsCommon.Set, "MibeZaFindPrintersSettings")]
    [Alias("Set-MibeZaDiscoveredPrinter")]
    [OutputType(typeof(PrinterViewModel))]
    public class SetFindPrintersSettings : CmdletBase<DiscoverConfig, Void>
    {
        public SetFindPrintersSettings() : base("FindPrinter", "POST")
        {
        }

        [Parameter(Mandatory = true, ValueFromPipeline = false,
           ParameterSetName = "manuell")]
        public bool IsActive { get; set; }

        /// <summary>
        /// Optional and false by default, so setting only IsActive also switches auto-add off.
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipeline = false,
            ParameterSetName = "manuell")]
        public bool IsAutoAddActive { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = true,
            ParameterSetName = "piped")]
        public FindPrintersSettingsModel Settings { get; set; }

        protected override DiscoverConfig CreateModelFromParams()
        {
            // AutoAddServiceSettings is dereferenced right after construction, so the
            // DiscoverConfig constructor must create it.
            DiscoverConfig model = new DiscoverConfig();
            // A null Settings means the manual parameter set was bound.
            if (Settings == null)
            {
                model.IsActive = IsActive;
                model.AutoAddServiceSettings.IsActive = IsAutoAddActive;
                return model;
            }

            model.IsActive = Settings.IsActive;
            model.AutoAddServiceSettings.IsActive = Settings.IsAutoAddActive;
            return model;
        }


        protected override async Task<Void> Execute(DiscoverConfig param, CancellationToken ct)
        {
            // Only the two flags are set, so every other DiscoverConfig field is posted with its
            // constructed default.
            await FlurlClient.Request().PostJsonAsync(param, cancellationToken: ct).ReceiveJson<DiscoverConfig>();

            return null;
        }
    }
}
