/*
 * Six cross-field rules for a ConfigIpV4: four use IsBroadcastAddress or IsNetworkAddress on the
 * address or gateway with the netmask, one requires address and gateway to differ, and one
 * requires the two DNS servers to differ. Each rule passes when a value it needs is blank or
 * ParseOrDefault yields null for it, so only relations between usable fields are reported; each
 * failure lists the involved member names, Mode included.
 */
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Common.Extensions;
using DalroTo.BriteLio.Transport.Models.Network;
using DalroTo.BriteLio.Common.Attribute.Validation;
using System;
using DalroTo.BriteLio.Transport.Translation;

namespace DalroTo.BriteLio.Transport.ValidationRules.Network
{
    internal class AddressIsNotBroadcastRule : ValidationRuleBase<ConfigIpV4>
    {
        /// <summary>
        /// Each rule stores its translation key's name in ErrorMessage from its constructor.
        /// </summary>
        public AddressIsNotBroadcastRule()
        {
            ErrorMessage = TranslationKey.ERROR_NETWORK_ADDRESS_IS_BROADCAST.ToString();
        }

        protected override ValidationResult IsValidIntern(ConfigIpV4 instance, object property, ValidationContext context)
        {
            // Any mode other than Static passes without looking at the addresses.
            if (instance.Mode != IPConfigMode.Static)
                return ValidationResult.Success;

            var address = instance.Address.ParseOrDefault();
            var addressNetmask = instance.Netmask.ParseOrDefault();
            // A null from ParseOrDefault for either value leaves nothing to compare, so the rule
            // passes.
            if (address == null)
                return ValidationResult.Success;
            if (addressNetmask == null)
                return ValidationResult.Success;

            // The error only arises when the extension reports the address as broadcast for this
            // netmask.
            if (!address.IsBroadcastAddress(addressNetmask))
                return ValidationResult.Success;

            return new ValidationResult(ErrorMessage, new[] { nameof(ConfigIpV4.Address), nameof(ConfigIpV4.Netmask),nameof(ConfigIpV4.Mode) });
        }
    }
    internal class AddressAndGatewayAreDifferentRule : ValidationRuleBase<ConfigIpV4>
    {
        public AddressAndGatewayAreDifferentRule()
        {
            ErrorMessage = TranslationKey.ERROR_NETWORK_ADDRESS_IS_GATEWAY.ToString();
        }

        protected override ValidationResult IsValidIntern(ConfigIpV4 instance, object property, ValidationContext context)
        {
            if (instance.Mode != IPConfigMode.Static)
                return ValidationResult.Success;

            if (string.IsNullOrWhiteSpace(instance.Address))
                return ValidationResult.Success;
            if (string.IsNullOrWhiteSpace(instance.Gateway))
                return ValidationResult.Success;

            if (!instance.Address.Equals(instance.Gateway))
                return ValidationResult.Success;

            return new ValidationResult(ErrorMessage, new[] { nameof(ConfigIpV4.Address), nameof(ConfigIpV4.Gateway), nameof(ConfigIpV4.Mode) });
        }
    }
    internal class GatewayIsNotNetworkRule : ValidationRuleBase<ConfigIpV4>
    {
        public GatewayIsNotNetworkRule()
        {
            ErrorMessage = TranslationKey.ERROR_NETWORK_GATEWAY_IS_NETWORK.ToString();
        }

