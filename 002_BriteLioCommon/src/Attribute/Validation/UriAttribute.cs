/*
 * Validates a URI string parsed by Uri.TryCreate under Kind. Absolute URIs must use one of
 * Schemes, http and https by default. RequireHost also demands an absolute URI with a host. Null
 * or whitespace passes only with AllowEmpty.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace BriteLio.Common.Attribute.Validation;

public class UriAttribute : ValidationAttribute
{
    public string[] Schemes { get; set; } = new[] { Uri.UriSchemeHttp, Uri.UriSchemeHttps };

    public UriAttribute()
    {
        ErrorMessage = "ERROR_URI_INVALID";
    }

    public bool AllowEmpty { get; set; }
    /// <summary>
    /// Defaults to UriKind.RelativeOrAbsolute, the enum's zero value, so relative text passes
    /// unless RequireHost is set.
    /// </summary>
    public UriKind Kind { get; set; }
    public bool RequireHost { get; set;  }

    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        var result = new ValidationResult(ErrorMessage, new string[] { validationContext.DisplayName });

        if (value == null)
        {
            return AllowEmpty ? ValidationResult.Success : result;
        }

        var toValidate = value as string ?? value.ToString();

        if (string.IsNullOrWhiteSpace(toValidate))
        {
            return AllowEmpty ? ValidationResult.Success : result;
        }

        if (Uri.TryCreate(toValidate, Kind, out var address))
        {
            if (address.IsAbsoluteUri && !Schemes.Contains(address.Scheme))
            {
                return result;
            }

            // With RequireHost, a relative URI or an absolute URI whose host is empty fails.
            if (RequireHost && (!address.IsAbsoluteUri || string.IsNullOrWhiteSpace(address.Host)))
            {
                return result;
            }
        }
        else
        {
            return result;
        }

        return ValidationResult.Success;
    }
}
