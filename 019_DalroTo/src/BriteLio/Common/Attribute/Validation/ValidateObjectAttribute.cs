using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Common.Attribute.Validation
{
	class ValidateObjectAttribute : ValidationAttribute
	{
		public bool AllowNull { get; set; } = true;

		public ValidateObjectAttribute()
		{
			ErrorMessage = "ERROR_VALIDATE_OBJECT";
		}

		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{
			var results = new List<ValidationResult>();

			if (value == null)
			{
				// ErrorMessage is used as a format string with the display name as {0}.
				if (!AllowNull)
					return new ValidationResult(string.Format(ErrorMessage, validationContext?.DisplayName));
				return ValidationResult.Success;
			}

			// Validates only the object's own property attributes; nested objects need their own
			// ValidateObjectAttribute.
			var context = new ValidationContext(value, null, null);

			// The Validator API does not fully validate the object
			// in the sense that it does not validate deeper than the first level
			Validator.TryValidateObject(value, context, results, true);
			if (results.Count == 0)
			{
				return ValidationResult.Success;
			}
			var compositeResults = new CompositeValidationResult(ErrorMessage);
			results.ForEach(compositeResults.AddResult);
			return compositeResults;
		}
	}
}
