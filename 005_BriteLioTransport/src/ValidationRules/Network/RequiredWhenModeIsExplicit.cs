/*
 * Makes the validated member required when the configuration is ManualStatic, and reports a blank
 * value against both the member and Mode. In any other mode the member may be empty.
 */
using System;
using System.ComponentModel.DataAnnotations;
using BriteLio.Common.Attribute.Validation;
using BriteLio.Transport.Models.Network;
using BriteLio.Transport.Translation;

namespace BriteLio.Transport.ValidationRules.Network
{
    public class RequiredWhenModeIsExplicit : ValidationRuleBase<ConfigIpV4>
    {
        public RequiredWhenModeIsExplicit()
        {
            ErrorMessage = TranslationKey.ERROR_NETWORK_IS_INCOMPLETE.ToString();
        }

        protected override ValidationResult IsValidIntern(ConfigIpV4 instance, object property, ValidationContext context)
        {
            if (instance.Mode != IPConfigMode.ManualStatic)
            {
                return ValidationResult.Success;
            }

            // The value is turned into text first. Null becomes an empty string and fails, while a
            // non-string such as the number 0 becomes "0" and passes.
            if (!string.IsNullOrWhiteSpace(Convert.ToString(property)))
            {
                return ValidationResult.Success;
            }

            // Names the member, or its display name when MemberName is null, together with Mode.
            return new ValidationResult(ErrorMessage, new string[]
            {
                context.MemberName ?? context.DisplayName,
                nameof(ConfigIpV4.Mode)
            });
        }
    }
}
