/*
 * Cross-field rules for an IPv4 configuration, each a ValidationRuleBase<ConfigIpV4> whose
 * constructor sets a translation key as ErrorMessage. Most rules act only when Mode is Explicit
 * and pass otherwise; the DNS rule instead passes only for DhcpIpAndDns. Address, Netmask and
 * Gateway are strings parsed through ParseOrDefault, and a rule whose parsed inputs come back null
 * passes. Requiring a value at all is the separate job of RequiredWhenModeIsExplicit. Failures
 * list every member involved, Mode included, so the error is tied to each related field.
 */
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Common.Extensions;
using DalroTo.BriteLio.Transport.Models.Network;
using DalroTo.BriteLio.Transport.Translation;

namespace DalroTo.BriteLio.Transport.ValidationRules.Network
{
    /// <summary>
    /// Makes the member it is attached to mandatory in Explicit mode. In other modes any value
    /// passes.
    /// </summary>
    public class RequiredWhenModeIsExplicit : ValidationRuleBase<ConfigIpV4>
    {
        public RequiredWhenModeIsExplicit()
        {
            this.ErrorMessage = TranslationKey.ERROR_NETWORK_IS_INCOMPLETE.ToString();
        }
        protected override ValidationResult IsValidIntern(ConfigIpV4 instance, object property, ValidationContext context)
        {
            if(instance.Mode != IPConfigMode.Explicit)
            {
                return ValidationResult.Success;
            }
            // Convert.ToString turns null into an empty string, so a null value fails just like
            // blank text. Non-string values are judged by their string form.
            if(!string.IsNullOrWhiteSpace(System.Convert.ToString(property)))
            {
                return ValidationResult.Success;
            }

            // Naming Mode as well attaches the error to both the empty field and the mode that
            // requires it.
            return new ValidationResult(this.ErrorMessage, new[] { context.MemberName ?? context.DisplayName, "Mode" });
        }
    }

    /// <summary>
    /// Requires the gateway to lie in the subnet given by Address and Netmask. The subnet test
    /// itself is IsInSameSubnet from the common extensions.
    /// </summary>
    public class AddressAndGatewayInSameSubnetRule : ValidationRuleBase<ConfigIpV4>
    {
        public AddressAndGatewayInSameSubnetRule()
        {
            this.ErrorMessage = TranslationKey.ERROR_NETWORK_GATEWAY_IN_DIFFERENT_SUBNET.ToString();
        }

        protected override ValidationResult IsValidIntern(ConfigIpV4 instance, object property, ValidationContext context)
        {
            if(instance.Mode != IPConfigMode.Explicit)
            {
                return ValidationResult.Success;
            }

            var address = instance.Address.ParseOrDefault();
            var mask = instance.Netmask.ParseOrDefault();
            // networkAddress holds the parsed Gateway, which is what the subnet test compares with
            // Address.
            var networkAddress = instance.Gateway.ParseOrDefault();

            // If any of the three values comes back null from ParseOrDefault, the check ends with
            // success, so such input never raises this error.
            if(address == null)
            {
                return ValidationResult.Success;
            }
            if(mask == null)
            {
                return ValidationResult.Success;
            }
            if(networkAddress == null)
            {
                return ValidationResult.Success;
            }

            if(address.IsInSameSubnet(networkAddress, mask) == false)
            {
                return new ValidationResult(this.ErrorMessage, new[] { nameof(ConfigIpV4.Gateway), nameof(ConfigIpV4.Address), nameof(ConfigIpV4.Netmask), nameof(ConfigIpV4.Mode) });
            }

            return ValidationResult.Success;
        }
    }

    /// <summary>
    /// Rejects an Address that IsBroadcastAddress reports as the broadcast address for Netmask.
    /// Inputs that parse to null pass.
    /// </summary>
    public class AddressIsNotBroadcastRule : ValidationRuleBase<ConfigIpV4>
    {
        public AddressIsNotBroadcastRule()
        {
            this.ErrorMessage = TranslationKey.ERROR_NETWORK_ADDRESS_IS_BROADCAST.ToString();
        }

        protected override ValidationResult IsValidIntern(ConfigIpV4 instance, object property, ValidationContext context)
        {
            if(instance.Mode != IPConfigMode.Explicit)
            {
                return ValidationResult.Success;
            }

            var address = instance.Address.ParseOrDefault();
            var mask = instance.Netmask.ParseOrDefault();

            if(address == null)
            {
                return ValidationResult.Success;
            }
            if(mask == null)
            {
                return ValidationResult.Success;
            }

            // Success is the normal path. Only a positive broadcast finding falls through to the
            // error.
            if(address.IsBroadcastAddress(mask) == false)
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(this.ErrorMessage, new[] { nameof(ConfigIpV4.Address), nameof(ConfigIpV4.Netmask), nameof(ConfigIpV4.Mode) });
        }
    }

    public class AddressAndGatewayAreDifferentRule : ValidationRuleBase<ConfigIpV4>
    {
        public AddressAndGatewayAreDifferentRule()
        {
            this.ErrorMessage = TranslationKey.ERROR_NETWORK_ADDRESS_IS_GATEWAY.ToString();
        }

