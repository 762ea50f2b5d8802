/*
 * Required check that rejects null, empty and whitespace-only strings and reports the
 * ERROR_FIELD_IS_REQUIRED key.
 */
using System.ComponentModel.DataAnnotations;

namespace DalroTo.BriteLio.Common.Attribute.Validation
{
    internal class ExtRequiredAttribute : RequiredAttribute
    {
        public ExtRequiredAttribute()
        {
            ErrorMessage = "ERROR_FIELD_IS_REQUIRED";
            AllowEmptyStrings = false;
        }
    }
}
