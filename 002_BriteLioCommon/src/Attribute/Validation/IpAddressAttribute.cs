/*
 * Validates an IP address string, which IPAddress.TryParse must accept. With IPv4Only set, the
 * text must also look like four dotted groups and parse as IPv4. Null or whitespace passes by
 * default, because AllowNullOrWhitespace starts true.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace BriteLio.Common.Attribute.Validation;

public class IpAddressAttribute : ValidationAttribute
{
    private bool ipv4only = false;

    public bool IPv4Only
    {
        get => ipv4only;
        set
        {
            // Setting IPv4Only overwrites ErrorMessage, so a custom message assigned before this
            // property is lost.
            ErrorMessage = value ? "ERROR_IPV4_ADDRESS_INVALID" : "ERROR_IPV6_ADDRESS_INVALID";
            ipv4only = value;
        }
    }

    private static readonly Lazy<Regex> ipV4Regex = new Lazy<Regex>(() => new Regex(@"^([0-9]{1,3}\.){3}[0-9]{1,3}$", RegexOptions.Compiled));

    protected override ValidationResult? IsValid(object value, ValidationContext validationContext)
    {
        if (value == null)
        {
            return AllowNullOrWhitespace ? ValidationResult.Success : new ValidationResult(ErrorMessage);
        }

        var toValidate = value as string ?? value.ToString();

        if (string.IsNullOrWhiteSpace(toValidate))
        {
            return AllowNullOrWhitespace ? ValidationResult.Success : new ValidationResult(ErrorMessage);
        }

        if (IPv4Only && !ipV4Regex.Value.IsMatch(toValidate))
        {
            return new ValidationResult(ErrorMessage);
        }

        if (!IPAddress.TryParse(toValidate, out var ip))
        {
            return new ValidationResult(ErrorMessage);
        }

        if (IPv4Only && ip.AddressFamily != AddressFamily.InterNetwork)
        {
            return new ValidationResult(ErrorMessage);
        }

        return ValidationResult.Success;
    }
    public bool AllowNullOrWhitespace { get; set; } = true;
}
