/*
 * Gathers the Ezeep connection settings into one object by reading two server configurations in
 * turn: the Ezeep config from the "Ezeep"/"Config" client, then the personal printing config from
 * a second client made for "PersonalPrinting"/"GetConfig".
 */
using Flurl.Http;
using BriteLio.Transport.Models.Ezeep;
using BriteLio.Transport.Models.PersonalPrinting.RequestModel;
using System;
using System.Management.Automation;
using System.Threading;
using System.Threading.Tasks;
using DalroTo.BriteLio.Powershell.Models;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Network
{
    /// <summary>
    /// Flattened result that renames the server-side fields, for example AuthServer becomes AuthUrl
    /// and ConnServer becomes ApiUrl.
    /// </summary>
    public class EzeepViewModel
    { 
        public string AuthUrl{ get; set; }
        public string ApiUrl{ get; set; }
        public string PrintingUrl{ get; set; }
        public string ClientId{ get; set; }
        public string PullPrintingUrl{ get; set; }
    }

    [Cmdlet(VerbsCommon.Get, "MibeZaEzeepEnvironment")]
    public class GetEzeepEnvironment : CmdletBase<Void, EzeepViewModel>
    {
        public GetEzeepEnvironment() : base("Ezeep", "Config")
        {

        }

        protected override async Task<EzeepViewModel> Execute(Void param, CancellationToken ct)
        {
            var config = await FlurlClient.Request().GetAsync(cancellationToken: ct).ReceiveJson<EzeepConfig>();
            // This second request runs only after the first completes, and PullPrintingUrl is the
            // only value taken from it.
            var request =  await CreateFlurlClient("PersonalPrinting", "GetConfig").Request().GetAsync(cancellationToken: ct).ReceiveJson<PPRequestModel>();

            return new EzeepViewModel() 
            {
                ClientId = config.ClientId,
                AuthUrl = config.AuthServer,
                ApiUrl = config.ConnServer,
                PrintingUrl = config.PrintingServer,
                PullPrintingUrl = request.PullPrinting.Uri
            };
        }
    }
}
