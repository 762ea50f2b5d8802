/*
 * Requires a printer name of 1 to 128 characters with no backslash, comma, CR or LF anywhere and
 * no dot as the first character, so ".lp" fails while "lp.1" passes. Null and whitespace are
 * rejected.
 */
namespace DalroTo.BriteLio.Common.Attribute.Validation
{
    /// <summary>
    /// See <see href="https://learn.microsoft.com/de-de/windows/win32/printdocs/printer-info-2"/>
    /// And <see href="https://learn.microsoft.com/de-de/windows/win32/psa/registry-key-names"/>
    /// And <see href="https://learn.microsoft.com/de-de/windows/win32/sysinfo/naming-a-computer"/>
    /// </summary>
    internal class PrinterNameAttribute : ExtRegularExpressionAttribute
    {
        public PrinterNameAttribute() : base("^[^\\\\,\\n\\r\\.][^\\\\,\\n\\r]{0,127}$")
        {
            AllowNullOrWhitespace = false;
            ErrorMessage = "ERROR_PRINTER_NAME_INVALID";
        }
    }
}
