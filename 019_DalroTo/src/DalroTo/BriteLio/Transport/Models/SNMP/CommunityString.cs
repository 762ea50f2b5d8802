/*
 * Models an SNMP community string of at most 32 characters with a write flag. Validate reports an
 * error when write access is granted but the community is blank. The nested attribute makes a
 * similar check from the flag's side: placed on a boolean, it looks up a named property on the
 * same object by reflection and fails when the flag is true and that property's value is blank.
 */
namespace DalroTo.BriteLio.Transport.Models.SNMP
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	using System.Reflection;
	using Translation;

	public class CommunityString : ModelBase
	{
		public bool WriteRight { get; set; }

		[StringLength(32, ErrorMessage = "SNMP_COMMUNITY_LENGTH_ERROR")]
		public string Community { get; set; }

		public CommunityString()
		{
			WriteRight = false;
			Community = "";
		}

		public CommunityString(bool right, string value)
		{
			WriteRight = right;
			Community = value;
		}


		/// <summary>
		/// Yields at most one result; a blank community passes when WriteRight is false.
		/// </summary>
		public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
		{
			if (WriteRight && string.IsNullOrWhiteSpace(Community))
			{
				yield return new ValidationResult(TranslationKey.RIGHT_ACCESS.ToString());
				// Because this is an iterator, this assignment runs only if the caller asks for
				// another result after the first.
				validationContext.DisplayName = nameof(Community);
			}
		}

		public class WriteRightAttribute : ValidationAttribute
		{
			private readonly string _communityString;

			public WriteRightAttribute(string communityString)
			{
				_communityString = communityString;
			}

			protected override ValidationResult IsValid(object value, ValidationContext validationContext)
			{
				// An unknown property name produces a validation error rather than an exception.
				PropertyInfo property = validationContext.ObjectType.GetProperty(_communityString);
				if (property == null)
				{
					return new ValidationResult(string.Format("Unknown property: {0}", _communityString));
				}

				string right = property.GetValue(validationContext.ObjectInstance)?.ToString();
				// Convert.ToBoolean turns a null value into false, so an unset flag passes; a null
				// property value gives a null string, which counts as blank.
				bool opened = Convert.ToBoolean(value);
				if (opened && string.IsNullOrWhiteSpace(right))
				{
					return new ValidationResult(FormatErrorMessage(validationContext.DisplayName));
				}
				return null;
			}
		}
	}
}
