/*
 * Allows only letters, digits and the characters !$%@#^*&_-?. At least one character is required,
 * and null or whitespace fails.
 */
namespace DalroTo.BriteLio.Common.Attribute.Validation
{
    internal class PasswordAttribute : ExtRegularExpressionAttribute
    {
        private const string PasswordPattern = @"^[A-Za-z0-9!$%@#\^*&_\-?]+$";

        public PasswordAttribute() : base(PasswordPattern)
        {
            ErrorMessage = "ERROR_PASSWORD_INVALID_CHARACTERS";
        }
    }
}
