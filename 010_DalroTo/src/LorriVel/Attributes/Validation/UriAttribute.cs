/*
 * Validation attribute that classifies a value with Uri.CheckHostName and accepts it only if the
 * kind is one of the allowed Types. Null or whitespace fails unless AllowNullOrWhitespace is set.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace DalroTo.LorriVel.Attributes.Validation
{
    public class UriAttribute : ValidationAttribute
    {
        public bool AllowNullOrWhitespace { get; set; }
        public UriAttribute()
        {
            this.ErrorMessage = "ERROR_URI_{0}_INVALID";
        }

        /// <summary>
        /// Public and mutable. An empty array rejects every non-blank value, because All over no
        /// elements is true.
        /// </summary>
        public UriHostNameType[] Types = new[]
        {
            UriHostNameType.Dns, UriHostNameType.IPv4, UriHostNameType.IPv6
        };

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Built before any check runs. With the default Types the message is
            // ERROR_URI_DNS_IPV4_IPV6_INVALID.
            var errorResult = new ValidationResult(string.Format(ErrorMessage, GetUriTypeDescription()).ToUpperInvariant(), new[] { validationContext.DisplayName });

            if (value == null)
            {
                if (!AllowNullOrWhitespace)
                    return errorResult;

                return ValidationResult.Success;
            }

            var uri = (value as string) ?? value.ToString();
            if (String.IsNullOrWhiteSpace(uri))
            {
                if (!AllowNullOrWhitespace)
                    return errorResult;

                return ValidationResult.Success;
            }

            var type = Uri.CheckHostName(uri);

            if (Types.All(t => t != type))
                return errorResult;

            return ValidationResult.Success;
        }

        private string GetUriTypeDescription()
        {
            // Sorting the names makes the message key independent of the order in which Types was
            // listed.
            var list = from t in Types
                       orderby t.ToString()
                       select t.ToString();

            var combined = string.Join("_", list);
            return combined;
        }
    }
}
