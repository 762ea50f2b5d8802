/*
 * Accepts a boxed int, or a string that parses as an int, within Min to Max, which are fixed at 1
 * to int.MaxValue. Anything that does not parse counts as missing and passes only when AllowNull
 * is set.
 */
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Common.Attribute.Validation
{
	internal class PrinterId : ValidationAttribute
	{
		int Min { get; set; } = 1;
		int Max { get; set; } = int.MaxValue;

		public PrinterId()
		{
			ErrorMessage = "ERROR_INVALID_PRINTER_ID";
		}

		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{
			// Other numeric types, such as long, give null here and are treated as missing.
			var num = value as int?;
			if (num == null && value is string)
			{
				var i = 0;
				if (int.TryParse(value as string, out i))
				{
					num = i;
				}
			}

			if (num == null)
			{
				if (!AllowNull)
				{
					return new ValidationResult(ErrorMessage);
				}
				return ValidationResult.Success;
			}

			if (num > Max || num < Min)
				return new ValidationResult(ErrorMessage);

			return ValidationResult.Success;
		}

		public bool AllowNull { get; set; }
	}
}
