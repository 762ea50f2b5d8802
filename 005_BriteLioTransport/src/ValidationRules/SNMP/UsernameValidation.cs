/*
 * Checks an SNMP username. A null value is passed on as null, a value longer than 32 characters is
 * rejected, and any other value goes to the inherited pattern, which allows the empty string but
 * no double quote.
 */
using BriteLio.Common.Attribute.Validation;
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Transport.ValidationRules.SNMP
{
    public class UsernameValidation : ExtRegularExpressionAttribute
    {
        private const string UsernamePattern = @"^[^""]*$";

        public UsernameValidation() : base(UsernamePattern)
        {
            ErrorMessage = "SNMP_ERROR_USERNAME_INVALID_CHARACTERS";
            AllowNullOrWhitespace = true;
        }

        /// <summary>
        /// The username is validated depending on its length.
        /// </summary>

        protected override ValidationResult IsValid(object? username, ValidationContext validationContext)
        {
            string? name;
            if (username != null)
                name = username.ToString();
            else
                name = null;
            // Only the upper bound is checked here, so an empty name is not rejected by this
            // class.
            if (name != null && name.Length > 32)
            {
                return new ValidationResult("AUTHORIZATION_CONFIG_USERNAME_ERROR");
            }

            return base.IsValid(name, validationContext);
        }
    }
}
