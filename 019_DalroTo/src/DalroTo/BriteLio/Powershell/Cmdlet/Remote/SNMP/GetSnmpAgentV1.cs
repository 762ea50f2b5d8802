/*
 * Reads the SNMP agent configuration and writes only its V1 part as a SnmpV1ConfigViewModel with
 * the enabled flag and the community string.
 */
using System.Management.Automation;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using BriteLio.Powershell.Models;
using BriteLio.Transport.Models.SNMP;
using DalroTo.BriteLio.Powershell.Cmdlet;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.SNMP {
    [Cmdlet(VerbsCommon.Get, "MibeZaSnmpAgentV1")]
    public class GetSnmpAgentV1 : CmdletBase<Void, SnmpAgentConfig>
    {
        public GetSnmpAgentV1() : base("SnmpAgent", "GetAgentConfig") { }

        protected override async Task<SnmpAgentConfig> Execute(Void param, CancellationToken ct)
        {
            return await FlurlClient
                .Request()
                .GetJsonAsync<SnmpAgentConfig>();
        }

        protected override void ProcessResult(SnmpAgentConfig result)
        {
            // A null reply, or one with no V1 section, writes nothing, so the pipeline stays
            // empty.
            if (result?.V1Config == null)
            {
                return;
            }
            // IsActive comes from the top-level V1Enabled flag, not from inside V1Config.
            var viewModel = new SnmpV1ConfigViewModel()
            {
                IsActive = result.V1Enabled,
                Communitystring = result.V1Config.Community
            };
            WriteObject(viewModel);
        }
    }
}
