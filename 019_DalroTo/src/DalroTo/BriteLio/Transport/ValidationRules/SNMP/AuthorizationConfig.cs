/*
 * Holds an attribute for passphrase properties that looks up a username property by name. When
 * that username is non-blank, the passphrase must be 8 to 32 characters long; a blank username
 * leaves the passphrase unchecked.
 */
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Transport.Models.SNMP;
using DalroTo.BriteLio.Transport.Models;
using DalroTo.BriteLio.Transport.Translation;

namespace DalroTo.BriteLio.Transport.ValidationRules.SNMP
{
    internal class AuthorizationConfig : ModelBase
    {
        public class AuthPassphraseValidation : ValidationAttribute
        {
            private readonly string _username;
            public AuthPassphraseValidation(string username)
            {
                _username = username;
            }

            protected override ValidationResult IsValid(object passphrase, ValidationContext validationContext)
            {
                // An unknown property name fails with a fixed English message on every call.
                var username = validationContext.ObjectType.GetProperty(_username);
                if (username == null)
                {
                    return new ValidationResult(string.Format("Unknown property: {0}.", _username));
                }

                var usernameValue = username.GetValue(validationContext.ObjectInstance, null);
                string passPhrase = passphrase?.ToString();

                if (!string.IsNullOrWhiteSpace(usernameValue?.ToString()))
                {
                    if (string.IsNullOrEmpty(passPhrase) || passPhrase.Length < 8 || passPhrase.Length > 32)
                    {
                        // For example, username "admin" with passphrase "secret" (6 characters)
                        // ends up here. The assignment also stores the key in the attribute's
                        // ErrorMessage.
                        return new ValidationResult(ErrorMessage = TranslationKey.SNMP_PASSWORD_LENGTH_ERROR.ToString());
                    }
                }
                // null equals ValidationResult.Success, so this passes.
                return null;
            }
        }
    }
}
