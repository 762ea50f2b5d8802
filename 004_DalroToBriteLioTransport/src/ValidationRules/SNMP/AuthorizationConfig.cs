/*
 * Holds AuthPassphraseValidation, an attribute nested in the otherwise empty AuthorizationConfig
 * model. It checks an SNMP authentication passphrase against a sibling username property named in
 * its constructor.
 */
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using DalroTo.BriteLio.Transport.Models;
using DalroTo.BriteLio.Transport.Models.SNMP;
using DalroTo.BriteLio.Transport.Translation;

namespace DalroTo.BriteLio.Transport.ValidationRules.SNMP
{
    public class AuthorizationConfig : ModelBase
	{
        public AuthorizationConfig()
        {
        }

        #region Veryfying Validation Rules
        public class AuthPassphraseValidation : ValidationAttribute
        {
            private readonly string _username;

            public AuthPassphraseValidation(string username)
            {
                _username = username;
            }

            protected override ValidationResult IsValid(object passphrase, ValidationContext validationContext)
            {
                // The username property is looked up by reflection on the validated object's type,
                // so a misspelled name gives an error result instead of an exception.
                var userNameProperty = validationContext.ObjectType.GetProperty(_username);
                if (userNameProperty == null)
                {
                    return new ValidationResult(string.Format("Unknown property: {0}.", _username));
                }

                var username = userNameProperty.GetValue(validationContext.ObjectInstance, null);
                string sPassphrase = passphrase?.ToString();

                if (!string.IsNullOrWhiteSpace(username?.ToString()))
                {
                    // With a username present, the passphrase must be 8 to 32 characters
                    // inclusive: 7 fails, 8 and 32 pass, 33 fails. Without a username, any
                    // passphrase passes.
                    if (string.IsNullOrEmpty(sPassphrase) || sPassphrase.Length < 8 || sPassphrase.Length > 32)
                    {
                        // The translation key is also stored in the attribute's ErrorMessage.
                        var text = ErrorMessage = TranslationKey.SNMP_PASSWORD_LENGTH_ERROR.ToString();
                        var erro = new ValidationResult(text);
                        return erro;
                    }
                }

                // null is the value of ValidationResult.Success, so returning it means valid.
                return null;
            }
        }
        #endregion
	}
}
