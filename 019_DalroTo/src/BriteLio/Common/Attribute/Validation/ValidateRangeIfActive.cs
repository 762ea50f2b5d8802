/*
 * Applies a RangeAttribute check to a member only while a named flag property on the same object
 * reads as true. The flag is read by reflection from its text form.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace BriteLio.Common.Attribute.Validation
{
    internal class ValidateRangeIfActive : RangeAttribute
    {
        private readonly string _propertyName;

        /// <summary>
        /// The three constructors mirror RangeAttribute's int, double and typed-string ranges,
        /// adding the flag property name and the error text.
        /// </summary>
        public ValidateRangeIfActive(string propertyName, int minimum, int maximum, string errorMessage) : base(minimum, maximum)
        {
            ErrorMessage = errorMessage;
            _propertyName = propertyName;
        }

        public ValidateRangeIfActive(string propertyName, double minimum, double maximum, string errorMessage) : base(minimum, maximum)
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
            // The flag is looked up by name on the runtime type, so an unknown name fails every
            // value rather than throwing.
            var propertyInfo = validationContext.ObjectType.GetProperty(_propertyName);
            if (propertyInfo == null)
            {
                return new ValidationResult(string.Format("Property '{0}' is undefined.", _propertyName));
            }

            object propertyValue = propertyInfo.GetValue(validationContext.ObjectInstance, null);
            bool propertyValueLogical = false;
            // bool.TryParse accepts "True" or "false" in any case, so the flag must be a bool or
            // text of that form; anything else fails with the range message.
            if (propertyValue == null || string.IsNullOrEmpty(propertyValue.ToString()) || !bool.TryParse(propertyValue.ToString(), out propertyValueLogical))
            {
                return new ValidationResult(base.FormatErrorMessage(validationContext.DisplayName));
            }

            // With range 1 to 10, a value of 0 passes while the flag is false and fails once it is
            // true.
            return !propertyValueLogical
                ? ValidationResult.Success
                : base.IsValid(value, validationContext);
        }
    }
}
