/*
 * Requires 1 to 128 characters with no backslash, comma or line break, and not starting with a
 * dot; blank input fails.
 */
namespace BriteLio.Common.Attribute.Validation
{
	internal class PrinterNameAttribute : ExtRegularExpressionAttribute
	{
		public PrinterNameAttribute() : base("^[^\\\\,\\n\\r\\.][^\\\\,\\n\\r]{0,127}$")
		{
			AllowNullOrWhitespace = false;
			ErrorMessage = "ERROR_PRINTER_NAME_INVALID";
		}
	}
}
