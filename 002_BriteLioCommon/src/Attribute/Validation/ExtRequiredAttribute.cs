/*
 * Requires a value, rejects empty strings and reports a fixed error key on failure.
 */
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Common.Attribute.Validation;

public class ExtRequiredAttribute : RequiredAttribute
{
    public ExtRequiredAttribute()
    {
        ErrorMessage = "ERROR_FIELD_IS_REQUIRED";
        AllowEmptyStrings = false;
    }
}