        protected override ValidationResult IsValidIntern(ConfigIpV4 instance, object property, ValidationContext context)
        {
            if (instance.Mode != IPConfigMode.Static)
                return ValidationResult.Success;

            // Same pattern as the address rules, applied to the gateway; a null gateway or netmask
            // after parsing passes.
            var gateway = instance.Gateway.ParseOrDefault();
            var netmask = instance.Netmask.ParseOrDefault();
            if (gateway == null)
                return ValidationResult.Success;
            if (netmask == null)
                return ValidationResult.Success;

            // The gateway fails when the extension reports it as the network address for the
            // netmask.
            if (!gateway.IsNetworkAddress(netmask))
                return ValidationResult.Success;

            return new ValidationResult(ErrorMessage, new[] { nameof(ConfigIpV4.Gateway), nameof(ConfigIpV4.Netmask), nameof(ConfigIpV4.Mode) });
        }
    }
    internal class GatewayIsNotBroadcastRule : ValidationRuleBase<ConfigIpV4>
    {
        public GatewayIsNotBroadcastRule()
        {
            ErrorMessage = TranslationKey.ERROR_NETWORK_GATEWAY_IS_BROADCAST.ToString();
        }

        protected override ValidationResult IsValidIntern(ConfigIpV4 instance, object property, ValidationContext context)
        {
            if (instance.Mode != IPConfigMode.Static)
                return ValidationResult.Success;

            var gateway = instance.Gateway.ParseOrDefault();
            var netmask = instance.Netmask.ParseOrDefault();
            if (gateway == null)
                return ValidationResult.Success;
            if (netmask == null)
                return ValidationResult.Success;

            // Same inputs as the gateway network rule, but tested for the broadcast address.
            if (!gateway.IsBroadcastAddress(netmask))
                return ValidationResult.Success;

            return new ValidationResult(ErrorMessage, new[] { nameof(ConfigIpV4.Gateway), nameof(ConfigIpV4.Netmask), nameof(ConfigIpV4.Mode) });
        }
    }
    internal class AddressIsNotNetworkRule : ValidationRuleBase<ConfigIpV4>
    {
        public AddressIsNotNetworkRule()
        {
            ErrorMessage = TranslationKey.ERROR_NETWORK_ADDRESS_IS_NETWORK.ToString();
        }

        protected override ValidationResult IsValidIntern(ConfigIpV4 instance, object property, ValidationContext context)
        {
            if (instance.Mode != IPConfigMode.Static)
                return ValidationResult.Success;

            var address = instance.Address.ParseOrDefault();
            var netmask = instance.Netmask.ParseOrDefault();
            if (address == null)
                return ValidationResult.Success;

            if (netmask == null)
                return ValidationResult.Success;

            // Mirrors the address broadcast check, here against the network address.
            if (!address.IsNetworkAddress(netmask))
                return ValidationResult.Success;

            return new ValidationResult(ErrorMessage, new[] { nameof(ConfigIpV4.Address), nameof(ConfigIpV4.Netmask), nameof(ConfigIpV4.Mode) });
        }
    }
    internal class DnsAddressesAreDifferentRule : ValidationRuleBase<ConfigIpV4>
    {
        public DnsAddressesAreDifferentRule()
        {
            ErrorMessage = TranslationKey.ERROR_NETWORK_DNSSRV1_EQ_DNSSRV2.ToString();
        }

        protected override ValidationResult IsValidIntern(ConfigIpV4 instance, object property, ValidationContext context)
        {
            // Unlike the others, this rule runs in every mode except DhcpIpAndDns, Static
            // included.
            if (instance.Mode == IPConfigMode.DhcpIpAndDns)
                return ValidationResult.Success;

            // Two servers are needed to clash, so a blank DnsSrv1 or DnsSrv2 passes; the
            // comparison is again an ordinal match of the raw strings.
            if (string.IsNullOrWhiteSpace(instance.DnsSrv1))
                return ValidationResult.Success;
            if (string.IsNullOrWhiteSpace(instance.DnsSrv2))
                return ValidationResult.Success;

            if (!instance.DnsSrv1.Equals(instance.DnsSrv2))
                return ValidationResult.Success;

            return new ValidationResult(ErrorMessage, new[] { nameof(ConfigIpV4.DnsSrv1), nameof(ConfigIpV4.DnsSrv2), nameof(ConfigIpV4.Mode) });
        }
    }
}
