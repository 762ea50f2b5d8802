/*
 * Reads the SNMP manager's default proxy setting and returns a view model that holds only its
 * enabled flag, the shape that Set-MibeZaSnmpProxy accepts from the pipeline.
 */
using System.Management.Automation;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using BriteLio.Transport.Models.SNMP;
using DalroTo.BriteLio.Powershell.Cmdlet;
using DalroTo.BriteLio.Powershell.Models;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.SNMP {
    [Cmdlet(VerbsCommon.Get, "MibeZaSnmpProxy")]
    public class GetSnmpProxy : CmdletBase<Void, SnmpProxyViewModel>
    {
        public GetSnmpProxy() : base("SnmpManager", "GetDefaultProxy") { }


        protected override async Task<SnmpProxyViewModel> Execute(Void param, CancellationToken ct)
        {
            var proxyConfig = await FlurlClient
                .Request()
                .GetJsonAsync<SnmpProxyConfig>();
            return new SnmpProxyViewModel()
            {
                Enabled = proxyConfig.IsEnabled
            };
        }
    }
}
