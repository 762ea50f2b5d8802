/*
 * Changes only the adjust-username settings of the device's default configuration. GetOrigin first
 * reads the current config into Origin. CreateModelFromParams then merges in either the manual
 * parameters or a piped AdjustUsernameViewModel, and Execute posts the whole object and returns
 * the device's ResultDictionary. Port, bandwidth control and write timeout are always copied from
 * Origin. Both builders read Origin, so GetOrigin must run before CreateModelFromParams.
 */
using System.Management.Automation;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using BriteLio.Powershell.Models;
using BriteLio.Transport.Models;
using BriteLio.Transport.Models.Service;
using DalroTo.BriteLio.Powershell.Cmdlet;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.DalroTo {
    [Cmdlet(VerbsCommon.Set, "MibeZaAdjustUsername")]
    public class SetAdjustUsername : CmdletBase<DalroToDefConfig, ResultDictionary> {
        public SetAdjustUsername() : base("DalroTo", "SetDefConfig") { }

        /// <summary>
        /// In the manual set, a parameter that is left out stays null and the value from Origin is
        /// kept.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "manual")]
        public string Username { get; set; }
        
        [Parameter(Mandatory = false, ParameterSetName = "manual")]
        public bool? Enabled { get; set; }

        [Parameter(Mandatory = true, ParameterSetName = "piped", ValueFromPipeline = true)]
        public AdjustUsernameViewModel Config { get; set; }

        public override async Task<DalroToDefConfig> GetOrigin(CancellationToken ct) {
            return await GetOriginAsync<DalroToDefConfig>("GetDefConfig", ct);
        }

        protected override DalroToDefConfig CreateModelFromParams() {
            // Config is bound only in the piped set, so null here means the manual parameters are
            // in use.
            if (Config == null) {
                return CreateConfigFromParams(Origin);
            }
            return CreateConfigFromViewModel(); // <- from pipeline
        }
        protected override async Task<ResultDictionary> Execute(DalroToDefConfig param, CancellationToken ct) {
            return await FlurlClient
                .Request()
                .PostJsonAsync(param, cancellationToken: ct)
                .ReceiveJson<ResultDictionary>();
        }

        /// <summary>
        /// Example: -Username "x" without -Enabled sends AdjustUsername "x", and
        /// AdjustUsernameEnabled keeps the value the device already had.
        /// </summary>
        private DalroToDefConfig CreateConfigFromParams(DalroToDefConfig origin) {
            var config = new DalroToDefConfig() {
                Port = origin.Port,
                BandwidthControl = origin.BandwidthControl,
                EnableBandwidthControl = origin.EnableBandwidthControl,
                WriteTimeout = origin.WriteTimeout,
                AdjustUsername = this.Username ?? origin.AdjustUsername,
                AdjustUsernameEnabled = this.Enabled ?? origin.AdjustUsernameEnabled
            };
            return config;
        }

        /// <summary>
        /// Both piped values replace the device's values as they are, with no fallback to Origin,
        /// unlike the manual path.
        /// </summary>
        private DalroToDefConfig CreateConfigFromViewModel() {
            var config = new DalroToDefConfig() {
                Port = this.Origin.Port,
                BandwidthControl = this.Origin.BandwidthControl,
                EnableBandwidthControl = this.Origin.EnableBandwidthControl,
                WriteTimeout = this.Origin.WriteTimeout,
                AdjustUsername = this.Config.Username,
                AdjustUsernameEnabled = this.Config.Enabled
            };
            return config;
        }
    }
}
