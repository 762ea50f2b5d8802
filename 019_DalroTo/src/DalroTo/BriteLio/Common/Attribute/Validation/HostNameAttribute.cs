using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace DalroTo.BriteLio.Common.Attribute.Validation
{
    /// <summary>
    /// Validates host names.
    /// </summary>
    internal class HostNameAttribute : ValidationAttribute
    {
        /// <summary>
        /// Gets one or multiple accepted <see cref="UriHostNameType"/>.
        /// </summary>
        public UriHostNameType[] Types = new UriHostNameType[]
        {
            UriHostNameType.Dns,
            UriHostNameType.IPv4,
            UriHostNameType.IPv6,
        };

        /// <summary>
        /// Gets or sets a value indicating whether possible emtpy / null / whitespace values are allowed or not.
        /// </summary>
        public bool AllowNullOrWhitespace { get; set; } = false;

        /// <summary>
        /// Initializes a new <see cref="HostNameAttribute"/>.
        /// </summary>
        public HostNameAttribute()
        {
            // The {0} placeholder is filled with the accepted type names joined by underscores and
            // upper-cased, e.g. ERROR_HOSTNAME_DNS_IPV4_IPV6_INVALID for the defaults.
            ErrorMessage = "ERROR_HOSTNAME_{0}_INVALID";
        }

        /// <inheritdoc cref="ValidationAttribute"/>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // The result is built up front so every failure path returns the same key tied to the
            // member's display name.
            ValidationResult result = new ValidationResult(string.Format(ErrorMessage, GetUriTypeDescription()).ToUpperInvariant(), new[] { validationContext.DisplayName });

            if (value == null)
            {
                if (!AllowNullOrWhitespace)
                {
                    return result;
                }

                return ValidationResult.Success;
            }

            string hostname = value as string ?? value.ToString();
            if (string.IsNullOrWhiteSpace(hostname))
            {
                if (!AllowNullOrWhitespace)
                {
                    return result;
                }

                return ValidationResult.Success;
            }
            /// <see cref="Uri.CheckHostName(string)"/>
            if (Types.All(t => t != Uri.CheckHostName(hostname)))
            {
                return result;
            }

            return ValidationResult.Success;
        }

        private string GetUriTypeDescription()
        {
            // Sorting makes the message key independent of the order Types was written in.
            var sortedList = Types.Select(t => t.ToString()).OrderBy(t => t);
            return string.Join("_", sortedList);
        }
    }
}
