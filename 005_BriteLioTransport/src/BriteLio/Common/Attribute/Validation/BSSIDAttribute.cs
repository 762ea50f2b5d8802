/*
 * Validates a value as six colon-separated pairs of hex digits, such as 0a:1B:2c:3D:4e:5F.
 */
using BriteLio.Common.Attribute.Validation;

namespace BriteLio.Common.Attribute.Validation
{
    public class BSSIDAttribute : ExtRegularExpressionAttribute
    {
        public BSSIDAttribute() : base(@"^[a-fA-F0-9]{2}(:[a-fA-F0-9]{2}){5}$")
        {
            this.ErrorMessage = "ERROR_BSSID_INVALID";
        }
    }
}
