/*
 * Exposes a Get cmdlet that takes no input. It fetches a configuration object as JSON through the
 * client set up by the base class and returns only its AdjustUsername and AdjustUsernameEnabled
 * values as a view model.
 */
namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.DalroTo
{
    using System.Management.Automation;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Flurl.Http;
    using global::BriteLio.Powershell.Models;
    using global::BriteLio.Transport.Models.Service;

    [Cmdlet(VerbsCommon.Get, "MibeZaAdjustUsername")]
    public class GetAdjustUsername : CmdletBase<Void, AdjustUsernameViewModel>
    {
        public GetAdjustUsername()
            : base("DalroTo", "GetDefConfig")
        {
        }

        protected override async Task<AdjustUsernameViewModel> Execute(Void param, System.Threading.CancellationToken ct)
        {
            // ResponseContentRead makes the request complete only after the whole body has been
            // buffered.
            var res = await FlurlClient.Request().GetJsonAsync<DalroToDefConfig>(HttpCompletionOption.ResponseContentRead, ct);

            return new AdjustUsernameViewModel
            {
                Username = res.AdjustUsername,
                Enabled = res.AdjustUsernameEnabled
            };
        }
    }
}
