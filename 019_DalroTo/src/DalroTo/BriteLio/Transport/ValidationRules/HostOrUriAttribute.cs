/*
 * Accepts a string that is either an absolute URI with a host and an allowed scheme, or a bare
 * host name of an allowed kind. Only strings count: a value of any other type reads as null and is
 * handled like an empty entry, which passes only with AllowEmpty. Failures always use the fixed
 * ERROR_URI_HOST_INVALID key tied to the display name, never ErrorMessage.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace DalroTo.BriteLio.Transport.ValidationRules
{
    internal class HostOrUriAttribute : ValidationAttribute
    {
        /// <summary>
        /// Gets the allowed URI schemes which can be used as parameter.
        /// </summary>
        public string[] Schemes { get; set; } = new[] { Uri.UriSchemeHttp, Uri.UriSchemeHttps };

        /// <summary>
        /// Gets one or multiple accepted <see cref="UriHostNameType"/>.
        /// </summary>
        public UriHostNameType[] Types = new UriHostNameType[]
        {
            UriHostNameType.Dns,
            UriHostNameType.IPv4,
            UriHostNameType.IPv6,
        };

        public bool AllowEmpty { get; set; }

        /// <inheritdoc cref="ValidationAttribute"/>
        protected override ValidationResult IsValid(object value, ValidationContext context)
        {
            return IsValidHostOrUrl(value, context);
        }

        protected ValidationResult IsValidHostOrUrl(object value, ValidationContext context)
        {
            var errorResult = new ValidationResult("ERROR_URI_HOST_INVALID", new[] { context.DisplayName });

            var str = value as string;

            if (string.IsNullOrWhiteSpace(str))
            {
                if (!AllowEmpty)
                {
                    return errorResult;
                }

                return ValidationResult.Success;
            }

            if (IsUri(str) || IsHostname(str))
            {
                return ValidationResult.Success;
            }
            else
            {
                return errorResult;
            }
        }

        private bool IsUri(string text)
        {
            if(!Uri.TryCreate(text, UriKind.Absolute, out var uri))
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(uri.Host))
            {
                return false;
            }

            return Schemes.Contains(uri.Scheme);
        }

        private bool IsHostname(string host)
        {
            /// <see cref="Uri.CheckHostName(string)"/>
            return Types.Any(t => t == Uri.CheckHostName(host));
        }
    }
}
