/*
 * Checks only presence: any string passes, while null or a non-string value passes only when
 * AllowNull is set.
 */
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Common.Attribute.Validation
{
	internal class PrinterPpId : ValidationAttribute
	{
		public PrinterPpId()
		{
			ErrorMessage = "ERROR_INVALID_PRINTER_ID";
		}

		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{
			var str = value as string;
			if (str == null)
			{
				if (!AllowNull)
				{
					return new ValidationResult(ErrorMessage);
				}
				return ValidationResult.Success;
			}

			return ValidationResult.Success;
		}

		/// <summary>
		/// Defaults to false, so a missing value fails unless this is enabled.
		/// </summary>
		public bool AllowNull { get; set; }
	}
}
