/*
 * Requires exactly 40 ASCII letters or digits, in either case, and rejects null or whitespace.
 */
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Common.Attribute.Validation
{
    public class Sha1HashAttribute: ExtRegularExpressionAttribute
    {
        public Sha1HashAttribute()
            : base(@"^[0-9a-zA-Z]{40}$")
        {
            ErrorMessage = "ERROR_SHA1_HASH_INVALID";
        }
    }
}
