/*
 * Runs a list of rule types against a property and returns the first failing result. Each type is
 * created through its parameterless constructor, cast to IValidationRule and asked to validate the
 * value, and an exception thrown inside a rule's IsValid becomes a failure carrying that rule's
 * message. Results are produced lazily, so once a rule fails, the later rules are never created.
 * If nothing fails, or the list is empty, FirstOrDefault yields null, which is
 * ValidationResult.Success.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace DalroTo.BriteLio.Common.Attribute.Validation
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    internal class ValidateByRuleAttribute : ValidationAttribute
    {
        public Type[] ValidationRules { get; private set; }

        /// <summary>
        /// creates instance with the given validation rule(s).
        /// </summary>
        public ValidateByRuleAttribute(params Type[] validationRules)
        {
            ValidationRules = validationRules;
        }
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            try
            {
                return GetValidationResults(value, validationContext).FirstOrDefault(r => r != ValidationResult.Success);
            }
            catch (ValidationException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Errors from creating a rule, such as a type without a parameterless constructor,
                // surface as a ValidationException that carries the original message.
                throw new ValidationException(e.Message);
            }
        }

        private IEnumerable<ValidationResult> GetValidationResults(object value, ValidationContext validationContext)
        {
            foreach (var rule in ValidationRules.Select(validationRule => Activator.CreateInstance(validationRule) as IValidationRule))
            {
                // A type that doesn't implement IValidationRule yields a failure with the
                // attribute's own message and ends the run.
                if (rule is null)
                {
                    yield return new ValidationResult(ErrorMessage, Enumerable.Repeat(validationContext.MemberName, 1));
                    break;
                }
                // A non-blank message on the attribute replaces the rule's own message.
                if (!string.IsNullOrWhiteSpace(ErrorMessage))
                {
                    rule.ErrorMessage = ErrorMessage;
                }

                ValidationResult result = null;
                try
                {
                    result = rule.IsValid(value, validationContext);
                }
                catch
                {
                    result = new ValidationResult(rule.ErrorMessage);
                }
                yield return result;
            }
        }
    }
}
