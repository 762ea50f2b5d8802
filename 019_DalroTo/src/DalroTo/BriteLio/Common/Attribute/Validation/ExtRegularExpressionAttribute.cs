using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

namespace DalroTo.BriteLio.Common.Attribute.Validation
{
    internal class ExtRegularExpressionAttribute : ValidationAttribute
    {
        public string Pattern { get; set; }

        /// <summary>
        /// creates new <see cref="ExtRegularExpressionAttribute"/> with the defined pattern.
        /// </summary>
        /// <param name="pattern">the regex pattern the input will be validated against.</param>
        public ExtRegularExpressionAttribute(string pattern)
        {
            Pattern = pattern;
        }

        /// <summary>
        /// Gets or sets a value indicating whether null values are allowed.
        /// This allows null, empty, and whitespace values whenever necessary.
        /// </summary>
        public bool AllowNullOrWhitespace { get; set; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Null is handled apart from text because the pattern is never run against it;
            // AllowNullOrWhitespace alone decides the outcome.
            if (value == null)
            {
                if (!AllowNullOrWhitespace)
                {
                    return new ValidationResult(ErrorMessage);
                }

                return ValidationResult.Success;
            }

            // Non-string values are matched through their ToString form, so a number such as 42 is
            // checked as the text "42".
            string text = value as string ?? value.ToString();
            if (string.IsNullOrWhiteSpace(text))
            {
                if (!AllowNullOrWhitespace)
                {
                    return new ValidationResult(ErrorMessage);
                }

                return ValidationResult.Success;
            }

            // The pattern must carry its own anchors; without ^ and $ a match anywhere in the text
            // passes.
            if (!Regex.IsMatch(text, Pattern))
            {
                return new ValidationResult(ErrorMessage);
            }

            return ValidationResult.Success;
        }
    }
}
