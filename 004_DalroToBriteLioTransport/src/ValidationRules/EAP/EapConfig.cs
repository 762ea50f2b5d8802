/*
 * Three validation rules check the EAP choices of an EapConfig: whether the selected EAP type, the
 * outer authentication option and the inner authentication option hold values defined in their
 * enums. Each rule derives from ValidationRuleBase<EapConfig>, sets a translation key as its
 * ErrorMessage in the constructor and decides in IsValidIntern. Both option rules begin by
 * skipping configs that are active and use MD5 or TLS. The type rule checks only active configs. A
 * failure names the validated member together with another EapConfig member.
 */
using System;
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Transport.Models.EAP;
using DalroTo.BriteLio.Transport.Translation;

namespace DalroTo.BriteLio.Transport.ValidationRules.EAP
{
    public class IsValidEapAuthOption : ValidationRuleBase<EapConfig>
    {
        public IsValidEapAuthOption()
        {
            this.ErrorMessage = TranslationKey.ERROR_EAP_INVALID_AUTH.ToString();
        }

        protected override ValidationResult IsValidIntern(EapConfig instance, object property, ValidationContext context)
        {
            // The skip needs IsActive as well, so an inactive config set to MD5 still has its auth
            // option checked below.
            if(instance.IsActive && Enum.IsDefined(typeof(EAPTypes), instance.SelectedType) && (instance.SelectedType == EAPTypes.MD5 || instance.SelectedType == EAPTypes.TLS))
            {
                return ValidationResult.Success;
            }
            // HasValue is tested first because an empty nullable boxes to null, and Enum.IsDefined
            // throws on null. A cast value such as (EAPAuthOption)99 is not defined and fails.
            if(!instance.SelectedAuthOption.HasValue || Enum.IsDefined(typeof(EAPAuthOption), instance.SelectedAuthOption))
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(this.ErrorMessage, new[] { context.MemberName ?? context.DisplayName, nameof(EapConfig.SelectedType) });
        }
    }

    public class IsValidEapInnerAuthOption : ValidationRuleBase<EapConfig>
    {
        public IsValidEapInnerAuthOption()
        {
            this.ErrorMessage = TranslationKey.ERROR_EAP_INVALID_INNER_AUTH.ToString();
        }
        protected override ValidationResult IsValidIntern(EapConfig instance, object property, ValidationContext context)
        {
            if(instance.IsActive && Enum.IsDefined(typeof(EAPTypes), instance.SelectedType) && (instance.SelectedType == EAPTypes.MD5 || instance.SelectedType == EAPTypes.TLS))
            {
                return ValidationResult.Success;
            }

            // This pairing is rejected before the defined-value test, with a fixed English text
            // rather than the translated ErrorMessage.
            if(instance.SelectedType == EAPTypes.TTLS && instance.SelectedInnerAuthOption == EAPInnerAuthOption.EAPTLS)
            {
                return new ValidationResult("EAP-TLS is not usable for TTLS", new[] { context.MemberName ?? context.DisplayName, nameof(EapConfig.SelectedInnerAuthOption) });
            }

            if(!instance.SelectedInnerAuthOption.HasValue || Enum.IsDefined(typeof(EAPInnerAuthOption), instance.SelectedInnerAuthOption))
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(this.ErrorMessage, new[] { context.MemberName ?? context.DisplayName, nameof(EapConfig.SelectedType) });
        }
    }

    public class IsValidEapType : ValidationRuleBase<EapConfig>
    {
        public IsValidEapType()
        {
            this.ErrorMessage = TranslationKey.ERROR_EAP_INVALID_TYPE.ToString();
        }

        protected override ValidationResult IsValidIntern(EapConfig instance, object property, ValidationContext context)
        {
            if(!instance.IsActive)
            {
                return ValidationResult.Success;
            }

            if(Enum.IsDefined(typeof(EAPTypes), instance.SelectedType))
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(this.ErrorMessage, new[] { context.MemberName ?? context.DisplayName, nameof(EapConfig.SelectedType) });
        }
    }
}
