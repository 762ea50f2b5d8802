/*
 * Holds a password change request and adds cross-field checks to the attribute rules: the new
 * password must match its confirmation and differ from the old one.
 */
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Common.Attribute.Validation;

namespace DalroTo.BriteLio.Transport.Models.Authentication
{
	public class ChangePasswordData : ModelBase
	{
		[ExtRequired]
		public string PasswordOld { get; set; }

		[Password]
		[ExtRequired]
		[StringLength(256, MinimumLength = 8, ErrorMessage = "ERROR_PASSWORD_LENGTH")]
		public string PasswordNew { get; set; }

		[ExtRequired]
		[Password]
		[StringLength(256, MinimumLength = 8, ErrorMessage = "ERROR_PASSWORD_LENGTH")]
		public string PasswordCon { get; set; }

		public override System.Collections.Generic.IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
		{
			// The comparison is ordinal and case-sensitive, so "Abc" and "abc" do not match.
			if (!string.Equals(PasswordNew, PasswordCon))
			{
				yield return new ValidationResult("ERROR_PASSWORD_NOT_MATCHING");
			}

			// This check runs even when the first one fails, so both errors can be returned
			// together.
			if (string.Equals(PasswordNew, PasswordOld))
			{
				yield return new ValidationResult("ERROR_PASSWORD_NEW_EQUALS_OLD");
			}
		}
	}
}
