/*
 * Reads the global SNMP manager settings with a GET. Execute returns the nested transport object
 * unchanged, and ProcessResult converts it into a SnmpGlobalConfigViewModel that holds both the V1
 * community and the V3 credentials, then writes it without calling base.ProcessResult.
 */
using System.Management.Automation;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using BriteLio.Powershell.Models;
using BriteLio.Transport.Models.SNMP;
using BriteLio.Transport.Models.SNMP.V1;
using BriteLio.Transport.Models.SNMP.V3;
using DalroTo.BriteLio.Powershell.Cmdlet;
using DalroTo.BriteLio.Powershell.Models;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.SNMP {
    /// <summary>
    /// Returns a flattened view model in place of the nested transport object, so its output can be
    /// piped into Set-MibeZaSnmpGlobal.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "MibeZaSnmpGlobal")]
    public class GetSNMPGlobal : CmdletBase<Void, SnmpGlobalConfig> {

        public GetSNMPGlobal() : base("SnmpManager", "GetGlobalSnmpConfig") { }

        protected override void ProcessResult(SnmpGlobalConfig result) {
            // V1Config and V3Config are both dereferenced without null checks, so a reply that
            // lacks either section throws here.
            var viewModel = new SnmpGlobalConfigViewModel() {
                EnableGlobalSnmp = result.IsActive,
                SelectedSnmpVersion = result.SelectedVersion,
                Communitystring = result.V1Config.Community,
                Username = result.V3Config.Username,
                AuthenticationType = result.V3Config.AuthenticationType,
                AuthenticationPassphrase = result.V3Config.AuthenticationPassphrase,
                PrivacyType = result.V3Config.PrivacyType,
                PrivacyPassphrase = result.V3Config.EncryptionPassphrase,
            };
            WriteObject(viewModel);
        }

        protected override async Task<SnmpGlobalConfig> Execute(Void param, CancellationToken ct) {
            // The GET goes to the URL that FlurlClient already targets; no path or query is added
            // here.
            return await FlurlClient
                .Request()
                .GetJsonAsync<SnmpGlobalConfig>();
        }
    }
}
