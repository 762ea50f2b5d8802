/*
 * Accepts six colon-separated two-digit hex pairs, e.g. "0a:1B:2c:3D:4e:5F", in either case.
 */
namespace BriteLio.Common.Attribute.Validation
{
    internal class BSSIDAttribute : ExtRegularExpressionAttribute
    {
        public BSSIDAttribute()
            : base("^[a-fA-F0-9]{2}(:[a-fA-F0-9]{2}){5}$")
        {
            ErrorMessage = "ERROR_BSSID_INVALID";
        }
    }
}
