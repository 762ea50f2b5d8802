/*
 * Blank input passes; otherwise 1 to 128 characters with no backslash, comma or line break, and
 * not starting with a dot or '#'.
 */
namespace BriteLio.Common.Attribute.Validation
{
	class AdjustUserNameAttribute : ExtRegularExpressionAttribute
	{
		public AdjustUserNameAttribute() : base("^[^\\\\,\\n\\r\\.\\#][^\\\\,\\n\\r]{0,127}$")
		{
			AllowNullOrWhitespace = true;
			ErrorMessage = "ERROR_ADDITIONAL_USER_NAME_INVALID";
		}
	}
}
