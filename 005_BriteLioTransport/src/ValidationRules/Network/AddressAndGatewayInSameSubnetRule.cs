/*
 * For a manual static IPv4 configuration, parses the address, netmask and gateway. It fails when
 * IsInSameSubnet reports that the gateway and address are not in the same subnet under that
 * netmask. If ParseOrDefault returns null for any of the three fields, the rule passes instead.
 */
using System.ComponentModel.DataAnnotations;
using BriteLio.Common.Attribute.Validation;
using BriteLio.Common.Extensions;
using BriteLio.Transport.Models.Network;
using BriteLio.Transport.Translation;

namespace BriteLio.Transport.ValidationRules.Network
{
    public class AddressAndGatewayInSameSubnetRule : ValidationRuleBase<ConfigIpV4>
    {
        public AddressAndGatewayInSameSubnetRule()
        {
            ErrorMessage = TranslationKey.ERROR_NETWORK_GATEWAY_IN_DIFFERENT_SUBNET.ToString();
        }

        protected override ValidationResult IsValidIntern(ConfigIpV4 instance, object property, ValidationContext context)
        {
            if (instance.Mode != IPConfigMode.ManualStatic)
            {
                return ValidationResult.Success;
            }

            // All three values are parsed before any null check. Each null result below returns
            // success rather than an error.
            var address = instance.Address.ParseOrDefault();
            var mask = instance.Netmask.ParseOrDefault();
            var gw = instance.Gateway.ParseOrDefault();

            if (address == null)
            {
                return ValidationResult.Success;
            }

            if (mask == null)
            {
                return ValidationResult.Success;
            }

            if (gw == null)
            {
                return ValidationResult.Success;
            }

            if (!address.IsInSameSubnet(gw, mask))
            {
                // Lists Gateway first, then Address, Netmask and Mode, because all four affect the
                // subnet comparison.
                return new ValidationResult(ErrorMessage, new[]
                {
                    nameof(ConfigIpV4.Gateway),
                    nameof(ConfigIpV4.Address),
                    nameof(ConfigIpV4.Netmask),
                    nameof(ConfigIpV4.Mode)
                });
            }

            return ValidationResult.Success;
        }
    }
}
