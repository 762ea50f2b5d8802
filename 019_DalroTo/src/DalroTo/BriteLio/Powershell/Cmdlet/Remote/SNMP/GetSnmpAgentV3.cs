/*
 * Reads the same agent configuration as GetSnmpAgentV1 and writes only its V3 part: the enabled
 * flag, the username, and the authentication and privacy types with their passphrases.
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
    [Cmdlet(VerbsCommon.Get, "MibeZaSnmpAgentV3")]
    public class GetSnmpAgentV3 : CmdletBase<Void, SnmpAgentConfig>
    {
        public GetSnmpAgentV3() : base("SnmpAgent", "GetAgentConfig") { }

        protected override async Task<SnmpAgentConfig> Execute(Void param, CancellationToken ct)
        {
            return await FlurlClient
                .Request()
                .GetJsonAsync<SnmpAgentConfig>();
        }

        protected override void ProcessResult(SnmpAgentConfig processedResult)
        {
            // A null reply and a missing V3 section each end the call without writing an object.
            if (processedResult == null)
            {
                return;
            }
            if (processedResult.V3Config == null)
            {
                return;
            }
            // The transport's EncryptionPassphrase is exposed as PrivacyPassphrase, the name that
            // SetSnmpGlobal uses for the same value.
            var viewModel = new SnmpV3ConfigViewModel()
            {
                IsActive = processedResult.V3Enabled,
                Username = processedResult.V3Config.Username,
                AuthenticationType = processedResult.V3Config.AuthenticationType,
                AuthenticationPassphrase = processedResult.V3Config.AuthenticationPassphrase,
                PrivacyType = processedResult.V3Config.PrivacyType,
                PrivacyPassphrase = processedResult.V3Config.EncryptionPassphrase
            };
            WriteObject(viewModel);
        }
    }
}
