/*
 * Checks an SNMP auth passphrase only when a named username property holds non-blank text. It must
 * then be 8 to 32 characters and match the base pattern, which allows any characters except a
 * double quote.
 */
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using BriteLio.Common.Attribute.Validation;

namespace BriteLio.Transport.ValidationRules.SNMP
{
    internal class AuthPassphraseValidation : ExtRegularExpressionAttribute
    {
        private const string PasswordWSpacesPattern = "^[^\"]+$";
        private readonly string _propertyName;

        /// <summary>
        /// The argument is the name of the username property, read by reflection at validation
        /// time, not a username value.
        /// </summary>
        public AuthPassphraseValidation(string username)
            : base(PasswordWSpacesPattern)
        {
            ErrorMessage = "SNMP_ERROR_PASSWORD_INVALID_CHARACTERS";
            _propertyName = username;
        }

        protected override ValidationResult IsValid(object passphrase, ValidationContext validationContext)
        {
            var usernameProperty = validationContext.ObjectType.GetProperty(_propertyName);
            if (usernameProperty == null)
            {
                return new ValidationResult("Unknown property: " + _propertyName + ".");
            }

            var usernameValue = usernameProperty.GetValue(validationContext.ObjectInstance, null)?.ToString();
            var passphraseString = passphrase?.ToString();
            if (!string.IsNullOrWhiteSpace(usernameValue))
            {
                // E.g. a 7-character passphrase fails on length. A 10-character one containing a
                // double quote passes the length check but fails the pattern.
                if (string.IsNullOrEmpty(passphraseString) || passphraseString.Length < 8 || passphraseString.Length > 32)
                {
                    return new ValidationResult("SNMP_PASSWORD_LENGTH_ERROR");
                }

                return base.IsValid(passphrase, validationContext);
            }

            // A null result counts as success, so with no username any passphrase, even empty,
            // passes.
            return null;
        }
    }
}
