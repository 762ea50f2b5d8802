/*
 * Attribute for an SNMP privacy passphrase that reads two sibling properties by name from the
 * validated object: a Privacy setting and a username. The passphrase is length-checked only when
 * the username is non-blank and Privacy is not NONE; otherwise it passes.
 */
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using DalroTo.BriteLio.Transport.Models.SNMP;
using DalroTo.BriteLio.Transport.Translation;

namespace DalroTo.BriteLio.Transport.ValidationRules.SNMP
{
	public class PrivacyPassphraseValidation : ValidationAttribute
	{
		private readonly string _privacy;
		private readonly string _username;

		public PrivacyPassphraseValidation(string privacy, string username)
		{
			_privacy = privacy;
			_username = username;
		}

		protected override ValidationResult IsValid(object passphrase, ValidationContext validationContext)
		{
			PropertyInfo privacyProperty = validationContext.ObjectType.GetProperty(_privacy);
			if (privacyProperty == null)
			{
				return new ValidationResult(string.Format("Unknown property: {0}.", _privacy));
			}

			var userNameProperty = validationContext.ObjectType.GetProperty(_username);
			if (userNameProperty == null)
			{
				return new ValidationResult(string.Format("Unknown property: {0}.", _username));
			}

			// GetValue returns object, so the Privacy value is unboxed here before it is compared
			// with Privacy.NONE.
			var privacy = (Privacy)privacyProperty.GetValue(validationContext.ObjectInstance, null);
			var username = userNameProperty.GetValue(validationContext.ObjectInstance, null);
			var sPassphrase = passphrase?.ToString();

			if (!string.IsNullOrWhiteSpace(username?.ToString()))
			{
				if (!privacy.Equals(Privacy.NONE))
				{
					// Same 8 to 32 character bound as AuthPassphraseValidation, with the same
					// translation key.
					if (string.IsNullOrEmpty(sPassphrase) || sPassphrase.Length < 8 || sPassphrase.Length > 32)
					{
						var text = ErrorMessage = TranslationKey.SNMP_PASSWORD_LENGTH_ERROR.ToString();
						var erro = new ValidationResult(text);
						return erro;
					}
				}
			}
			return null;
		}
	}
}
