/*
 * Updates port, bandwidth control and write timeout in the device's default configuration. It
 * merges new values into the config that GetOrigin reads and posts the full object back. Manual
 * parameters are laid over Origin, while a piped DalroToDefConfigViewModel, such as the output of
 * Get-MibeZaDalroToConfig, supplies all four values directly. Both paths copy the adjust-username
 * fields from Origin, so this cmdlet leaves them as they are.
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
    [Cmdlet(VerbsCommon.Set, "MibeZaDalroToConfig")]
    public class SetDalroToDefConfig : CmdletBase<DalroToDefConfig, ResultDictionary> {
        public SetDalroToDefConfig() : base("DalroTo", "SetDefConfig") { }
        /// <summary>
        /// The nullable parameters let an omitted value be told apart from a given one. Null falls
        /// back to the value in Origin.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "manual")]
        public ushort? Port { get; set; } = null;
        /// <summary>
        /// This is a plain bool that defaults to false, not a nullable. A manual call that omits it
        /// therefore sends false instead of keeping the device's setting.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "manual")]
        public bool EnableBandwidthControl { get; set; } = false;
        [Parameter(Mandatory = false, ParameterSetName = "manual")]
        public uint? BandwidthControl { get; set; } = null;
        [Parameter(Mandatory = false, ParameterSetName = "manual")]
        public int? WriteTimeout { get; set; } = null;
        /// <summary>
        /// Only this set reaches CreateConfigFromViewModel.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = "piped", ValueFromPipeline = true)]
        public DalroToDefConfigViewModel Config { get; set; }

        public override async Task<DalroToDefConfig> GetOrigin(CancellationToken ct) {
            return await GetOriginAsync<DalroToDefConfig>("GetDefConfig", ct);
        }

        protected override DalroToDefConfig CreateModelFromParams() {
            if (Config == null) {
                return CreateConfigFromParams(Origin);
            }
            return CreateConfigFromViewModel();
        }
        protected override async Task<ResultDictionary> Execute(DalroToDefConfig param, CancellationToken ct) {
            return await FlurlClient
                .Request()
                .PostJsonAsync(param, cancellationToken: ct)
                .ReceiveJson<ResultDictionary>();
        }

        private DalroToDefConfig CreateConfigFromParams(DalroToDefConfig origin) {
            // Example: device at port 5000 with write timeout 30. -Port 8080 alone sends Port
            // 8080, WriteTimeout 30 and the device's BandwidthControl, with EnableBandwidthControl
            // false.
            var config = new DalroToDefConfig() {
                Port = Port ?? origin.Port,
                BandwidthControl = BandwidthControl ?? origin.BandwidthControl,
                EnableBandwidthControl = EnableBandwidthControl,
                WriteTimeout = WriteTimeout ?? origin.WriteTimeout,
                AdjustUsername = origin.AdjustUsername,
                AdjustUsernameEnabled = origin.AdjustUsernameEnabled
            };
            return config;
        }

        /// <summary>
        /// The four piped values are used without any fallback to Origin. Only the username fields
        /// come from the device.
        /// </summary>
        private DalroToDefConfig CreateConfigFromViewModel() {
            var config = new DalroToDefConfig() {
                Port = this.Config.Port,
                BandwidthControl = this.Config.BandwidthControl,
                EnableBandwidthControl = this.Config.EnableBandwidthControl,
                WriteTimeout = this.Config.WriteTimeout,
                AdjustUsername = this.Origin.AdjustUsername,
                AdjustUsernameEnabled = this.Origin.AdjustUsernameEnabled
            };
            return config;
        }
    }
}
