/*
 * Checks an EAP configuration with two rules, and an inactive configuration passes both.
 * IsValidEapType rejects an active configuration whose SelectedType is not a member of EAPTypes.
 * IsValidEapAuthOption checks SelectedAuthOption only for active PEAP configurations and passes
 * when the type is undefined, so only IsValidEapType reports a bad type.
 */
using System;
using System.ComponentModel.DataAnnotations;
using BriteLio.Common.Attribute.Validation;
using BriteLio.Transport.Models.EAP;
using BriteLio.Transport.Translation;

namespace BriteLio.Transport.ValidationRules.EAP
{
    public class IsValidEapAuthOption : ValidationRuleBase<EapConfig>
    {
        public IsValidEapAuthOption()
        {
            ErrorMessage =
                TranslationKey.ERROR_EAP_INVALID_AUTH.ToString();
        }

        protected override ValidationResult IsValidIntern(EapConfig instance, object property,
            ValidationContext context)
        {
            // Inactive, undefined and non-PEAP types all pass here, so an undefined type is
            // reported only by IsValidEapType below.
            if (!instance.IsActive || !Enum.IsDefined(typeof(EAPTypes), instance.SelectedType) ||
                instance.SelectedType != EAPTypes.PEAP)
            {
                return ValidationResult.Success;
            }

            // A null auth option passes. Only a set value that matches no EAPAuthOption member
            // fails.
            if (instance.SelectedAuthOption.HasValue && !Enum.IsDefined(typeof(EAPAuthOption), instance.SelectedAuthOption))
            {
                // Reported against the validated member, or its display name when MemberName is
                // null, together with SelectedType.
                return new ValidationResult(ErrorMessage, new[]
                {
                    context.MemberName ?? context.DisplayName,
                    nameof(EapConfig.SelectedType)
                });
            }

            return ValidationResult.Success;
        }
    }

    public class IsValidEapType : ValidationRuleBase<EapConfig>
    {
        public IsValidEapType()
        {
            ErrorMessage =
                TranslationKey.ERROR_EAP_INVALID_TYPE.ToString();
        }

        protected override ValidationResult IsValidIntern(EapConfig instance, object property,
            ValidationContext context)
        {
            if (!instance.IsActive)
            {
                return ValidationResult.Success;
            }
            
            if (Enum.IsDefined(typeof(EAPTypes), instance.SelectedType))
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(ErrorMessage, new[]
            {
                context.MemberName ?? context.DisplayName,
                nameof(EapConfig.SelectedType)
            });
        }
    }
}
