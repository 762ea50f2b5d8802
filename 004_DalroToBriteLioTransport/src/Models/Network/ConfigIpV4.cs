/*
 * Defines the IPv4 settings of the interface. Mode chooses between DHCP and explicit addressing,
 * and it defaults to DhcpIpAndDns. Each address field is checked by IpAddress as IPv4, with empty
 * values allowed. The ValidateByRule types listed on Address, Netmask, Gateway and DnsSrv2 add
 * further checks. Those checks relate the fields to the mode, to each other and to the subnet.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Transport.ValidationRules.Network;

namespace DalroTo.BriteLio.Transport.Models.Network
{
    public class ConfigIpV4 : ModelBase
    {
        /// <summary>
        /// The members are virtual, so subclasses can override them along with their attributes.
        /// </summary>
        public virtual IPConfigMode Mode { get; set; } = IPConfigMode.DhcpIpAndDns;

        /// <summary>
        /// Empty passes the format check, so whether Address must be filled is left to
        /// RequiredWhenModeIsExplicit.
        /// </summary>
        [ValidateByRule(typeof(AddressIsNotBroadcastRule), typeof(AddressIsNotNetworkRule), typeof(RequiredWhenModeIsExplicit))]
        [IpAddress(IPv4Only = true, AllowNullOrWhitespace = true)]
        public virtual string Address { get; set; }


        [ValidateByRule(typeof(RequiredWhenModeIsExplicit))]
        [IpAddress(IPv4Only = true, AllowNullOrWhitespace = true)]
        public virtual string Netmask { get; set; }


        [ValidateByRule(typeof(GatewayIsNotBroadcastRule), typeof(GatewayIsNotNetworkRule), typeof(AddressAndGatewayInSameSubnetRule), typeof(AddressAndGatewayAreDifferentRule))]
        [IpAddress(IPv4Only = true, AllowNullOrWhitespace = true)]
        public virtual string Gateway { get; set; }


        [IpAddress(IPv4Only = true, AllowNullOrWhitespace = true)]
        public virtual string DnsSrv1 { get; set; }


        [ValidateByRule(typeof(DnsAddressesAreDifferentRule))]
        [IpAddress(IPv4Only = true, AllowNullOrWhitespace = true)]
        public virtual string DnsSrv2 { get; set; }

        /// <summary>
        /// An optional DNS suffix, which must be a valid DNS host name when it is given.
        /// </summary>
        [HostName(Types = new[] { System.UriHostNameType.Dns }, AllowNullOrWhitespace = true)]
        public string Suffix { get; set; }
    }
}
