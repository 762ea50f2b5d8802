/*
 * Fails a manual static IPv4 configuration when IsNetworkAddress reports the gateway as the
 * network address for the netmask. Other modes pass, and so does a configuration where
 * ParseOrDefault returns null for the gateway or the netmask.
 */
using System.ComponentModel.DataAnnotations;
using BriteLio.Common.Attribute.Validation;
using BriteLio.Common.Extensions;
using BriteLio.Transport.Models.Network;
using BriteLio.Transport.Translation;

namespace BriteLio.Transport.ValidationRules.Network
{
    public class GatewayIsNotNetworkRule : ValidationRuleBase<ConfigIpV4>
    {
        public GatewayIsNotNetworkRule()
        {
            ErrorMessage = TranslationKey.ERROR_NETWORK_GATEWAY_IS_NETWORK.ToString();
        }

        protected override ValidationResult IsValidIntern(ConfigIpV4 instance, object property, ValidationContext context)
        {
            if (instance.Mode != IPConfigMode.ManualStatic)
            {
                return ValidationResult.Success;
            }

            // Only the gateway and netmask are needed. The host address plays no part in this
            // rule.
            var gateway = instance.Gateway.ParseOrDefault();
            var mask = instance.Netmask.ParseOrDefault();

            if (gateway == null)
            {
                return ValidationResult.Success;
            }

            if (mask == null)
            {
                return ValidationResult.Success;
            }

            if (!gateway.IsNetworkAddress(mask))
            {
                return ValidationResult.Success;
            }

            // Reported against Gateway, Netmask and Mode, the three inputs that decide the
            // outcome.
            return new ValidationResult(ErrorMessage, new[]
            {
                nameof(ConfigIpV4.Gateway),
                nameof(ConfigIpV4.Netmask),
                nameof(ConfigIpV4.Mode)
            });
        }
    }
}
