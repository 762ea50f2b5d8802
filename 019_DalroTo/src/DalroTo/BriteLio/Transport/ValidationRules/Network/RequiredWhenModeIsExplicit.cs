/*
 * Rule for ConfigIpV4 that makes the decorated property mandatory in Explicit mode and ignores it
 * in any other mode.
 */
using System;
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Common.Extensions;
using DalroTo.BriteLio.Transport.Models.Network;
using DalroTo.BriteLio.Transport.Translation;

namespace DalroTo.BriteLio.Transport.ValidationRules.Network
{
    class RequiredWhenModeIsExplicit : ValidationRuleBase<ConfigIpV4>
    {
        public RequiredWhenModeIsExplicit()
        {
            ErrorMessage = TranslationKey.ERROR_NETWORK_IS_INCOMPLETE.ToString();
        }

        protected override ValidationResult IsValidIntern(ConfigIpV4 instance, object property, ValidationContext context)
        {
            if (IPConfigMode.Explicit != instance.Mode)
            {
                return ValidationResult.Success;
            }

            // Convert.ToString turns null into an empty string, so null, empty and whitespace-only
            // values all fail here.
            if(!string.IsNullOrWhiteSpace(Convert.ToString(property)))
            {
                return ValidationResult.Success;
            }
            // Mode is listed beside the member, so the error also shows on the mode field.
            return new ValidationResult(ErrorMessage, new[] { context.MemberName ?? context.DisplayName, nameof(instance.Mode) });
        }
    }
}
