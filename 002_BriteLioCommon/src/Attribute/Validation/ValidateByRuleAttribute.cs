/*
 * Runs the IValidationRule types given at construction, in order, creating each one through its
 * parameterless constructor on every validation. It stops at the first failure, so later rules are
 * never created.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace BriteLio.Common.Attribute.Validation;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
public class ValidateByRuleAttribute : ValidationAttribute
{
    public ValidateByRuleAttribute(params Type[] validationRules)
    {
        ValidationRules = validationRules;
    }

    public Type[] ValidationRules { get; private set; }

    protected override ValidationResult IsValid(Object value, ValidationContext validationContext)
    {
        try
        {
            // ValidationResult.Success is null, so this returns the first non-null result, or
            // null, meaning success, when there is none.
            return GetValidationResults(value, validationContext).FirstOrDefault(r => r != ValidationResult.Success);
        }
        catch (ValidationException)
        {
            throw;
        }
        catch (Exception e)
        {
            // Other exceptions, such as a rule type with no parameterless constructor, are
            // rethrown as ValidationException with the same message.
            throw new ValidationException(e.Message);
        }
    }

    private IEnumerable<ValidationResult> GetValidationResults(Object value, ValidationContext validationContext)
    {
        foreach (var validationRule in ValidationRules.Select(validationRule => Activator.CreateInstance(validationRule) as IValidationRule))
        {
            // A type that does not implement IValidationRule yields this attribute's own error and
            // ends the sequence.
            if (validationRule == null)
            {
                yield return new ValidationResult(ErrorMessage, new[] { validationContext.MemberName });
                break;
            }

            if (!string.IsNullOrWhiteSpace(ErrorMessage))
            {
                validationRule.ErrorMessage = ErrorMessage;
            }

            ValidationResult result = null;
            try
            {
                result = validationRule.IsValid(value, validationContext);
            }
            catch
            {
                // A rule that throws becomes a failure carrying the rule's message, which may
                // already be the overridden one.
                result = new ValidationResult(validationRule.ErrorMessage);
            }


            yield return result;
        }
    }
}
