/*
 * Applies a RangeAttribute check only while a named condition property on the same object reads as
 * true. The condition property is found by reflection on the validated object's type and read from
 * its instance. Its ToString form must parse with bool.TryParse, so both a bool and a string such
 * as "False" work.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DalroTo.BriteLio.Common.Attribute.Validation
{
    /// <summary>
    /// This <see cref="ValidationAttribute"/> checks a range of a number value if
    /// another boolean value is set to true.
    /// </summary>
    internal class ValidateRangeIfActive : RangeAttribute
    {
        private readonly string _propertyName;

        public ValidateRangeIfActive(string propertyName, int minimum, int maximum, string errorMessage)
            : base(minimum, maximum)
        {
            ErrorMessage = errorMessage;
            _propertyName = propertyName;
        }

        public ValidateRangeIfActive(string propertyName, double minimum, double maximum, string errorMessage)
            : base(minimum, maximum)
        {
            ErrorMessage = errorMessage;
            _propertyName = propertyName;
        }

        public ValidateRangeIfActive(string propertyName, Type type, string minimum, string maximum, string errorMessage)
            : base(type, minimum, maximum)
        {
            ErrorMessage = errorMessage;
            _propertyName = propertyName;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var property = validationContext.ObjectType.GetProperty(_propertyName);
            // A property name that doesn't exist makes every validation fail with a fixed English
            // message instead of the configured one.
            if (property is null)
                return new ValidationResult($"Property '{_propertyName}' is undefined.");
            var conditionValue = property.GetValue(validationContext.ObjectInstance);
            var active = false;
            // Null, empty or non-boolean text such as "yes" counts as a failure of the checked
            // property, reported with the range's message and the display name.
            if (conditionValue is null || string.IsNullOrEmpty(conditionValue.ToString()) ||!bool.TryParse(conditionValue.ToString(), out active))
                return new ValidationResult(FormatErrorMessage(validationContext.DisplayName));
            // do not validate with active is false
            if (!active)
                return ValidationResult.Success;

            return base.IsValid(value, validationContext);
        }
    }
}
