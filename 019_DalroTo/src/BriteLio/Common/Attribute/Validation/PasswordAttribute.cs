/*
 * Requires one or more letters, digits or the symbols ! $ % @ # ^ * & _ - ?, with no length limit;
 * blank input fails.
 */
namespace BriteLio.Common.Attribute.Validation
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
