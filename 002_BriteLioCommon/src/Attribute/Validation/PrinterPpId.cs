/*
 * Accepts any string, including an empty one. Every non-string value, null included, fails unless
 * AllowNull is set, in which case it passes.
 */
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Common.Attribute.Validation;

public class PrinterPpId : ValidationAttribute
{
    public PrinterPpId()
    {
        // Uses the same error key as PrinterId.
        ErrorMessage = "ERROR_INVALID_PRINTER_ID";
    }

    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        if (value is not string)
        {
            return AllowNull ? ValidationResult.Success : new ValidationResult(ErrorMessage);
        }

        return ValidationResult.Success;
    }

    public bool AllowNull { get; set; }
}
