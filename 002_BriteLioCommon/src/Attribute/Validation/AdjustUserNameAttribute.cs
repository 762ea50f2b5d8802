/*
 * Accepts a name of 1 to 128 characters without backslash, comma or line breaks, not starting with
 * '.' or '#'.
 */
using System;

namespace BriteLio.Common.Attribute.Validation
{
  public class AdjustUserNameAttribute : ExtRegularExpressionAttribute
  {
    public AdjustUserNameAttribute() : base(@"^[^\\,\n\r\.\#][^\\,\n\r]{0,127}$")
    {
      this.AllowNullOrWhitespace = true;
      this.ErrorMessage = "ERROR_ADDITIONAL_USER_NAME_INVALID";
    }
  }
}
