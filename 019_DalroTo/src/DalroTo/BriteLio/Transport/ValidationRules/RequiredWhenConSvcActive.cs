/*
 * Rule for DalroToConConfig that requires a non-blank property value while IsActive is true;
 * inactive configurations pass whatever the value.
 */
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Transport.Models.Service;

namespace DalroTo.BriteLio.Transport.ValidationRules
{
    internal class RequiredWhenConSvcActive : ValidationRuleBase<DalroToConConfig>
    {
        protected override ValidationResult IsValidIntern(DalroToConConfig instance, object property, ValidationContext context)
        {
            if (!instance.IsActive)
                return ValidationResult.Success;

            // The message is a fixed key, so an ErrorMessage set on the ValidateByRuleAttribute
            // doesn't change it.
            var validationResult = new ValidationResult("ERROR_CON_ACTIVE_AND_NOT_COMPLETE", System.Linq.Enumerable.Repeat(context.MemberName ?? context.DisplayName, 1));

            if (string.IsNullOrWhiteSpace(property?.ToString()))
                return validationResult;

            return ValidationResult.Success;
        }
    }
}
