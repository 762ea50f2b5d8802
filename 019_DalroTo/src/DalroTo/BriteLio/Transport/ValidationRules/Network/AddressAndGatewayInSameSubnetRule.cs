/*
 * Rule for ConfigIpV4, run through ValidateByRuleAttribute, that fails when an explicitly
 * configured gateway is outside the address's subnet. It acts only in Explicit mode and only once
 * Address, Netmask and Gateway all parse. If ParseOrDefault gives null for any of them, the rule
 * passes, so an incomplete or unparsable entry isn't reported here.
 */
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Common.Extensions;
using DalroTo.BriteLio.Transport.Models.Network;
using DalroTo.BriteLio.Transport.Translation;

namespace DalroTo.BriteLio.Transport.ValidationRules.Network
{
    class AddressAndGatewayInSameSubnetRule : ValidationRuleBase<ConfigIpV4>
    {
        public AddressAndGatewayInSameSubnetRule()
        {
            // The message is the translation key's enum name. A non-blank ErrorMessage on the
            // ValidateByRuleAttribute replaces it.
            ErrorMessage = TranslationKey.ERROR_NETWORK_GATEWAY_IN_DIFFERENT_SUBNET.ToString();
        }

        protected override ValidationResult IsValidIntern(ConfigIpV4 instance, object property, ValidationContext context)
        {
            if (IPConfigMode.Explicit != instance.Mode)
            {
                return ValidationResult.Success;
            }

            var ipAddress = instance.Address.ParseOrDefault();
            var netMask = instance.Netmask.ParseOrDefault();
            var gateway = instance.Gateway.ParseOrDefault();

            // This rule does not apply
            if (ipAddress is null)
            {
                return ValidationResult.Success;
            }

            // This rule does not apply
            if (netMask is null)
            {
                return ValidationResult.Success;
            }

            // This rule does not apply
            if (gateway is null)
            {
                return ValidationResult.Success;
            }

            if(!ipAddress.IsInSameSubnet(gateway, netMask))
            {
                // The failure names all four members, so the message attaches to every field
                // involved in the comparison.
                return new ValidationResult(ErrorMessage, new[] { nameof(instance.Gateway), nameof(instance.Address), nameof(instance.Netmask), nameof(instance.Mode) });
            }

            return ValidationResult.Success;
        }
    }
}
