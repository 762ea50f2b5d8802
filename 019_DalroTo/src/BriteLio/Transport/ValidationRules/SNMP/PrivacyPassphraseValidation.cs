/*
 * Checks an SNMP privacy passphrase only when a named username property is non-blank and a named
 * privacy property is not Privacy.NONE. When both hold, the passphrase must be 8 to 32 characters
 * with no double quote, through the base pattern.
 */
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using BriteLio.Common.Attribute.Validation;
using BriteLio.Transport.Models.SNMP.V3;

namespace BriteLio.Transport.ValidationRules.SNMP
{
    internal class PrivacyPassphraseValidation : ExtRegularExpressionAttribute
    {
        private const string PasswordWSpacesPattern = "^[^\"]+$";
        private readonly string _privacy;
        private readonly string _username;

        /// <summary>
        /// Both arguments are property names looked up on the validated type, not values.
        /// </summary>
        public PrivacyPassphraseValidation(string privacy, string username)
            : base(PasswordWSpacesPattern)
        {
            ErrorMessage = "SNMP_ERROR_PASSWORD_INVALID_CHARACTERS";
            _privacy = privacy;
            _username = username;
        }

        protected override ValidationResult IsValid(object passphrase, ValidationContext validationContext)
        {
            // Each named property must exist on the runtime type, or the check fails with its
            // name.
            var privacyProperty = validationContext.ObjectType.GetProperty(_privacy);
            if (privacyProperty == null)
            {
                return new ValidationResult($"Unknown property: {_privacy}.");
            }

            var usernameProperty = validationContext.ObjectType.GetProperty(_username);
            if (usernameProperty == null)
            {
                return new ValidationResult($"Unknown property: {_username}.");
            }

            var privacyValue = privacyProperty.GetValue(validationContext.ObjectInstance, null);
            var usernameValue = usernameProperty.GetValue(validationContext.ObjectInstance, null);
            var passphraseString = passphrase?.ToString();
            // The privacy value is unboxed to the Privacy enum so it can be compared with NONE.
            var privacyString = (Privacy)privacyValue;
            // Both conditions are needed: a username with privacy NONE, or privacy set without a
            // username, leaves the passphrase unchecked.
            if (!string.IsNullOrWhiteSpace(usernameValue?.ToString()) && !privacyString.Equals(Privacy.NONE))
            {
                // E.g. "abc" fails here, while a 12-character passphrase goes on to the pattern
                // check.
                if (string.IsNullOrEmpty(passphraseString) || passphraseString.Length < 8 || passphraseString.Length > 32)
                {
                    return new ValidationResult("SNMP_PASSWORD_LENGTH_ERROR");
                }

                return base.IsValid(passphrase, validationContext);
            }

            // Null is the success result.
            return null;
        }
    }
}
