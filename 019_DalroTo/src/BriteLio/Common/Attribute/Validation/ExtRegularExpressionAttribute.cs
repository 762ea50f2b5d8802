/*
 * Base regex check used by several attributes. Whether null or whitespace input passes depends
 * only on AllowNullOrWhitespace; any other value is turned into a string with ToString and must
 * match Pattern.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

namespace BriteLio.Common.Attribute.Validation
{
	class ExtRegularExpressionAttribute : ValidationAttribute
	{
		public string Pattern { get; set; }

		public ExtRegularExpressionAttribute(string pattern)
		{
			Pattern = pattern;
		}

		/// <summary>
		/// Defaults to false, so blank input fails unless a subclass or a usage sets it.
		/// </summary>
		public bool AllowNullOrWhitespace { get; set; }

		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{
			if (value == null)
			{
				if (!AllowNullOrWhitespace)
				{
					return new ValidationResult(ErrorMessage);
				}
				return ValidationResult.Success;
			}

			var val = value as string ?? value.ToString();

			if (string.IsNullOrWhiteSpace(val))
			{
				if (!AllowNullOrWhitespace)
				{
					return new ValidationResult(ErrorMessage);
				}
				return ValidationResult.Success;
			}

			// IsMatch is unanchored, so a pattern without ^ and $ passes when any substring
			// matches.
			if (!Regex.IsMatch(val, Pattern))
				return new ValidationResult(ErrorMessage);

			return ValidationResult.Success;
		}
	}
}
