/*
 * Accepts only non-empty passwords of ASCII letters, digits and the symbols !$%@#^*&_-?
 */
namespace BriteLio.Common.Attribute.Validation
{
    public class PasswordAttribute: ExtRegularExpressionAttribute
    {
        private const string PasswordPattern = @"^[A-Za-z0-9!$%@#\^*&_\-?]+$";

        public PasswordAttribute() : base(PasswordPattern)
        {
            ErrorMessage = "ERROR_PASSWORD_INVALID_CHARACTERS";
        }
    }
}
