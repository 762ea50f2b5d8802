/*
 * Runs a Get cmdlet that fetches a JSON array of service configurations and emits at most one of
 * them, the first element.
 */
namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.DalroTo
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Management.Automation;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Flurl.Http;

    [Cmdlet(VerbsCommon.Get, "MibeZaDalroToConSvcConfig")]
    public class GetDalroToConConfig : CmdletBase<Void, DalroToConConfigViewModel>
    {
        public GetDalroToConConfig()
            : base("DalroTo",
                  "GetConConfig")
        {
        }

        protected override async Task<DalroToConConfigViewModel> Execute(Void param, System.Threading.CancellationToken ct)
        {
            // FirstOrDefault turns an empty array into null.
            return (await FlurlClient.Request().GetJsonAsync<IEnumerable<DalroToConConfigViewModel>>(HttpCompletionOption.ResponseContentRead, ct)).FirstOrDefault();
        }

        /// <summary>
        /// Overrides output so that a null result writes nothing to the pipeline instead of a null
        /// object.
        /// </summary>
        protected override void ProcessResult(DalroToConConfigViewModel result)
        {
            if (result is null)
            {
                return;
            }

            WriteObject(result);
        }
    }
}
