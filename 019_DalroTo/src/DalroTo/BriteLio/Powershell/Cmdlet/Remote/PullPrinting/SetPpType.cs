using BriteLio.Transport.Models;
using BriteLio.Transport.Models.PersonalPrinting;
using BriteLio.Transport.Models.PersonalPrinting.RequestModel;
using System;
using System.Management.Automation;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Flurl.Http;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.PullPrinting
{
    [Cmdlet(VerbsCommon.Set, "MibeZaPpType")]
    public class SetPpType : CmdletBase<PPRequestModel, ResultDictionary>
    {
        public SetPpType() : base("PersonalPrinting", "SetConfig") { }

        [Parameter(Mandatory = false, ValueFromPipeline = true)]
        public PersonalPrintingType Selected { get; set; }

        [Parameter(Mandatory = false)]
        public PersonalPrintingType Type { get; set; }

        public override async Task<PPRequestModel> GetOrigin(CancellationToken ct)
        {
            // If the appliance returns no configuration, an empty model is used, so Origin is
            // never null when CreateModelFromParams assigns to it.
            return await GetOriginAsync<PPRequestModel>("GetConfig", ct) ?? new PPRequestModel();
        }

        protected override PPRequestModel CreateModelFromParams()
        {
            // Only the selection changes. Every other setting read by GetOrigin is posted back
            // unchanged, so the call does not reset them.
            // -Type names the type; without it the value bound to Selected, from the pipeline, does.
            Origin.Selected = MyInvocation.BoundParameters.ContainsKey(nameof(Type)) ? Type : Selected;

            return Origin;
        }

        protected override async Task<ResultDictionary> Execute(PPRequestModel param, CancellationToken ct)
        {
            return await FlurlClient.Request().PostJsonAsync(param, HttpCompletionOption.ResponseContentRead, ct)
                .ReceiveJson<ResultDictionary>();
        }
    }
}
