/*
 * Checks that a printer id, given as a boxed int or a numeric string, lies between 1 and
 * int.MaxValue.
 */
using System.ComponentModel.DataAnnotations;

namespace DalroTo.BriteLio.Common.Attribute.Validation
{
    internal class PrinterId : ValidationAttribute
    {
        private int Min { get; set; } = 1;
        private int Max { get; set; } = int.MaxValue;

        public PrinterId()
        {
            ErrorMessage = "ERROR_INVALID_PRINTER_ID";
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // A boxed int unboxes to a value, but any other type, long included, gives null. Only
            // strings get a second try by parsing.
            int? id = value as int?;
            if (!id.HasValue && value is string stringValue)
            {
                int tmpValue = 0;
                if (int.TryParse(stringValue, out tmpValue))
                {
                    id = tmpValue;
                }
            }

            // A missing id and a string that doesn't parse, such as "abc", both end up here and
            // pass only with AllowNull set. "0" parses but then fails the range.
            if (!id.HasValue)
            {
                if (!AllowNull)
                {
                    return new ValidationResult(ErrorMessage);
                }

                return ValidationResult.Success;
            }

            // Check range if id has been specified
            if (id > Max || id < Min)
            {
                return new ValidationResult(ErrorMessage);
            }

            return ValidationResult.Success;
        }

        public bool AllowNull { get; set; }
    }
}
