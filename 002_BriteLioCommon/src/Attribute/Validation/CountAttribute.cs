/*
 * Validates that a value is a list whose element count lies in an inclusive Min–Max range. A null
 * value passes. A value that is not an IList, such as a plain IEnumerable, fails with the same
 * error.
 */
using System.Collections;
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Common.Attribute.Validation
{
  public class CountAttribute : ValidationAttribute
  {
    public CountAttribute(int min = 0, int max = int.MaxValue)
    {
      this.Min = min;
      this.Max = max;
      ErrorMessage = "ERROR_COUNT_OUT_OF_RANGE";
    }

    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
      var result = new ValidationResult(ErrorMessage);

      if (value == null)
        return ValidationResult.Success;

      if (!(value is IList list))
        return result;

      var count = list.Count;
      if (count > Max || count < Min)
        return result;

      return ValidationResult.Success;
    }

    private int Min { get; set; }

    private int Max { get; set; }
  }
}
