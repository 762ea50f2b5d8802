/*
 * Checks an SNMP authentication passphrase only when a sibling username property, named in the
 * constructor, holds non-blank text. The username is read by reflection from the object being
 * validated; if it is blank, the passphrase is accepted whatever it is. Otherwise the passphrase
 * must be 8 to 32 characters long and then pass the inherited pattern, which forbids double
 * quotes.
 */
using BriteLio.Common.Attribute.Validation;
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Transport.ValidationRules.SNMP
{
    public class AuthPassphraseValidation : ExtRegularExpressionAttribute
    {
        /// <summary>
        /// Matches one or more characters, none of them a double quote.
        /// </summary>
        private const string PasswordWSpacesPattern = @"^[^""]+$";
        private readonly string _propertyName;

        public AuthPassphraseValidation(string username) : base(PasswordWSpacesPattern)
        {
            ErrorMessage = "SNMP_ERROR_PASSWORD_INVALID_CHARACTERS";
            _propertyName = username;
        }

        /// <summary>
        /// Once the username is filled in, the passphrase is validated depending on its length.
        /// </summary>
        protected override ValidationResult IsValid(object? passphrase, ValidationContext validationContext)
        {
            var property = validationContext.ObjectType.GetProperty(_propertyName);

            if (property == null)
            {
                // A misspelled property name shows up as a validation failure rather than as an
                // exception.
                return new ValidationResult($"Unknown property: {_propertyName}.");
            }

            var username = property.GetValue(validationContext.ObjectInstance)?.ToString();
            string? rPassphrase;
            if (passphrase != null)
                rPassphrase = passphrase.ToString();
            else
                rPassphrase = null;
            if (!string.IsNullOrWhiteSpace(username))
            {
                if(string.IsNullOrEmpty(rPassphrase) || rPassphrase.Length < 8 || rPassphrase.Length > 32)
                {
                    return new ValidationResult("SNMP_PASSWORD_LENGTH_ERROR");
                }

                else
                {
                    return base.IsValid(passphrase, validationContext);
                }
            }

            return ValidationResult.Success;
        }
    }
}
