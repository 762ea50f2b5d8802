/*
 * Accepts an int, or a string that parses as an int, within Min..Max (1 through Int32.MaxValue).
 * Anything else counts as missing and passes only with AllowNull.
 */
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Common.Attribute.Validation;

public class PrinterId : ValidationAttribute
{
    private int Min { get; set; } = 1;

    private int Max { get; set; } = System.Int32.MaxValue;

    public PrinterId()
    {
        ErrorMessage = "ERROR_INVALID_PRINTER_ID";
    }

    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        // Boxed ints unbox here. Other numeric types, such as long or a boxed short, give null and
        // are treated as missing.
        var intValue = value as int?;
        if (!intValue.HasValue && value is string)
        {
            int r = 0;
            if (int.TryParse(value as string, out r))
            {
                intValue = r;
            }
        }
        
        if (intValue == null)
        {
            return AllowNull ? ValidationResult.Success : new ValidationResult(ErrorMessage);
        }
        
        if (intValue > Max || intValue < Min)
        {
            return new ValidationResult(ErrorMessage);
        }

        return ValidationResult.Success;
    }

    public bool AllowNull { get; set; }
}
