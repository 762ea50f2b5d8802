/*
 * Validates a nested object by running Validator.TryValidateObject over all its properties and
 * bundling any failures into a CompositeValidationResult. Null passes unless AllowNull is cleared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Common.Attribute.Validation;

public class ValidateObjectAttribute : ValidationAttribute
{
    public bool AllowNull { get; set; } = true;

    public ValidateObjectAttribute()
    {
        ErrorMessage = "ERROR_VALIDATE_OBJECT";
    }

    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        var result = new List<ValidationResult>();
        if (value == null)
        {
            return AllowNull ? ValidationResult.Success : new ValidationResult(String.Format(ErrorMessage, validationContext?.DisplayName));
        }

        // The fresh context drops the outer context's service provider and items. Deeper objects
        // are checked only if their properties carry this attribute too.
        var nestedContext = new ValidationContext(value);
        Validator.TryValidateObject(value, nestedContext, result, validateAllProperties: true);

        if (result.Count == 0)
        {
            return ValidationResult.Success;
        }

        var compositeValidationResult = new CompositeValidationResult(ErrorMessage);
        result.ForEach(compositeValidationResult.AddResult);
        return compositeValidationResult;
    }
}