        protected override ValidationResult IsValidIntern(ConfigIpV4 instance, object property, ValidationContext context)
        {
            if(instance.Mode != IPConfigMode.Explicit)
            {
                return ValidationResult.Success;
            }


            // Blank values pass here, so this rule never reports a missing field.
            if(string.IsNullOrWhiteSpace(instance.Address))
            {
                return ValidationResult.Success;
            }
            if(string.IsNullOrWhiteSpace(instance.Gateway))
            {
                return ValidationResult.Success;
            }

            if(instance.Address.Equals(instance.Gateway) == false)
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(this.ErrorMessage, new[] { nameof(ConfigIpV4.Address), nameof(ConfigIpV4.Gateway), nameof(ConfigIpV4.Mode) });
        }
    }

    /// <summary>
    /// Same shape as AddressIsNotNetworkRule, but applied to Gateway: the gateway must not be what
    /// IsNetworkAddress reports as the network address for Netmask.
    /// </summary>
    public class GatewayIsNotNetworkRule : ValidationRuleBase<ConfigIpV4>
    {
        public GatewayIsNotNetworkRule()
        {
            this.ErrorMessage = TranslationKey.ERROR_NETWORK_GATEWAY_IS_NETWORK.ToString();
        }

        protected override ValidationResult IsValidIntern(ConfigIpV4 instance, object property, ValidationContext context)
        {
            if(instance.Mode != IPConfigMode.Explicit)
            {
                return ValidationResult.Success;
            }

            // The variable is named address but holds the parsed Gateway.
            var address = instance.Gateway.ParseOrDefault();
            var mask = instance.Netmask.ParseOrDefault();

            if(address == null)
            {
                return ValidationResult.Success;
            }
            if(mask == null)
            {
                return ValidationResult.Success;
            }

            if(address.IsNetworkAddress(mask) == false)
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(this.ErrorMessage, new[] { nameof(ConfigIpV4.Gateway), nameof(ConfigIpV4.Netmask), nameof(ConfigIpV4.Mode) });
        }
    }

    /// <summary>
    /// Gateway counterpart of AddressIsNotBroadcastRule. Here too the local named address holds the
    /// parsed Gateway.
    /// </summary>
    public class GatewayIsNotBroadcastRule : ValidationRuleBase<ConfigIpV4>
    {
        public GatewayIsNotBroadcastRule()
        {
            this.ErrorMessage = TranslationKey.ERROR_NETWORK_GATEWAY_IS_BROADCAST.ToString();
        }

        protected override ValidationResult IsValidIntern(ConfigIpV4 instance, object property, ValidationContext context)
        {
            if(instance.Mode != IPConfigMode.Explicit)
            {
                return ValidationResult.Success;
            }

            var address = instance.Gateway.ParseOrDefault();
            var mask = instance.Netmask.ParseOrDefault();

            if(address == null)
            {
                return ValidationResult.Success;
            }
            if(mask == null)
            {
                return ValidationResult.Success;
            }

            if(address.IsBroadcastAddress(mask) == false)
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(this.ErrorMessage, new[] { nameof(ConfigIpV4.Gateway), nameof(ConfigIpV4.Netmask), nameof(ConfigIpV4.Mode) });
        }
    }

    /// <summary>
    /// Rejects an Address that IsNetworkAddress reports as the network address for Netmask. Inputs
    /// that parse to null pass.
    /// </summary>
    public class AddressIsNotNetworkRule : ValidationRuleBase<ConfigIpV4>
    {
        public AddressIsNotNetworkRule()
        {
            this.ErrorMessage = TranslationKey.ERROR_NETWORK_ADDRESS_IS_NETWORK.ToString();
        }

        protected override ValidationResult IsValidIntern(ConfigIpV4 instance, object property, ValidationContext context)
        {
            if(instance.Mode != IPConfigMode.Explicit)
            {
                return ValidationResult.Success;
            }

            var address = instance.Address.ParseOrDefault();
            var mask = instance.Netmask.ParseOrDefault();

            if(address == null)
            {
                return ValidationResult.Success;
            }
            if(mask == null)
            {
                return ValidationResult.Success;
            }

            if(address.IsNetworkAddress(mask) == false)
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(this.ErrorMessage, new[] { nameof(ConfigIpV4.Address), nameof(ConfigIpV4.Netmask), nameof(ConfigIpV4.Mode) });
        }
    }

    /// <summary>
    /// Forbids entering the same DNS server twice. Unlike the rules above, it also runs for modes
    /// other than Explicit and skips only DhcpIpAndDns.
    /// </summary>
    public class DnsAddressesAreDifferentRule : ValidationRuleBase<ConfigIpV4>
    {
        public DnsAddressesAreDifferentRule()
        {
            ErrorMessage = TranslationKey.ERROR_NETWORK_DNSSRV1_EQ_DNSSRV2.ToString();
        }

        protected override ValidationResult IsValidIntern(ConfigIpV4 instance, object property, ValidationContext context)
        {
            if(instance.Mode == IPConfigMode.DhcpIpAndDns)
            {
                return ValidationResult.Success;
            }

            if(string.IsNullOrWhiteSpace(instance.DnsSrv1))
            {
                return ValidationResult.Success;
            }
            if(string.IsNullOrWhiteSpace(instance.DnsSrv2))
            {
                return ValidationResult.Success;
            }

            // This is an ordinal string comparison, so only textually identical entries fail. The
            // same server written with extra spaces or leading zeros passes.
            if(instance.DnsSrv1.Equals(instance.DnsSrv2) == false)
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(this.ErrorMessage, new[] { nameof(ConfigIpV4.DnsSrv1), nameof(ConfigIpV4.DnsSrv2), nameof(ConfigIpV4.Mode) });
        }
    }
}
