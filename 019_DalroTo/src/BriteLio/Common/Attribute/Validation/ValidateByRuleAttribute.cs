/*
 * Runs the given IValidationRule types against one property and returns the first result that is
 * not success, or success when all rules pass. Rules are created on every call through their
 * parameterless constructors, and a non-blank ErrorMessage on this attribute overrides each rule's
 * own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace BriteLio.Common.Attribute.Validation
{
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	class ValidateByRuleAttribute : ValidationAttribute
	{
		public Type[] ValidationRules { get; private set; }
		public ValidateByRuleAttribute(params Type[] validationRules)
		{
			ValidationRules = validationRules;
		}

		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{
			try
			{
				// ValidationResult.Success is null, so FirstOrDefault yields the first failure or
				// null. Enumeration stops at the first failure, so later rules are never
				// constructed or run.
				return GetValidationResults(value, validationContext).FirstOrDefault(r => r != ValidationResult.Success);
			}
			catch (ValidationException)
			{
				throw;
			}
			catch (Exception e)
			{
				// Other errors, such as one from constructing a rule, become a ValidationException
				// with the same message.
				throw new ValidationException(e.Message);
			}
		}

		private IEnumerable<ValidationResult> GetValidationResults(object value, ValidationContext validationContext)
		{
			foreach (var validationRule in ValidationRules.Select(validationRule => Activator.CreateInstance(validationRule) as IValidationRule))
			{
				// A type that does not implement IValidationRule yields one failure and ends the
				// sequence.
				if (validationRule == null)
				{
					yield return new ValidationResult(ErrorMessage, Enumerable.Repeat(validationContext.MemberName, 1));
					break;
				}

				if (!string.IsNullOrWhiteSpace(ErrorMessage))
				{
					validationRule.ErrorMessage = ErrorMessage;
				}
				ValidationResult validationResult = null;
				try
				{
					validationResult = validationRule.IsValid(value, validationContext);
				}
				catch
				{
					// A rule that throws counts as a failure carrying that rule's error message.
					validationResult = new ValidationResult(validationRule.ErrorMessage);
				}

				yield return validationResult;
			}
		}
	}
}
