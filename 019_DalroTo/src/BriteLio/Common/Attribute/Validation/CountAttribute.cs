/*
 * Checks that a list-valued property holds between Min and Max items, bounds included. Null
 * passes, so pair it with a required check when the list must exist.
 */
using System.Collections;
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Common.Attribute.Validation
{
	class CountAttribute : ValidationAttribute
	{
		public CountAttribute(int min = 0, int max = int.MaxValue)
		{
			Min = min;
			Max = max;
			ErrorMessage = "ERROR_COUNT_OUT_OF_RANGE";
		}

		int Min { get; set; }
		int Max { get; set; }

		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{
			var invalid = new ValidationResult(ErrorMessage);

			if (value == null)
			{
				return ValidationResult.Success;
			}
			var list = value as IList;

			// A value that is not an IList, such as a plain IEnumerable, fails instead of being
			// counted; for example, with min 1 and max 3, a list of 0 items fails and one of 3
			// passes.
			if(list == null)
			{
				return invalid;
			}

			var count = list.Count;
			if (count > Max || count < Min)
			{
				return invalid;
			}
			return ValidationResult.Success;
		}
	}
}
