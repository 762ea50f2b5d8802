/*
 * Validation attribute that accepts a string if it is an absolute URI with a host and an allowed
 * scheme, or a bare host name of an allowed kind. Schemes and Types default to HTTP/HTTPS and
 * DNS/IPv4/IPv6 and can be set as named attribute arguments. IsValidHostOrUrl is protected so
 * subclasses can add their own guards before calling it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace DalroTo.BriteLio.Transport.ValidationRules
{
    public class HostOrUriAttribute : ValidationAttribute
    {
        public string[] Schemes { get; set; } = { Uri.UriSchemeHttp, Uri.UriSchemeHttps };

        public UriHostNameType[] Types = { UriHostNameType.Dns, UriHostNameType.IPv4, UriHostNameType.IPv6 };

        public bool AllowEmpty { get; set; }

        protected override ValidationResult IsValid(object value, ValidationContext context)
        {
            return IsValidHostOrUrl(value, context);
        }

        protected ValidationResult IsValidHostOrUrl(object value, ValidationContext context)
        {
            var invalid = new ValidationResult("ERROR_URI_HOST_INVALID", new[] { context.DisplayName });

            string config = value as string;

            // A value that is not a string becomes null through the as-cast and so counts as
            // empty.
            if (string.IsNullOrWhiteSpace(config))
            {
                if (AllowEmpty == false)
                {
                    return invalid;
                }
                else
                {
                    return ValidationResult.Success;
                }
            }

            if (IsUri(config) || IsHostname(config))
            {
                return ValidationResult.Success;
            }

            return invalid;
        }

        private bool IsUri(string text)
        {
            Uri uri;
            if (Uri.TryCreate(text, UriKind.Absolute, out uri))
            {
                return (string.IsNullOrWhiteSpace(uri.Host) == false && Schemes.Contains(uri.Scheme));
            }

            return false;
        }

        private bool IsHostname(string host)
        {
            // This is a double negation. All(kind differs) == false means some entry in Types
            // equals the kind Uri.CheckHostName reports. For example, "printer01" gives Dns and
            // passes, while "a b" gives Unknown and fails.
            return Types.All(t => t == Uri.CheckHostName(host) == false) == false;
        }
    }
}
