/*
 * Accepts a value that is either an absolute URI with a host and an allowed scheme, or a bare host
 * name whose kind is listed in Types. AllowEmpty decides what happens to blank input. The URI test
 * runs first, and any text it rejects is tried again as a host name.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace BriteLio.Transport.ValidationRules
{
    public class HostOrUriAttribute : ValidationAttribute
    {
        /// <summary>
        /// Matched case-sensitively against Uri.Scheme, which is lower case, so entries must also
        /// be lower case.
        /// </summary>
        public string[] Schemes { get; set; } = new string[] { Uri.UriSchemeHttp, Uri.UriSchemeHttps };

        public bool AllowEmpty { get; set; }

        public UriHostNameType[] Types = {
            UriHostNameType.Dns,
            UriHostNameType.IPv4,
            UriHostNameType.IPv6
        };

        protected override ValidationResult IsValid(object value, ValidationContext context)
        {
            return IsValidHostOrUrl(value, context);
        }

        protected ValidationResult IsValidHostOrUrl(object value, ValidationContext context)
        {
            var invalidResult =
                new ValidationResult(Translation.TranslationKey.ERROR_URI_HOST_INVALID.ToString(),
                    new string[] { context.DisplayName });

            // A value that is not a string, such as a boxed number, becomes null here and is
            // handled like blank input.
            string text = value as string;
            if (string.IsNullOrWhiteSpace(text))
            {
                return AllowEmpty
                    ? ValidationResult.Success
                    : invalidResult;
            }

            if (IsUri(text) || IsHostname(text))
            {
                return ValidationResult.Success;
            }

            return invalidResult;
        }

        private bool IsUri(string text)
        {
            return Uri.TryCreate(text, UriKind.Absolute, out var uri)
                   && !string.IsNullOrWhiteSpace(uri.Host)
                   && Schemes.Contains(uri.Scheme);
        }

        private bool IsHostname(string host)
        {
            return !Types.All(t => t != Uri.CheckHostName(host));
        }
    }
}
