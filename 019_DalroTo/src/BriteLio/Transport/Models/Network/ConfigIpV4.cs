/*
 * IPv4 settings for the device. Mode defaults to DhcpIpAndDns. Each address field must parse as
 * IPv4 when filled, but may be left blank at the attribute level; the rule types listed in
 * ValidateByRule add checks that span fields. The properties are virtual, so subclasses can
 * override them.
 */
using System;
using System.ComponentModel.DataAnnotations;
using BriteLio.Common.Attribute.Validation;
using BriteLio.Transport.ValidationRules.Network;

namespace BriteLio.Transport.Models.Network
{
    public class ConfigIpV4 : ModelBase
    {
        public virtual IPConfigMode Mode { get; set; } = IPConfigMode.DhcpIpAndDns;

        /// <summary>
        /// The IpAddress check alone accepts a blank value, so any requirement to fill it comes
        /// from the attached rule types.
        /// </summary>
        [IpAddress(IPv4Only = true, AllowNullOrWhitespace = true)]
        [ValidateByRule(typeof(AddressIsNotBroadcastRule), typeof(AddressIsNotNetworkRule), typeof(RequiredWhenModeIsExplicit))]
        public virtual string Address { get; set; }

        [IpAddress(IPv4Only = true, AllowNullOrWhitespace = true)]
        [ValidateByRule(typeof(RequiredWhenModeIsExplicit))]
        public virtual string Netmask { get; set; }

        [IpAddress(IPv4Only = true, AllowNullOrWhitespace = true)]
        [ValidateByRule(typeof(GatewayIsNotBroadcastRule), typeof(GatewayIsNotNetworkRule), typeof(AddressAndGatewayInSameSubnetRule), typeof(AddressAndGatewayAreDifferentRule))]
        public virtual string Gateway { get; set; }

        [IpAddress(IPv4Only = true, AllowNullOrWhitespace = true)]
        public virtual string DnsSrv1 { get; set; }

        [IpAddress(IPv4Only = true, AllowNullOrWhitespace = true)]
        [ValidateByRule(typeof(DnsAddressesAreDifferentRule))]
        public virtual string DnsSrv2 { get; set; }

        [HostName(Types = new[] { UriHostNameType.Dns }, AllowNullOrWhitespace = true)]
        public string Suffix { get; set; }
    }
}
