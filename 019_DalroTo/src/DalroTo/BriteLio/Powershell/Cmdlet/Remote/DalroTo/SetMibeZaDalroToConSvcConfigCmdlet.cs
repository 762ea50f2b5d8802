/*
 * Posts one connection-service configuration to the device and returns the device's
 * ResultDictionary. There is no GetOrigin step, so the piped or bound object is sent as given.
 * DalroToConConfigViewModel is both the input here and the type that
 * Get-MibeZaDalroToConSvcConfigTest reads ConnectionStatus from. Its address, port, client id and
 * auth key carry the RequiredWhenConSvcActive rule.
 */
using System.Collections.Generic;
using System.Management.Automation;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using BriteLio.Common.Attribute.Validation;
using BriteLio.Transport.Models;
using BriteLio.Transport.Models.Service;
using BriteLio.Transport.ValidationRules.DalroTo;
using DalroTo.BriteLio.Powershell.Cmdlet;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.DalroTo {
    [Cmdlet(VerbsCommon.Set, "MibeZaDalroToConSvcConfig")]
    public class SetDalroToConConfig : CmdletBase<List<DalroToConConfigViewModel>, ResultDictionary> {
        [Parameter(Mandatory = true, ParameterSetName = "p1", ValueFromPipeline = true, Position = 0)]
        public DalroToConConfigViewModel Config { get; set; }
        public SetDalroToConConfig() : base("DalroTo", "SetConConfig") { }

        protected override List<DalroToConConfigViewModel> CreateModelFromParams() {
            // The request body is always a list that holds exactly this one config.
            return new List<DalroToConConfigViewModel>(){ Config };
        }
        protected override async Task<ResultDictionary> Execute(List<DalroToConConfigViewModel> param, CancellationToken ct) {
            return await FlurlClient
                .Request()
                .PostJsonAsync(param, cancellationToken: ct)
                .ReceiveJson<ResultDictionary>();
        }
    }

    public class DalroToConConfigViewModel {
        public bool IsActive { get; set; }
        /// <summary>
        /// AllowNullOrWhitespace lets an empty address pass the host-name check. The
        /// RequiredWhenConSvcActive rule then decides whether it is acceptable.
        /// </summary>
        [HostName(Types = new [] { System.UriHostNameType.Dns, System.UriHostNameType.IPv4, System.UriHostNameType.IPv6}, AllowNullOrWhitespace = true)]
        [ValidateByRule(typeof(RequiredWhenConSvcActive))]
        public string Address { get; set; }
        [ConnectionServicePort]
        [ValidateByRule(typeof(RequiredWhenConSvcActive))]
        public ushort? Port { get; set; } = 4001;
        [ValidateByRule(typeof(RequiredWhenConSvcActive))]
        public uint? ClientId { get; set; }
        [ValidateByRule(typeof(RequiredWhenConSvcActive))]
        public uint? AuthKey { get; set; }
        public uint? ConnectInterval { get; set; }
        /// <summary>
        /// Defaults to 2 when not set.
        /// </summary>
        public int CsPreFork { get; set; } = 2;
        /// <summary>
        /// Get-MibeZaDalroToConSvcConfigTest reads this value to choose its message and colour.
        /// </summary>
        public CsConnectionStatus ConnectionStatus { get; set; }
    }
}
