/*
 * Validates a value against a regular expression given at construction. Null or whitespace passes
 * only when AllowNullOrWhitespace is set, and every failure returns ErrorMessage.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

namespace BriteLio.Common.Attribute.Validation;

public class ExtRegularExpressionAttribute : ValidationAttribute
{
    public string Pattern { get; set; }

    public ExtRegularExpressionAttribute(string pattern)
    {
        Pattern = pattern;
    }

    public bool AllowNullOrWhitespace { get; set; }

    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        if (value == null)
        {
            return AllowNullOrWhitespace ? ValidationResult.Success : new ValidationResult(ErrorMessage);
        }
        
        // Non-string values are matched through their ToString text, so the number 42 is tested as
        // "42".
        var toValidate = value as string ?? value.ToString();

        if (string.IsNullOrWhiteSpace(toValidate))
        {
            return AllowNullOrWhitespace ? ValidationResult.Success : new ValidationResult(ErrorMessage);
        }

        // The pattern may match anywhere in the text unless it is anchored with ^ and $.
        if (!Regex.IsMatch(toValidate, Pattern))
        {
            return new ValidationResult(ErrorMessage);
        }

        return ValidationResult.Success;
    }
}
