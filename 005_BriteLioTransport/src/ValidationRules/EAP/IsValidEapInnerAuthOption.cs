/*
 * Checks an EapConfig's inner authentication choice against its EAP type. Active MD5 or TLS
 * configs pass at once, EAP-TLS inside TTLS is rejected, and otherwise any null or defined inner
 * option is accepted.
 */
using System;
using System.ComponentModel.DataAnnotations;
using BriteLio.Common.Attribute.Validation;
using BriteLio.Transport.Models.EAP;

namespace BriteLio.Transport.ValidationRules.EAP
{
    /// <summary>
    /// Determines whether the selected EAP inner authentication option is valid for the selected EAP type.
    /// </summary>
    /// <seealso cref="ValidationRuleBase{T}" />
    public class IsValidEapInnerAuthOption : ValidationRuleBase<EapConfig>
    {
        public IsValidEapInnerAuthOption()
        {
            // Used only for the undefined-option failure at the end; the TTLS failure returns its
            // own literal text.
            ErrorMessage = "ERROR_EAP_INVALID_INNER_AUTH";
        }

        protected override ValidationResult? IsValidIntern(EapConfig instance, object? property, ValidationContext context)
        {
            // Inactive configs are not exempt: they fall through to the checks below.
            if (instance.IsActive
                && Enum.IsDefined(typeof(EAPTypes), instance.SelectedType)
                && (instance.SelectedType == EAPTypes.MD5 ||
                    instance.SelectedType == EAPTypes.TLS))
            {
                return ValidationResult.Success;
            }
                
            
            // Each failure names the validated member (display name if MemberName is null) plus
            // one EapConfig member, so both fields can show it.
            if (instance.SelectedType == EAPTypes.TTLS && instance.SelectedInnerAuthOption == EAPInnerAuthOption.EAPTLS)
                return new ValidationResult("EAP-TLS is not usable for TTLS"
                                           , new[] { context.MemberName ?? context.DisplayName, nameof(EapConfig.SelectedInnerAuthOption) });
            
            // A null option passes; a value cast from an integer outside EAPInnerAuthOption fails.
            return instance.SelectedInnerAuthOption == null || Enum.IsDefined(typeof(EAPInnerAuthOption), instance.SelectedInnerAuthOption)
                       ? ValidationResult.Success
                       : new ValidationResult(ErrorMessage
                                             , new[] { context.MemberName ?? context.DisplayName, nameof(EapConfig.SelectedType) });
        }
    }
}
