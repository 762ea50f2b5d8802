/*
 * Limits an SNMP username to 32 characters and forbids double quotes in it.
 */
using System.ComponentModel.DataAnnotations;
using BriteLio.Common.Attribute.Validation;

namespace BriteLio.Transport.ValidationRules.SNMP
{
    internal class UsernameValidation : ExtRegularExpressionAttribute
    {
        /// <summary>
        /// Unlike the passphrase patterns, "*" here also matches an empty string.
        /// </summary>
        private const string UsernamePattern = "^[^\"]*$";

        public UsernameValidation()
            : base(UsernamePattern)
        {
            ErrorMessage = "SNMP_ERROR_USERNAME_INVALID_CHARACTERS";
            AllowNullOrWhitespace = true;
        }

        protected override ValidationResult IsValid(object username, ValidationContext validationContext)
        {
            var usernameValue = username?.ToString();
            // Length is checked before the pattern, so a 33-character name fails on length
            // whatever it contains. Null skips this check and goes to the base.
            if (usernameValue != null && usernameValue.Length > 32)
            {
                return new ValidationResult("AUTHORIZATION_CONFIG_USERNAME_ERROR");
            }

            return base.IsValid(usernameValue, validationContext);
        }
    }
}
