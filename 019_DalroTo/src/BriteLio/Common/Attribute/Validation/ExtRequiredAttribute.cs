/*
 * Required check in which null, empty and whitespace-only strings fail, reporting the generic
 * required-field error key.
 */
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Common.Attribute.Validation
{
	internal class ExtRequiredAttribute : RequiredAttribute
	{
		public ExtRequiredAttribute()
		{
			ErrorMessage = "ERROR_FIELD_IS_REQUIRED";
			AllowEmptyStrings = false;
		}
	}
}
