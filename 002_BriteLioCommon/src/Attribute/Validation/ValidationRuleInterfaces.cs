/*
 * Defines the rule contract that ValidateByRuleAttribute instantiates. ValidationRuleBase casts
 * the object under validation to T and passes it, along with the property value, to IsValidIntern.
 */
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Common.Attribute.Validation;

public interface IValidationRule
{
    string ErrorMessage { get; set; }
    ValidationResult IsValid(object instance, ValidationContext context);
}

public abstract class ValidationRuleBase<T> : IValidationRule where T : class
{
    public string ErrorMessage { get; set; }

    public ValidationResult IsValid(object instance, ValidationContext context)
    {
        T validationClass = context.ObjectInstance as T;

        if (validationClass != null)
        {
            return IsValidIntern(validationClass, instance, context);
        }

        // When the containing object is not a T, the rule fails with ErrorMessage for the member
        // instead of throwing.
        return new ValidationResult(ErrorMessage, new[] { context.MemberName });
    }

    protected abstract ValidationResult IsValidIntern(T instance, object property, ValidationContext context);
}
