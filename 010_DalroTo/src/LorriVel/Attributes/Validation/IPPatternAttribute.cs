/*
 * Validation attribute that fails any value whose text contains four consecutive digits anywhere.
 * Null or whitespace is valid only when AllowNullOrWhitespace is set.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

namespace DalroTo.LorriVel.Attributes.Validation
{
    public class IPPatternAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var errorResult = new ValidationResult(ErrorMessage, new[] { validationContext.DisplayName });
            // Non-string values are tested through their ToString text.
            var pattern = (value as string) ?? value?.ToString();

            if (string.IsNullOrWhiteSpace(pattern))
            {
                if (!AllowNullOrWhitespace)
                {
                    return errorResult;
                }

                return ValidationResult.Success;
            }

            if (lazyRegex.Value.IsMatch(pattern))
            {
                return errorResult;
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// Defaults to false, so a blank value is an error unless this is enabled.
        /// </summary>
        public bool AllowNullOrWhitespace { get; set; }

        private readonly Lazy<Regex> lazyRegex = new Lazy<Regex>(() => new Regex("[0-9]{4}", RegexOptions.Compiled));
    }
}
