/*
 * Rejects a manual static IPv4 configuration whose address and gateway are the same string. Other
 * modes pass, and so does a configuration where either value is blank.
 */
using System.ComponentModel.DataAnnotations;
using BriteLio.Common.Attribute.Validation;
using BriteLio.Transport.Models.Network;
using BriteLio.Transport.Translation;

namespace BriteLio.Transport.ValidationRules.Network
{
    public class AddressAndGatewayAreDifferentRule : ValidationRuleBase<ConfigIpV4>
    {
        public AddressAndGatewayAreDifferentRule()
        {
            ErrorMessage = TranslationKey.ERROR_NETWORK_ADDRESS_IS_GATEWAY.ToString();
        }

        protected override ValidationResult IsValidIntern(ConfigIpV4 instance, object property, ValidationContext context)
        {
            if (instance.Mode != IPConfigMode.ManualStatic)
            {
                return ValidationResult.Success;
            }

            if (string.IsNullOrWhiteSpace(instance.Address))
            {
                return ValidationResult.Success;
            }

            if (string.IsNullOrWhiteSpace(instance.Gateway))
            {
                return ValidationResult.Success;
            }

            if (!instance.Address.Equals(instance.Gateway))
            {
                return ValidationResult.Success;
            }

            // Lists Address, Gateway and Mode as the affected members, since all three decide the
            // outcome.
            return new ValidationResult(ErrorMessage, new[]
            {
                nameof(ConfigIpV4.Address),
                nameof(ConfigIpV4.Gateway),
                nameof(ConfigIpV4.Mode)
            });
        }
    }
}
