/*
 * Requires a member of an active DalroToConConfig to hold non-blank text, and lets every member of
 * an inactive config pass unchecked.
 */
using System.ComponentModel.DataAnnotations;
using BriteLio.Common.Attribute.Validation;
using BriteLio.Transport.Models.Service;

namespace BriteLio.Transport.ValidationRules.DalroTo
{
    public class RequiredWhenConSvcActive : ValidationRuleBase<DalroToConConfig>
    {
        protected override ValidationResult IsValidIntern(DalroToConConfig instance, object property, ValidationContext context)
        {
            if (!instance.IsActive)
                return ValidationResult.Success;

            var validationResult = new ValidationResult("ERROR_CON_ACTIVE_AND_NOT_COMPLETE", new[] { context.MemberName ?? context.DisplayName });
            // The value is compared as text, so null, empty or whitespace-only fails, reported
            // against the member name, or the display name when no member name is set.
            return !string.IsNullOrWhiteSpace(property?.ToString()) ? ValidationResult.Success : validationResult;
        }
    }
}
