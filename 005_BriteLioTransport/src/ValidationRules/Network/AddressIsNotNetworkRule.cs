/*
 * Fails a manual static IPv4 configuration when IsNetworkAddress reports the address as the
 * network address for the netmask. Other modes pass, and so does a configuration where
 * ParseOrDefault returns null for the address or the netmask.
 */
using System.ComponentModel.DataAnnotations;
using BriteLio.Common.Attribute.Validation;
using BriteLio.Common.Extensions;
using BriteLio.Transport.Models.Network;
using BriteLio.Transport.Translation;

namespace BriteLio.Transport.ValidationRules.Network
{
    public class AddressIsNotNetworkRule : ValidationRuleBase<ConfigIpV4>
    {
        public AddressIsNotNetworkRule()
        {
            ErrorMessage = TranslationKey.ERROR_NETWORK_ADDRESS_IS_NETWORK.ToString();
        }

        protected override ValidationResult IsValidIntern(ConfigIpV4 instance, object property, ValidationContext context)
        {
            if (instance.Mode != IPConfigMode.ManualStatic)
            {
                return ValidationResult.Success;
            }

            // Only the address and netmask are needed. The gateway plays no part in this rule.
            var address = instance.Address.ParseOrDefault();
            var mask = instance.Netmask.ParseOrDefault();

            if (address == null)
            {
                return ValidationResult.Success;
            }

            if (mask == null)
            {
                return ValidationResult.Success;
            }

            if (!address.IsNetworkAddress(mask))
            {
                return ValidationResult.Success;
            }

            // Reported against Address, Netmask and Mode, the three inputs that decide the
            // outcome.
            return new ValidationResult(ErrorMessage, new[]
            {
                nameof(ConfigIpV4.Address),
                nameof(ConfigIpV4.Netmask),
                nameof(ConfigIpV4.Mode)
            });
        }
    }
}
