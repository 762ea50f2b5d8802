/*
 * Reads the device's default configuration with a GET through FlurlClient and copies its port,
 * bandwidth and write-timeout fields into a view model. The Void parameter means the cmdlet takes
 * no input of its own.
 */
using System.Management.Automation;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Flurl;
using Flurl.Http;
using BriteLio.Powershell.Models;
using BriteLio.Transport.Models;
using BriteLio.Transport.Models.Service;
using DalroTo.BriteLio.Powershell.Cmdlet;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.DalroTo {
    [Cmdlet(VerbsCommon.Get, "MibeZaDalroToConfig")]
    public class GetDalroToDefConfig : CmdletBase<Void, DalroToDefConfigViewModel> {
        public GetDalroToDefConfig() : base("DalroTo", "GetDefConfig") { }

        protected override async Task<DalroToDefConfigViewModel> Execute(Void param, CancellationToken ct) {
            // The cancellation token goes with the request, so stopping the cmdlet also cancels
            // the HTTP call.
            var tpConfig = await FlurlClient
                .Request()
                .GetJsonAsync<DalroToDefConfig>(cancellationToken: ct);
            // AdjustUsername and AdjustUsernameEnabled are not copied, so piping this output into
            // Set-MibeZaDalroToConfig cannot carry them; that cmdlet takes them from the device
            // instead.
            return new DalroToDefConfigViewModel() {
                Port = tpConfig.Port,
                BandwidthControl = tpConfig.BandwidthControl,
                EnableBandwidthControl = tpConfig.EnableBandwidthControl,
                WriteTimeout = tpConfig.WriteTimeout
            };
        }
    }
}
