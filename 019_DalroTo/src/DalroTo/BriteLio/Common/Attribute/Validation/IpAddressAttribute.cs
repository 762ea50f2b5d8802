/*
 * Validates an IP address string, optionally limited to IPv4. Null and whitespace pass unless
 * AllowNullOrWhitespace is turned off, and other types are read through ToString. With IPv4Only
 * set, the text must first match a four-group dotted pattern, then parse with IPAddress.TryParse,
 * and then come out as an InterNetwork address. Without it, any address that TryParse accepts
 * passes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace DalroTo.BriteLio.Common.Attribute.Validation
{
    internal class IpAddressAttribute : ValidationAttribute
    {
        private bool ipv4only;
        public bool IPv4Only
        {
            get { return ipv4only; }
            set
            {
                // The setter also picks the error key, so the message follows the flag; this is
                // the only place ErrorMessage is assigned, so it is set only once IPv4Only is set.
                ErrorMessage = value ? "ERROR_IPV4_ADDRESS_INVALID" : "ERROR_IPV6_ADDRESS_INVALID";
                ipv4only = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether null or whipspace strings are allowed.
        /// </summary>
        public bool AllowNullOrWhitespace { get; set; } = true;

        private static readonly Lazy<Regex> ipV4Regex = new Lazy<Regex>(() => new Regex("^([0-9]{1,3}\\.){3}[0-9]{1,3}$", RegexOptions.Compiled));

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value == null)
            {
                if (!AllowNullOrWhitespace)
                {
                    return new ValidationResult(ErrorMessage);
                }

                return ValidationResult.Success;
            }

            string text = value as string ?? value.ToString();
            if (string.IsNullOrWhiteSpace(text))
            {
                if (!AllowNullOrWhitespace)
                {
                    return new ValidationResult(ErrorMessage);
                }

                return ValidationResult.Success;
            }

            // If IPv4Only is set, the IPv4 must be a complete match
            if (IPv4Only)
            {
                if (!ipV4Regex.Value.IsMatch(text))
                {
                    return new ValidationResult(ErrorMessage);
                }
            }

            if (!IPAddress.TryParse(text, out var ipAddress))
            {
                return new ValidationResult(ErrorMessage);
            }

            // Check for IPAddress version if IPv4Only is set
            if (IPv4Only && ipAddress.AddressFamily != AddressFamily.InterNetwork)
            {
                return new ValidationResult(ErrorMessage);
            }

            return ValidationResult.Success;
        }
    }
}
