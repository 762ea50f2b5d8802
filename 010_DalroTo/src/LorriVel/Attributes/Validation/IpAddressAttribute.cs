/*
 * Validation attribute that accepts text only if System.Net parses it as an IP address of the
 * configured family. The error key switches between IPv4 and IPv6 whenever the family changes.
 * IPv4 text must also match a strict dotted-quad shape before it is parsed. Null or whitespace
 * passes unless AllowNullOrWhitespace is cleared.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace DalroTo.LorriVel.Attributes.Validation
{
    public class IpAddressAttribute : ValidationAttribute
    {
        public bool AllowNullOrWhitespace { get; set; } = true;

        private AddressFamily addressFamily;
        
        public IpAddressAttribute()
        {
            // Assigning through the property setter also sets the IPv4 error key.
            AddressFamily = AddressFamily.InterNetwork;
        }

        public AddressFamily AddressFamily
        {
            get { return addressFamily; }
            set
            {
                // Any family other than InterNetwork gets the IPv6 key, and this overwrites
                // whatever ErrorMessage held before.
                ErrorMessage = value == AddressFamily.InterNetwork ? "ERROR_IPV4_ADDRESS_INVALID" : "ERROR_IPV6_ADDRESS_INVALID";
                addressFamily = value;
            }
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var errorResult = new ValidationResult(ErrorMessage, new[] { validationContext.DisplayName });

            if (value == null)
            {
                if (!AllowNullOrWhitespace)
                    return errorResult;

                return ValidationResult.Success;
            }

            var addressText = (value as string) ?? value.ToString();
            if (String.IsNullOrWhiteSpace(addressText))
            {
                if (!AllowNullOrWhitespace)
                    return errorResult;

                return ValidationResult.Success;
            }

            // IPAddress.Parse also accepts short forms such as "10.1", so the regex demands four
            // groups of one to three digits.
            if (AddressFamily == AddressFamily.InterNetwork && !ipV4Regex.Value.IsMatch(addressText))
            {
                return errorResult;
            }

            try
            {
                var addr = System.Net.IPAddress.Parse(addressText);
                if (addr.AddressFamily != AddressFamily)
                {
                    return errorResult;
                }
            }
            catch (Exception)
            {
                return errorResult;
            }

            return ValidationResult.Success;
        }

        private static readonly Lazy<Regex> ipV4Regex = new Lazy<Regex>(() => new Regex("^([0-9]{1,3}\\.){3}[0-9]{1,3}$", RegexOptions.Compiled));
    }
}
