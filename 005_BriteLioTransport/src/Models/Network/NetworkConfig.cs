using BriteLio.Common.Attribute.Validation;
using BriteLio.Common.Logging;
using BriteLio.Transport.ValidationRules.Network;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace BriteLio.Transport.Models.Network
{
    /// <summary />
    public class ConfigDesc : ModelBase
    {
        /// <summary>
        /// No effect on UI (yet).
        /// </summary>
        public string Comments { get; set; }

        /// <summary />
        public string Location { get; set; }

        /// <summary>
        /// Read-only
        /// </summary>
        public string MAC { get; set; }

        /// <summary />
        [ExtRegularExpression(
            pattern: @"(^[a-zA-Z0-9]$)|(^[a-zA-Z0-9][a-zA-Z0-9\.-]{0,62}[a-zA-Z0-9]$)",
            AllowNullOrWhitespace = true,
            ErrorMessage = "ERROR_HOSTNAME_INVALID_1"
        )]
        [HostName(Types = new[] { System.UriHostNameType.Dns }, AllowNullOrWhitespace = false, ErrorMessage = "ERROR_HOSTNAME_INVALID_2")]
        public string Hostname { get; set; } = "MibeZa";
    }

    /// <summary />
    public class ConfigIpV4 : ModelBase
    {
        // if anything else here needs the RequiredWhenModeIsExplicit, just add here
        /// <summary />
        [IpAddress(IPv4Only = true, AllowNullOrWhitespace = true)]
        [ValidateByRule(typeof(AddressIsNotBroadcastRule), typeof(AddressIsNotNetworkRule), typeof(RequiredWhenModeIsExplicit))]
        public virtual string Address { get; set; }

        /// <summary />
        [IpAddress(IPv4Only = true, AllowNullOrWhitespace = true)]
        [ValidateByRule(typeof(RequiredWhenModeIsExplicit))]
        public virtual string Netmask { get; set; }

        /// <summary />
        [IpAddress(IPv4Only = true, AllowNullOrWhitespace = true)]
        [ValidateByRule(typeof(GatewayIsNotBroadcastRule), typeof(GatewayIsNotNetworkRule), typeof(AddressAndGatewayInSameSubnetRule),
            typeof(AddressAndGatewayAreDifferentRule))]
        public virtual string Gateway { get; set; }

        /// <summary />
        [IpAddress(IPv4Only = true, AllowNullOrWhitespace = true)]
        public virtual string DnsSrv1 { get; set; }

        /// <summary />
        [IpAddress(IPv4Only = true, AllowNullOrWhitespace = true)]
        [ValidateByRule(typeof(DnsAddressesAreDifferentRule))]
        public virtual string DnsSrv2 { get; set; }

        /// <summary />
        [HostName(Types = new[] { System.UriHostNameType.Dns }, AllowNullOrWhitespace = true)]
        public string Suffix { get; set; }

        /// <summary />
        public virtual IPConfigMode Mode { get; set; } = IPConfigMode.DhcpIpAndDns;
    }

    /// <summary />
    /// <remarks>We are using flat string fields for now, then later use the validation attribute
    /// we have. Current stratos dashboard just accepts the inputs from the UI as-is, no valiation
    /// in front of stratos</remarks>
    public class ConfigIpV6 : ModelBase
    {
        /// <summary />
        public string Address { get; set; }
    }

    /// <summary>
    /// This is 2410, which is way off from the Icinga implementation
    /// </summary>
    /// <remarks><para>
    /// From #ngUI:
    /// - battery is disabled based on hwPlatform and missing bi
    /// - fallback timeout has something too
    /// - dns server 1&2 - different from dns server 1 [ 2018-03-14 At least not for WLAN settings ]
    /// </para></remarks>
    public class NetworkConfig : ModelBase
    {
        /// <summary />
        [ValidateObject(AllowNull = false)]
        public ConfigIpV4 IpV4 { get; set; } = new ConfigIpV4();

        /// <summary />
        [ValidateObject(AllowNull = false)]
        public ConfigIpV6 IpV6 { get; set; } = new ConfigIpV6();

        /// <summary />
        [ValidateObject(AllowNull = false)]
        public ConfigDesc Desc { get; set; } = new ConfigDesc();

        /// <summary />
        [ValidateObject(AllowNull = false)]
        public Models.EAP.EapConfig Eap { get; set; } = new Models.EAP.EapConfig();

        /// <inheritdoc />
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Cross-field checks live in the property attributes and the ValidateByRule rules on
            // ConfigIpV4, such as gateway and address in the same subnet, or DNS 1 and 2 being
            // different. The nested IpV4, IpV6, Desc and Eap objects are validated through
            // ValidateObject, which also rejects null. This override adds no whole-config rule and
            // always yields exactly one Success result. Any check that spans IpV4 and Desc, or
            // IpV4 and Eap, would have to be added here.
            yield return ValidationResult.Success;
        }
    }
}
