using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DalroTo.BriteLio.Common.Attribute.Validation
{
    /// <summary>
    /// Validates all properties of an object and their attributed validation rules.
    /// </summary>
    internal class ValidateObjectAttribute : ValidationAttribute
    {
        /// <summary>
        /// Indicates whether <see langword="null"/> is valid or not.
        /// The property is set to <see langword="true"/> by default.
        /// </summary>
        public bool AllowNull { get; set; } = true;

        public ValidateObjectAttribute()
        {
            ErrorMessage = "ERROR_VALIDATE_OBJECT";
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var results = new List<ValidationResult>();

            if (value == null)
            {
                if (!AllowNull)
                {
                    // The message passes through string.Format, so a custom message may use {0}
                    // for the display name.
                    return new ValidationResult(string.Format(ErrorMessage, validationContext?.DisplayName));
                }

                return ValidationResult.Success;
            }

            // A fresh context makes nested members validate against the child object; all
            // properties are checked, not only required ones.
            var context = new ValidationContext(value);
            Validator.TryValidateObject(value, context, results, true);

            if (results.Count == 0)
                return ValidationResult.Success;

            // If any results are present, return a composite result containing all information.
            CompositeValidationResult compositeResult = new CompositeValidationResult(ErrorMessage);
            // Nested results are kept inside the composite; the outer result carries only the
            // generic message.
            results.ForEach(compositeResult.AddResult);

            return compositeResult;
        }
    }
}
