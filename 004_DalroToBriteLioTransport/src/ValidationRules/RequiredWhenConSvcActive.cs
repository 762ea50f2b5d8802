/*
 * Makes a member mandatory only while the DalroToConConfig is active. An inactive config always
 * passes. An active one fails when the value is null or its string form is blank, reporting the
 * literal key ERROR_CON_ACTIVE_AND_NOT_COMPLETE against that single member.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Transport.Models.Service;

namespace DalroTo.BriteLio.Transport.ValidationRules
{
    public class RequiredWhenConSvcActive : ValidationRuleBase<DalroToConConfig>
    {
        protected override ValidationResult IsValidIntern(DalroToConConfig instance, object property, ValidationContext context)
        {
            if (instance.IsActive == false)
            {
                return ValidationResult.Success;
            }

            var invalid = new ValidationResult("ERROR_CON_ACTIVE_AND_NOT_COMPLETE", Enumerable.Repeat(context.MemberName ?? context.DisplayName, 1));

            if (string.IsNullOrWhiteSpace(property?.ToString()))
            {
                return invalid;
            }

            return ValidationResult.Success;
        }
    }
}
