/*
 * Reads the cloud proxy settings with a GET request through the base class's FlurlClient and
 * writes them to the PowerShell pipeline. Execute fetches and reshapes the JSON, and ProcessResult
 * emits it.
 */
using BriteLio.Transport.Models.Network;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.CloudProxy
{
    using System.Management.Automation;

    [Cmdlet(VerbsCommon.Get, "MibeZaCloudProxy")]
    public class GetCloudProxy : CmdletBase<Void, ProxyConfig>
    {
        public GetCloudProxy() : base("Proxy", "Proxy" )
        {
            
        }

        protected override async Task<ProxyConfig> Execute(Void param, CancellationToken ct)
        {
            ProxyConfig ret = await FlurlClient.Request().GetJsonAsync<ProxyConfig>(cancellationToken: ct);
            // Only IsActive, Host and Port are copied into a fresh ProxyConfig, so any other data
            // in the response is not passed on.
            return new ProxyConfig()
            {
                IsActive = ret.IsActive,
                Host = ret.Host,
                Port = ret.Port
            };
        }

        protected override void ProcessResult(ProxyConfig config)
        {
            WriteObject(config);
        }
    }
}
