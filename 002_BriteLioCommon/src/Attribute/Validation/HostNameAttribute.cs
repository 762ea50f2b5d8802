/*
 * Checks that a value is a host name whose Uri.CheckHostName kind is listed in Types, which
 * defaults to DNS, IPv4 and IPv6. Null or whitespace passes only with AllowNullOrWhitespace. The
 * error key is built from the sorted kind names.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace BriteLio.Common.Attribute.Validation;

public class HostNameAttribute : ValidationAttribute
{
    public System.UriHostNameType[] Types = new[]
    {
        System.UriHostNameType.Dns,
        System.UriHostNameType.IPv4,
        System.UriHostNameType.IPv6,
    };

    public HostNameAttribute()
    {
        this.ErrorMessage = "ERROR_HOSTNAME_{0}_INVALID";
    }

    public bool AllowNullOrWhitespace { get; set; }

    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        // With the default Types the message becomes ERROR_HOSTNAME_DNS_IPV4_IPV6_INVALID: the
        // names are sorted, joined with underscores, then upper-cased.
        var result = new ValidationResult(string.Format(ErrorMessage, GetUriTypeDescription()).ToUpperInvariant(), new string[] { validationContext.DisplayName });

        if (value == null)
        {
            return AllowNullOrWhitespace ? ValidationResult.Success : result;
        }

        var toValidate = value as string ?? value.ToString();

        if (string.IsNullOrWhiteSpace(toValidate))
        {
            return AllowNullOrWhitespace ? ValidationResult.Success : result;
        }

        // Fails when no listed kind equals the detected kind, including Unknown for text that
        // cannot be parsed.
        if (Types.All(t => t != System.Uri.CheckHostName(toValidate)))
        {
            return result;
        }

        return ValidationResult.Success;
    }

    private string GetUriTypeDescription()
    {
        var result = Types.Select(t => t.ToString()).OrderBy(t => t);

        return string.Join("_", result);
    }
}
