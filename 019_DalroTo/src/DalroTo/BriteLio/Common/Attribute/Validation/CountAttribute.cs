using System.Collections;
using System.ComponentModel.DataAnnotations;

namespace DalroTo.BriteLio.Common.Attribute.Validation
{
    /// <summary>
    /// Checks if a decorated <see cref="IList"/> is in range.
    /// </summary>
    internal class CountAttribute : ValidationAttribute
    {
        private int Min { get; set; }
        private int Max { get; set; }

        /// <summary>
        /// This constructor initializes a <see cref="CountAttribute"/> with a min and max length.
        /// </summary>
        public CountAttribute(int min = 0, int max = int.MaxValue)
        {
            Min = min;
            Max = max;
            ErrorMessage = "ERROR_COUNT_OUT_OF_RANGE";
        }

        /// <summary>
        /// This overrides the IsValid method of the ValidationAttribute base class.
        /// Checks if the <paramref name="value"/> is a valid <see cref="IList"/> and if the length is in the required range.
        /// </summary>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var validationResult = new ValidationResult(ErrorMessage);

            // A null list counts as valid; combine with a required attribute to forbid it.
            if (value == null)
                return ValidationResult.Success;
            // Any non-null value that is not an IList fails, so arrays pass but plain IEnumerable
            // sequences do not.
            if (!(value is IList list))
                return validationResult;

            int count = list.Count;
            // Both bounds are inclusive; with the defaults only a count below zero would fail,
            // which cannot happen.
            if (count > Max || count < Min)
                return validationResult;

            return ValidationResult.Success;
        }
    }
}
