/*
 * Requires 1 to 128 characters with no backslash, comma or line break, not starting with a dot.
 */
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Common.Attribute.Validation;

public class PrinterNameAttribute : ExtRegularExpressionAttribute
{
    public PrinterNameAttribute() : base(@"^[^\\,\n\r\.][^\\,\n\r]{0,127}$")
    {
        this.AllowNullOrWhitespace = false;
        ErrorMessage = "ERROR_PRINTER_NAME_INVALID";
    }
}
