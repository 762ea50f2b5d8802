/*
 * Changes the cloud proxy settings by POSTing a ProxyConfig and returns the TaskReference that the
 * server answers with. GetOrigin reads the current settings with a GET. CreateModelFromParams
 * builds the model either from a piped object or by merging the cmdlet parameters with Origin.
 * Execute then sends that model.
 */
using BriteLio.Transport.Models.Network;
using BriteLio.Transport.Models.Tasks;
using System;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.CloudProxy
{
    using System.Management.Automation;

    [Cmdlet(VerbsCommon.Set, "MibeZaCloudProxy")]
    public class SetCloudProxy : CmdletBase<ProxyConfig, TaskReference>
    {
        public SetCloudProxy() : base("Proxy", "Proxy")
        {
            
        }

        /// <summary>
        /// There are three parameter sets: manual0 needs only IsActive, manual1 needs Address and
        /// TcpPort with IsActive optional, and piped takes a whole ProxyConfig.
        /// </summary>
        [Parameter(ParameterSetName = "manual0", Mandatory = true)]
        [Parameter(ParameterSetName = "manual1", Mandatory = false)]
        public bool? IsActive { get; set; }


        [Parameter(ParameterSetName = "manual1", Mandatory = true)]
        public string Address { get; set; }

        [Parameter(ParameterSetName = "manual1", Mandatory = true)]
        public uint? TcpPort { get; set; }

        [Parameter(ParameterSetName = "piped", Mandatory = false, ValueFromPipeline = true)]
        public ProxyConfig Config { get; set; }

        public override async Task<ProxyConfig> GetOrigin(CancellationToken ct)
        {
            return await FlurlClient.Request().GetJsonAsync<ProxyConfig>(cancellationToken: ct);
        }

        protected override ProxyConfig CreateModelFromParams()
        {
            // A piped Config takes precedence over the single parameters and is copied field by
            // field.
            if (Config != null)
            {
                return new ProxyConfig()
                {
                    IsActive = Config.IsActive,
                    Host = Config.Host,
                    Port = Config.Port
                };
            }
            else
            {
                // Any parameter left null keeps the Origin value. For example, calling with only
                // IsActive set to false (set manual0) sends Host and Port unchanged from Origin.
                return new ProxyConfig()
                {
                    IsActive = this.IsActive ?? Origin.IsActive,
                    Host = this.Address ?? Origin.Host,
                    Port = this.TcpPort ?? Origin.Port
                };
            }
            
        }

        protected override async Task<TaskReference> Execute(ProxyConfig param, CancellationToken ct)
        {
            return await FlurlClient.Request().PostJsonAsync(param, cancellationToken: ct).ReceiveJson<TaskReference>();
        }
    }
}
