/*
 * Turns an enabled flag into an SnmpProxyConfig and posts it as the SNMP manager's default proxy.
 * The flag is either given directly or piped from Get-MibeZaSnmpProxy. The method returns null.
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
    [Cmdlet(VerbsCommon.Set, "MibeZaSnmpProxy")]
    public class SetSnmpProxy : CmdletBase<SnmpProxyConfig, Void>
    {
        public SetSnmpProxy() : base("SnmpManager", "SetDefaultProxy") { }

        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "fromParam1", Position = 0)]
        public bool IsEnabled { get; set; }

        [Parameter(Mandatory = false, ValueFromPipeline = true, ParameterSetName = "piped", Position = 0)]
        public SnmpProxyViewModel Config { get; set; }

        protected override SnmpProxyConfig CreateModelFromParams()
        {
            // The parameter-based config is always built, but a non-null piped Config takes
            // precedence over it.
            var formParamConfig = new SnmpProxyConfig()
            {
                IsEnabled = this.IsEnabled
            };
            // When Config is null the IsEnabled parameter is used, which is false if it was never
            // bound.
            if (Config != null)
            {
                return new SnmpProxyConfig()
                {
                    IsEnabled = Config.Enabled
                };
            }
            return formParamConfig;
        }


        protected override async Task<Void> Execute(SnmpProxyConfig param, CancellationToken ct)
        {
            var response = await FlurlClient
                .Request()
                .PostJsonAsync(param, cancellationToken: ct)
                .ReceiveJson<Void>();
            return null;
        }
    }
}
