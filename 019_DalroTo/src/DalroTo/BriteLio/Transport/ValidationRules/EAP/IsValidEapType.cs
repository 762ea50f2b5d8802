/*
 * Three data-annotation rules on EapConfig: the EAP type must be a declared EAPTypes value when
 * active, and the outer and inner authentication options, when set, must be declared values unless
 * the config is active with MD5 or TLS. Failures name the validated member plus a related
 * property.
 */
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Transport.Models.EAP;
using System;
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Transport.Translation;

namespace DalroTo.BriteLio.Transport.ValidationRules.EAP
{
    internal class IsValidEapAuthOption : ValidationRuleBase<EapConfig>
    {
        public IsValidEapAuthOption()
        {
            // ErrorMessage holds the translation key's name, not translated text.
            ErrorMessage = TranslationKey.ERROR_EAP_INVALID_AUTH.ToString();
        }

        protected override ValidationResult IsValidIntern(EapConfig instance, object property, ValidationContext context)
        {
            // The skip needs IsActive, so an inactive config still has its auth option checked.
            if (instance.IsActive && Enum.IsDefined(typeof(EAPTypes), instance.SelectedType) && (instance.SelectedType == EAPTypes.MD5 || instance.SelectedType == EAPTypes.TLS))
                return ValidationResult.Success; //rule is not necessary

            // An unset option passes; Enum.IsDefined rejects a numeric value cast to the enum when
            // it matches no declared member.
            if (!instance.SelectedAuthOption.HasValue || Enum.IsDefined(typeof(EAPAuthOption), instance.SelectedAuthOption))
                return ValidationResult.Success;

            // context.MemberName is preferred; DisplayName is used when no member name is set.
            return new ValidationResult(ErrorMessage, new[] { context.MemberName ?? context.DisplayName, nameof(EapConfig.SelectedType) });
        }
    }
    internal class IsValidEapInnerAuthOption : ValidationRuleBase<EapConfig>
    {
        public IsValidEapInnerAuthOption()
        {
            ErrorMessage = TranslationKey.ERROR_EAP_INVALID_INNER_AUTH.ToString();
        }

        protected override ValidationResult IsValidIntern(EapConfig instance, object property, ValidationContext context)
        {
            if (instance.IsActive && Enum.IsDefined(typeof(EAPTypes), instance.SelectedType) && (instance.SelectedType == EAPTypes.MD5 || instance.SelectedType == EAPTypes.TLS))
                return ValidationResult.Success; //rule is not necessary

            // TTLS combined with an EAP-TLS inner method is rejected with a fixed English message
            // rather than a translation key.
            if (instance.SelectedType == EAPTypes.TTLS && instance.SelectedInnerAuthOption == EAPInnerAuthOption.EAPTLS)
                return new ValidationResult("EAP-TLS is not usable for TTLS", new[] { context.MemberName ?? context.DisplayName, nameof(EapConfig.SelectedInnerAuthOption) });

            if (!instance.SelectedInnerAuthOption.HasValue || Enum.IsDefined(typeof(EAPInnerAuthOption), instance.SelectedInnerAuthOption))
                return ValidationResult.Success;

            return new ValidationResult(ErrorMessage, new[] { context.MemberName ?? context.DisplayName, nameof(EapConfig.SelectedType) });

        }
    }
    internal class IsValidEapType : ValidationRuleBase<EapConfig>
    {
        public IsValidEapType()
        {
            ErrorMessage = TranslationKey.ERROR_EAP_INVALID_TYPE.ToString();
        }

        protected override ValidationResult IsValidIntern(EapConfig instance, object property, ValidationContext context)
        {
            // Inactive configs pass whatever their type value is.
            if (!instance.IsActive)
                return ValidationResult.Success;

            if (Enum.IsDefined(typeof(EAPTypes), instance.SelectedType))
                return ValidationResult.Success;

            return new ValidationResult(ErrorMessage, new[] { context.MemberName ?? context.DisplayName, nameof(EapConfig.SelectedType) });
        }
    }
}
