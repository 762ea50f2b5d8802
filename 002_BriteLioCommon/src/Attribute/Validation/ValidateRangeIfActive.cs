/*
 * Applies the RangeAttribute check only when another property, named at construction, holds true.
 * False skips the range check, and a missing property or a non-boolean value fails.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Common.Attribute.Validation;

public class ValidateRangeIfActive : RangeAttribute
{
    private readonly string _propertyName;

    public ValidateRangeIfActive(string propertyName, int min, int max, string errorMessage) : base(min, max)
    {
        ErrorMessage = errorMessage;
        _propertyName = propertyName;
    }

    public ValidateRangeIfActive(string propertyName, double min, double max, string errorMessage) : base(min, max)
    {
        ErrorMessage = errorMessage;
        _propertyName = propertyName;
    }

    public ValidateRangeIfActive(string propertyName, Type type, string minimum, string maximum, string errorMessage) : base(type, minimum, maximum)
    {
        ErrorMessage = errorMessage;
        _propertyName = propertyName;
    }

    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        // Looked up by reflection on the runtime type, so the name must match a public property
        // exactly, including case.
        var property = validationContext.ObjectType.GetProperty(_propertyName);
        if (property == null)
        {
            return new ValidationResult($"Property '{_propertyName}' is undefined.");
        }

        var otherPropertyValue = property.GetValue(validationContext.ObjectInstance, null);

        var isActive = false;
        // Any value whose ToString text is not "true" or "false" (case-insensitive), for example
        // null, 1 or "yes", fails with this attribute's formatted message.
        if (otherPropertyValue == null || String.IsNullOrEmpty(otherPropertyValue.ToString()) || !bool.TryParse(otherPropertyValue.ToString(), out isActive))
        {
            return new ValidationResult(this.FormatErrorMessage(validationContext.DisplayName));
        }

        // With the flag false, even an out-of-range value passes, such as 500 for a 1..100 range.
        if (!isActive)
            return ValidationResult.Success;

        //  Otherwise execute the IsValid method in the RangeAttribute base class to see if our property value is within the entered range.
        return base.IsValid(value, validationContext);
    }
}
